/*
 * Represents one user's membership in a project: id, user, role, who added them and when, plus an
 * optional locked reason. Setting the role first stores the old role in a dictionary, which
 * previous reads back by property name. Constructors build a creator member, an empty instance, or
 * a member from a server object.
 */
using Models.Collections;
using Models.Data;
using Models.Enums;
using Models.TypeConverter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Models.Entities
{
  [TypeConverter(typeof(JObjectConverter<ProjectMember>))]
  public class ProjectMember : ReflectedModel
  {
    private string _id;
    private string _userId;
    private PermissionGroup _permissionGroup;
    private string _addedBy;
    private DateTime _addedAt;
    /// <summary>
    /// Maps property names to the value each held before its last set; only PermissionGroup writes
    /// here.
    /// </summary>
    protected Dictionary<string, object> _previous = new Dictionary<string, object>();
    private LockedReason? _lockedReason = null;

    /// <summary>
    /// Makes the creator an ADMIN who added themselves, with a new GUID id and the local time; the
    /// role assignment records the enum's zero value as the previous role.
    /// </summary>
    public ProjectMember(string creatorId)
    {
      Id = Guid.NewGuid().ToString();
      UserId = creatorId;
      PermissionGroup = PermissionGroup.ADMIN;
      AddedBy = creatorId;
      AddedAt = DateTime.Now;
    }

    public ProjectMember()
    {
    }

    /// <summary>
    /// Returns null for a name that was never set, e.g. previous("PermissionGroup") before any role
    /// assignment.
    /// </summary>
    public object previous(string identifier)
    {
      if (_previous.ContainsKey(identifier))
      {
        return _previous[identifier];
      }
      return null;
    }

    /// <summary>
    /// Builds from a server object; the role is read from "permissionGroup".
    /// </summary>
    public ProjectMember(dynamic attributes)
    {
      Id = attributes._id;
      UserId = attributes.userId;
      var permissionGroup = PermissionGroup.DEFAULT;
      var permissionGroupConvert = (string)attributes.permissionGroup;
      // Case is ignored, so "admin" matches ADMIN; a null or unknown string makes TryParse output
      // the enum's zero value.
      Enum.TryParse(permissionGroupConvert, ignoreCase: true, result: out permissionGroup);
      PermissionGroup = permissionGroup;
    }

    [JsonProperty(PropertyName = "_id")]
    public string Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

    [JsonProperty(PropertyName = "userId")]
    public string UserId { get { return _userId; } set { _userId = value; OnPropertyChanged("UserId"); } }

    [JsonConverter(typeof(TolerantEnumConverter))]
    [JsonProperty(PropertyName = "permissionGroup")]
    public PermissionGroup PermissionGroup { get { return _permissionGroup; } set { _previous["PermissionGroup"] = _permissionGroup; _permissionGroup = value; OnPropertyChanged("PermissionGroup"); } }

    [JsonProperty(PropertyName = "lockedReason")]
    public LockedReason? LockedReason
    {
      get
      { return _lockedReason; }
      // Unlike the other setters, this raises no change notification.
      set
      {
        _lockedReason = value;
      }
    }

    [JsonProperty(PropertyName = "addedBy")]
    public string AddedBy { get { return _addedBy; } set { _addedBy = value; OnPropertyChanged("AddedBy"); } }

    [JsonProperty(PropertyName = "addedAt")]
    public DateTime AddedAt { get { return _addedAt; } set { _addedAt = value; OnPropertyChanged("AddedAt"); } }
  }
}
