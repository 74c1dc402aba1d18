namespace Models.Enums
{
    /// <summary>
    /// The kinds of entity the manager keeps a collection for. The responses name them in Pascal
    /// case and the manager in upper case; each pair is one value, so a response's entities load
    /// into the manager's collections.
    /// </summary>
    public enum EntityType
    {
        AUTHENTICATED_USER,
        USER,
        PROJECT,
        DEPENDENCY,
        NOTIFICATION,
        GROUP,
        TASK,
        REMINDER,
        TASK_FEED_ITEM,
        Contact,

        AuthenticatedUser = AUTHENTICATED_USER,
        User = USER,
        Project = PROJECT,
        Dependency = DEPENDENCY,
        Notification = NOTIFICATION,
        Group = GROUP,
        Task = TASK,
        Reminder = REMINDER,
        TaskFeed = TASK_FEED_ITEM,
    }
}
