using Models.Entities;

namespace Offline_Data.Interfaces
{
    /// <summary>
    /// An entity whose nested data is flattened to text columns before it is saved offline.
    /// </summary>
    public interface ISerializable
    {
        void serialize();

        void deserialize();
    }

    /// <summary>
    /// Handed in by the program: the signed-in user.
    /// </summary>
    public interface IUserDataService
    {
        IUserData User { get; }
    }

    /// <summary>
    /// The stored record of the signed-in user.
    /// </summary>
    public interface IUserData
    {
        string _id { get; }
    }

    /// <summary>
    /// Handed in by the program: its application-wide data.
    /// </summary>
    public interface IApplicationDataService
    {
    }
}

namespace Offline_Data
{
    /// <summary>
    /// Handed in by the program: the offline store that entities are saved to and removed from.
    /// </summary>
    public interface IApplicationDatabaseManager
    {
        bool IsInTransaction { get; }

        void BeginTransaction();

        void Commit();

        void saveEntity(Model entity);

        void removeEntity(Model entity);
    }
}
