/*
 * Declares the fixed value sets the models use for message kinds, patch operations, permissions,
 * task and project settings, notifications, attachments, accounts, week days and repeats.
 */
namespace Models.Enums
{
    public enum MessageType { CREATE_ENTITY, UPDATE_ENTITY }

    public enum PatchType { UPDATE, ADD, REMOVE }

    /// <summary>
    /// NONE is the default value, which stands for "no previous permission group".
    /// </summary>
    public enum PermissionGroup { NONE, DEFAULT, ADMIN, ASSIGNED_TASKS }

    /// <summary>
    /// TolerantEnumConverter reads an unknown status as the zero value, NOT_STARTED, since it is
    /// the first member.
    /// </summary>
    public enum TaskStatus { NOT_STARTED, IN_PROGRESS, ON_HOLD, COMPLETED }

    public enum TaskSize { SMALL, MEDIUM, LARGE }

    /// <summary>
    /// NONE is first, so it is both the default and what an unknown value read by
    /// TolerantEnumConverter becomes.
    /// </summary>
    public enum Importance { NONE, IMPORTANT }

    public enum GroupStyle { STYLE_1, STYLE_2, STYLE_3, STYLE_4, STYLE_5, STYLE_6, STYLE_7, STYLE_8, STYLE_9, STYLE_10 }

    public enum ProjectType { NORMAL, TEMPLATE }

    public enum ProjectVisibility { PRIVATE, PUBLIC }

    public enum ProjectDeleteGroupPermissions { DEFAULT, ADMIN }

    public enum ProjectAddMemberPermissions { DEFAULT, ADMIN }

    public enum NotificationType { NONE, COMMENT, ASSIGNED }

    public enum LockedReason { MEMBERS_LIMIT }

    public enum AvatarPalette { DEFAULT }

    public enum AttachmentType { FILE, LINK }

    public enum AccountType { FREE, PAID }

    /// <summary>
    /// Members run from Sunday at 0 to Saturday at 6, the same order and numbers as
    /// System.DayOfWeek, so a cast between them keeps the day.
    /// </summary>
    public enum WeekStartDays { SUNDAY, MONDAY, TUESDAY, WEDNESDAY, THURSDAY, FRIDAY, SATURDAY }

    public enum SubtaskStatus { NOT_STARTED, COMPLETED }

    public enum RepeatsType { NONE, DAILY, WEEKLY, MONTHLY, YEARLY }
}
