/*
 * Holds a project whose properties raise change notifications and map to JSON names, with a member
 * list used to look up each user's role. Members and Permissions are marked [Ignore], so they are
 * not stored as SQLite columns. Instead, serialize copies them into JSON string properties before
 * storing, and deserialize rebuilds them after loading. Those two calls must bracket persistence,
 * or the member list and permissions are not kept.
 */
using Models.Collections;
using Models.Data;
using Models.Enums;
using Newtonsoft.Json;
using Offline_Data.Interfaces;
using SQLite;
using System;
using System.Linq;

namespace Models.Entities
{
  public class Project : Model, ISerializable
  {
    private string _name;
    private string _ownerUserId;
    private bool _initialised;
    private bool _archived;
    private string _archivedBy;
    private ProjectDeleteGroupPermissions _defaultPermissionGroupDeleteEntities;
    private ProjectAddMemberPermissions _defaultPermissionGroupAddMembers;
    private ProjectMembers _members = new ProjectMembers();
    private DateTime? _archivedAt = null;
    private long? _membersLimit = null;
    private ProjectType _type;
    private Collections.Permissions _permissions;
    private ProjectVisibility _visibility = ProjectVisibility.PRIVATE;

    [JsonProperty(PropertyName = "name")]
    public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

    [JsonProperty(PropertyName = "ownerUserId")]
    public string OwnerUserId { get { return _ownerUserId; } set { _ownerUserId = value; OnPropertyChanged("OwnerUserId"); } }

    /// <summary>
    /// Returns the enum member's name, "PROJECT", which identifies this entity's kind.
    /// </summary>
    public override string getType()
    {
      return EntityType.PROJECT.ToString();
    }

    /// <summary>
    /// Local flag only: it is excluded from JSON and raises no change notification.
    /// </summary>
    [JsonIgnore]
    public bool Initialised { get { return _initialised; } set { _initialised = value; } }

    /// <summary>
    /// Starts as an empty collection, so lookups work on a new project; SerializedMembers carries
    /// it to storage.
    /// </summary>
    [Ignore]
    [JsonProperty(PropertyName = "members")]
    public ProjectMembers Members { get { return _members; } set { _members = value; OnPropertyChanged("Members"); } }

    /// <summary>
    /// Returns the matching member's role, or null when no member has that user id, so null
    /// separates non-members from members with any role.
    /// </summary>
    public PermissionGroup? getUserPermission(string userId)
    {
      var foundPermission = findUserMemberByUserId(userId);
      if (foundPermission != null)
      {
        return foundPermission.PermissionGroup;
      }
      return null;
    }

    private ProjectMember findUserMemberByUserId(string userId)
    {
      // FirstOrDefault takes the first match, so a duplicated user id resolves to the earlier
      // entry's role.
      return Members.FirstOrDefault(m => m.UserId == userId);
    }

    [JsonProperty(PropertyName = "archived")]
    public bool Archived { get { return _archived; } set { _archived = value; OnPropertyChanged("Archived"); } }

    [JsonProperty(PropertyName = "archivedAt")]
    public DateTime? ArchivedAt { get { return _archivedAt; } set { _archivedAt = value; OnPropertyChanged("ArchivedAt"); } }

    [JsonProperty(PropertyName = "archivedBy")]
    public string ArchivedBy { get { return _archivedBy; } set { _archivedBy = value; OnPropertyChanged("ArchivedBy"); } }

    [JsonConverter(typeof(TolerantEnumConverter))]
    [JsonProperty(PropertyName = "defaultPermissionGroupDeleteEntities")]
    public ProjectDeleteGroupPermissions DefaultPermissionGroupDeleteEntities { get { return _defaultPermissionGroupDeleteEntities; } set { _defaultPermissionGroupDeleteEntities = value; OnPropertyChanged("DefaultPermissionGroupDeleteEntities"); } }

    [JsonProperty(PropertyName = "membersLimit")]
    public long? MembersLimit { get { return _membersLimit; } set { _membersLimit = value; OnPropertyChanged("MembersLimit"); } }

    [JsonConverter(typeof(TolerantEnumConverter))]
    [JsonProperty(PropertyName = "defaultPermissionGroupAddMembers")]
    public ProjectAddMemberPermissions DefaultPermissionGroupAddMembers { get { return _defaultPermissionGroupAddMembers; } set { _defaultPermissionGroupAddMembers = value; OnPropertyChanged("DefaultPermissionGroupAddMembers"); } }

    /// <summary>
    /// Defaults to PRIVATE until something assigns it.
    /// </summary>
    [JsonConverter(typeof(TolerantEnumConverter))]
    [JsonProperty(PropertyName = "visibility")]
    public ProjectVisibility Visibility { get { return _visibility; } set { _visibility = value; OnPropertyChanged("Visibility"); } }

    [JsonConverter(typeof(TolerantEnumConverter))]
    [JsonProperty(PropertyName = "type")]
    public ProjectType Type { get { return _type; } set { _type = value; OnPropertyChanged("Type"); } }

    public Project(object attributes) : base(attributes)
    {
    }

    public Project()
    {
    }

    /// <summary>
    /// A null Permissions serializes to the string "null", which deserialize then reads back as
    /// null.
    /// </summary>
    public void serialize()
    {
      SerializedMembers = Newtonsoft.Json.JsonConvert.SerializeObject(Members);
      SerializedPermissions = Newtonsoft.Json.JsonConvert.SerializeObject(Permissions);
    }

    public void deserialize()
    {
      // Null strings are skipped, so a project never serialized keeps its empty Members and null
      // Permissions rather than having them overwritten.
      if (SerializedMembers != null)
      {
        Members = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectMembers>(SerializedMembers);
      }
      if (SerializedPermissions != null)
      {
        Permissions = Newtonsoft.Json.JsonConvert.DeserializeObject<Collections.Permissions>(SerializedPermissions);
      }
    }

    [JsonIgnore]
    public string SerializedMembers { get; set; }

    [JsonIgnore]
    public string SerializedPermissions { get; set; }

    [Ignore]
    public Collections.Permissions Permissions { get { return _permissions; } set { _permissions = value; OnPropertyChanged("Permissions"); } }
    /// <summary>
    /// Newtonsoft calls this by naming convention; returning false keeps Permissions out of the
    /// project's JSON, while serialize writes it separately.
    /// </summary>
    public bool ShouldSerializePermissions()
    {
      return false;
    }
  }
}
