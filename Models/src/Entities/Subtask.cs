/*
 * Models a subtask with a name, status, creator, creation time and list position, each raising a
 * change notification on set and mapped to a JSON name. A new subtask gets a fresh GUID id. The
 * name-taking constructor chains to the parameterless one, so the id is set before the name.
 */
using Models.Data;
using Models.Enums;
using Models.TypeConverter;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Models.Entities
{
  [TypeConverter(typeof(JObjectConverter<Subtask>))]
  public class Subtask : ReflectedModel
  {
    private string _id;
    private string _name;
    private string _addedBy;
    private DateTime? _addedAt;
    private SubtaskStatus _status;
    private long? _listPosition;

    [JsonProperty(PropertyName = "_id")]
    public string Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

    [JsonProperty(PropertyName = "name")]
    public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }

    [JsonProperty(PropertyName = "addedBy")]
    public string AddedBy { get { return _addedBy; } set { _addedBy = value; OnPropertyChanged("AddedBy"); } }

    [JsonProperty(PropertyName = "addedAt")]
    public DateTime? AddedAt { get { return _addedAt; } set { _addedAt = value; OnPropertyChanged("AddedAt"); } }

    [JsonConverter(typeof(TolerantEnumConverter))]
    [JsonProperty(PropertyName = "status")]
    public SubtaskStatus Status { get { return _status; } set { _status = value; OnPropertyChanged("Status"); } }

    public Subtask(dynamic attributes)
    {
    }

    public Subtask(string subtaskName) : this()
    {
      Name = subtaskName;
    }

    /// <summary>
    /// Each call generates a new GUID, so two subtasks with the same name still get distinct ids.
    /// </summary>
    public Subtask()
    {
      Id = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Nullable, so null means no position has been assigned.
    /// </summary>
    [JsonProperty(PropertyName = "listPosition")]
    public long? ListPosition { get { return _listPosition; } set { _listPosition = value; OnPropertyChanged("ListPosition"); } }

  }
}
