using System;
using System.Collections.Generic;
using Models.Data;
using Models.Entities;
using Models.Entities.Messages;
using Models.Enums;

namespace Models.Interfaces
{
    /// <summary>
    /// What the collections, the permission manager and the feed manager ask of the entity manager.
    /// </summary>
    public interface IEntityManager
    {
        dynamic getCollection(EntityType type);

        AuthenticatedUser getAuthenticatedUser();
    }

    public interface IUser
    {
        string Fullname { get; }
    }

    public interface IMessage
    {
    }

    public interface IMessageBuilder
    {
        ClientMessage buildMessage(MessageType messageType, object data, DateTime createdTime);
    }

    public interface IPatcher
    {
        void applyPatches(Model entity, List<Patch> patches);
    }

    /// <summary>
    /// Handed in by the program: loads a task's feed items from the server into its feed.
    /// </summary>
    public interface IFeedItemEvents
    {
        void getFeedItems(TaskFeedInformation feedInformation, string taskId);
    }

    /// <summary>
    /// Handed in by the program: queues a message for the server.
    /// </summary>
    public interface IServerMessageEvents
    {
        void addEvent(MessageType type, object data);
    }
}
