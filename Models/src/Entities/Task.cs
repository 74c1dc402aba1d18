/*
 * Holds one task's fields as a change-notifying model: each setter stores its value and then
 * raises a property change named after the property, and GroupId reads and writes the inherited
 * ParentEntityId. Properties marked [Ignore] stay out of the local SQLite table, and the
 * Serialized* strings marked [JsonIgnore] stay out of the JSON form, so the two sets meet only
 * through serialize and deserialize. serialize has to run before the entity is saved offline, and
 * deserialize after it is loaded. The Status setter records the old value and drops Repeats when
 * the task is completed.
 */
using Models.Collections;
using Models.Data;
using Models.Enums;
using Newtonsoft.Json;
using Offline_Data.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Models.Entities
{
  /// <summary>
  /// Task entity; nested collections and dates are stored as JSON text columns through serialize
  /// and deserialize.
  /// </summary>
  public class Task : NodeModel, ISerializable
  {
    /// <summary>
    /// Starts as an empty string, so Notes on a new task reads "" rather than null.
    /// </summary>
    private string _notes = "";
    private CoverImage _coverImage;
    private TaskStatus _status;
    private Assigned _assigned;
    /// <summary>
    /// MEDIUM holds only when the JSON has no "size" key. An unknown size name goes through
    /// TolerantEnumConverter, which returns the enum's zero value instead of this default.
    /// </summary>
    private TaskSize _size = TaskSize.MEDIUM;
    private long? _projectListPosition;
    /// <summary>
    /// Tags and Schedule start out empty, so serialize writes empty JSON for a new task. Their
    /// setters still accept null, and neither getter replaces it.
    /// </summary>
    private Tags _tags = new Tags();
    private Dictionary<string, ScheduleObject> _schedule = new Dictionary<string, ScheduleObject>();
    private Repeats _repeats;
    private DateTime? _completedAt = null;
    private Importance _importance;
    private UserDate _dueAt;
    private UserDate _startAt;
    private Followers _followers;
    private Subtasks _subtasks;
    private Files _attachments;
    private Comments _comments;
    private long _percentComplete;

    [JsonProperty(PropertyName = "notes")]
    public string Notes { get { return _notes; } set { _notes = value; OnPropertyChanged("Notes"); } }

    [Ignore]
    [JsonProperty(PropertyName = "groupId")]
    public string GroupId { get { return ParentEntityId; } set { _previous["GroupId"] = ParentEntityId; ParentEntityId = value; OnPropertyChanged("GroupId"); } }

    [JsonProperty(PropertyName = "size")]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public TaskSize Size { get { return _size; } set { _size = value; OnPropertyChanged("Size"); } }

    [Ignore]
    [JsonProperty(PropertyName = "coverImage")]
    public CoverImage CoverImage { get { return _coverImage; } set { _coverImage = value; OnPropertyChanged("CoverImage"); } }

    [JsonProperty(PropertyName = "status")]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public TaskStatus Status
    {
      get
      {
        return _status;
      }
      set
      {
        // The old status is recorded before the change so previous("Status") gives what was
        // replaced.
        _previous["Status"] = _status;
        _status = value;
        // Completing a task clears its repeat rule; setting a different status later does not
        // restore it.
        if (Repeats != null && _status == TaskStatus.COMPLETED) { Repeats = null; }
        // Raised after the Repeats setter has already announced its own change, so a listener on
        // "Status" for a completed task already sees Repeats as null.
        OnPropertyChanged("Status");
      }
    }

    [Ignore]
    [JsonProperty(PropertyName = "tags")]
    public Tags Tags { get { return _tags; } set { _tags = value; OnPropertyChanged("Tags"); } }

    /// <summary>
    /// Raises a "Destroy" property change for listeners to react to; nothing here is removed.
    /// </summary>
    public void destroy()
    {
      this.OnPropertyChanged("Destroy");
    }

    [Ignore]
    [JsonProperty(PropertyName = "assigned")]
    public Assigned Assigned { get { return _assigned ?? (_assigned = new Assigned()); } set { _assigned = value; OnPropertyChanged("Assigned"); } }

    [JsonProperty(PropertyName = "projectListPosition")]
    public long? ProjectListPosition { get { return _projectListPosition; } set { _projectListPosition = value; OnPropertyChanged("ProjectListPosition"); } }

    [Ignore]
    [JsonProperty(PropertyName = "schedule")]
    public Dictionary<string, ScheduleObject> Schedule { get { return _schedule; } set { _schedule = value; OnPropertyChanged("Schedule"); } }

    [Ignore]
    [JsonProperty(PropertyName = "repeats")]
    public Repeats Repeats { get { return _repeats; } set { _repeats = value; OnPropertyChanged("Repeats"); } }

    [JsonProperty(PropertyName = "completedAt")]
    public DateTime? CompletedAt { get { return _completedAt; } set { _completedAt = value; OnPropertyChanged("CompletedAt"); } }

    /// <summary>
    /// Returns a new sorted copy; the stored order is unchanged. Null positions come first, e.g.
    /// positions null, 2, 1 give null, 1, 2.
    /// </summary>
    public Subtasks getOrderedSubtasks()
    {
      // LINQ's OrderBy is a stable sort, so subtasks with the same ListPosition keep their stored
      // relative order in the copy.
      return new Subtasks(Subtasks.OrderBy(s => s.ListPosition).ToList());
    }

    [JsonProperty(PropertyName = "importance")]
    [JsonConverter(typeof(TolerantEnumConverter))]
    public Importance Importance { get { return _importance; } set { _importance = value; OnPropertyChanged("Importance"); } }

    [Ignore]
    [JsonProperty(PropertyName = "dueAt")]
    public UserDate DueAt { get { return _dueAt; } set { _dueAt = value; OnPropertyChanged("DueAt"); } }

    /// <summary>
    /// The cast makes the base constructor call statically bound, because C# does not allow a
    /// constructor initializer to be dispatched dynamically.
    /// </summary>
    public Task(dynamic attributes) : base((object)attributes)
    {
    }

    /// <summary>
    /// SQLite-net builds rows through a parameterless constructor, so this one is needed when tasks
    /// are read from the local table.
    /// </summary>
    public Task()
    {
    }

    [Ignore]
    [JsonProperty(PropertyName = "followers")]
    public Followers Followers
    {
      // Created on first read, so this getter never returns null and serialize writes "[]"-style
      // data, not "null".
      get
      {
        if (_followers == null)
        {
          _followers = new Followers();
        }
        return _followers;
      }
      set
      {
        _followers = value;
        OnPropertyChanged("Followers");
      }
    }
    [JsonIgnore]
    public string SerializedFollowers { get; set; }
    [Ignore]
    [JsonProperty(PropertyName = "startAt")]
    public UserDate StartAt { get { return _startAt; } set { _startAt = value; OnPropertyChanged("StartAt"); } }

    [Ignore]
    [JsonProperty(PropertyName = "subtasks")]
    public Subtasks Subtasks
    {
      get
      {
        // Like Followers, a null field is replaced by an empty collection on read. Callers can add
        // to Subtasks without a null check, and serialize never writes "null" for it.
        if (_subtasks == null)
        {
          _subtasks = new Subtasks();
        }
        return _subtasks;
      }
      set
      {
        _subtasks = value;
        OnPropertyChanged("Subtasks");
      }
    }

    [Ignore]
    [JsonProperty(PropertyName = "attachments")]
    public Files Attachments
    {
      get
      {
        // Same lazy creation as Subtasks, so an empty Files object is stored rather than "null".
        if (_attachments == null)
        {
          _attachments = new Files();
        }
        return _attachments;
      }
      set
      {
        _attachments = value;
        OnPropertyChanged("Attachments");
      }
    }

    [Ignore]
    [JsonProperty(PropertyName = "comments")]
    public Comments Comments
    {
      get
      {
        // Same lazy creation as Subtasks and Attachments.
        if (_comments == null)
        {
          _comments = new Comments();
        }
        return _comments;
      }
      set
      {
        _comments = value;
        OnPropertyChanged("Comments");
      }
    }

    public override string getType()
    {
      return EntityType.TASK.ToString();
    }
    [JsonProperty(PropertyName = "percentComplete")]
    public long PercentComplete { get { return _percentComplete; } set { _percentComplete = value; OnPropertyChanged("PercentComplete"); } }

    /// <summary>
    /// Must run before a save, because the [Ignore] properties reach the local table only through
    /// these text columns.
    /// </summary>
    public void serialize()
    {
      // Reading through the properties instead of the fields lets the lazy getters of Followers,
      // Assigned, Subtasks, Attachments and Comments turn a null into an empty collection before
      // it is written.
      SerializedFollowers = Newtonsoft.Json.JsonConvert.SerializeObject(Followers);
      SerializedAssigned = Newtonsoft.Json.JsonConvert.SerializeObject(Assigned);
      SerializedTags = Newtonsoft.Json.JsonConvert.SerializeObject(Tags);
      SerializedSubtasks = Newtonsoft.Json.JsonConvert.SerializeObject(Subtasks);
      SerializedAttachments = Newtonsoft.Json.JsonConvert.SerializeObject(Attachments);
      SerializedStartAt = Newtonsoft.Json.JsonConvert.SerializeObject(StartAt);
      SerializedDueAt = Newtonsoft.Json.JsonConvert.SerializeObject(DueAt);
      SerializedComments = Newtonsoft.Json.JsonConvert.SerializeObject(Comments);
      // Repeats, StartAt, DueAt and CoverImage have no lazy default, so null is stored
      // as the text "null".
      SerializedRepeats = Newtonsoft.Json.JsonConvert.SerializeObject(Repeats);
      SerializedCoverImage = Newtonsoft.Json.JsonConvert.SerializeObject(CoverImage);
      // Schedule starts as an empty dictionary but has no lazy getter. If it has been set to null,
      // it is stored as "null" as well.
      SerializedSchedule = Newtonsoft.Json.JsonConvert.SerializeObject(Schedule);
    }

    /// <summary>
    /// A column that is null leaves the property as it is; text "null" sets the property to null.
    /// </summary>
    public void deserialize()
    {
      // Each assignment goes through its setter. Loading a row with all eleven columns filled
      // therefore raises eleven property changes, one after another.
      if (SerializedFollowers != null) { Followers = Newtonsoft.Json.JsonConvert.DeserializeObject<Followers>(SerializedFollowers); }
      if (SerializedAssigned != null) { Assigned = Newtonsoft.Json.JsonConvert.DeserializeObject<Assigned>(SerializedAssigned); }
      // Text "null" leaves Tags null, because its getter has no fallback. A "null" Followers
      // column, by contrast, reads back as an empty collection on the next access.
      if (SerializedTags != null) { Tags = Newtonsoft.Json.JsonConvert.DeserializeObject<Tags>(SerializedTags); }
      if (SerializedSubtasks != null) { Subtasks = Newtonsoft.Json.JsonConvert.DeserializeObject<Subtasks>(SerializedSubtasks); }
      if (SerializedAttachments != null) { Attachments = Newtonsoft.Json.JsonConvert.DeserializeObject<Files>(SerializedAttachments); }
      if (SerializedStartAt != null) { StartAt = Newtonsoft.Json.JsonConvert.DeserializeObject<UserDate>(SerializedStartAt); }
      if (SerializedDueAt != null) { DueAt = Newtonsoft.Json.JsonConvert.DeserializeObject<UserDate>(SerializedDueAt); }
      if (SerializedComments != null) { Comments = Newtonsoft.Json.JsonConvert.DeserializeObject<Comments>(SerializedComments); }
      // Runs after Status is loaded, so a completed task can hold its repeat rule here without the
      // Status setter clearing it.
      if (SerializedRepeats != null) { Repeats = Newtonsoft.Json.JsonConvert.DeserializeObject<Repeats>(SerializedRepeats); }
      if (SerializedCoverImage != null) { CoverImage = Newtonsoft.Json.JsonConvert.DeserializeObject<CoverImage>(SerializedCoverImage); }
      // A column serialized from an empty dictionary reads back as an empty dictionary, not null.
      if (SerializedSchedule != null) { Schedule = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, ScheduleObject>>(SerializedSchedule); }
    }

    /// <summary>
    /// These strings are columns of the local table but stay out of the server JSON. Their values
    /// are meaningful only right after serialize, or right after a load and before deserialize.
    /// </summary>
    [JsonIgnore]
    public string SerializedSchedule { get; set; }
    [JsonIgnore]
    public string SerializedAssigned { get; set; }
    [JsonIgnore]
    public string SerializedTags { get; set; }
    [JsonIgnore]
    public string SerializedSubtasks { get; set; }
    [JsonIgnore]
    public string SerializedAttachments { get; set; }
    [JsonIgnore]
    public string SerializedStartAt { get; set; }
    [JsonIgnore]
    public string SerializedDueAt { get; set; }
    [JsonIgnore]
    public string SerializedComments { get; set; }
    [JsonIgnore]
    public string SerializedRepeats { get; set; }
    [JsonIgnore]
    public string SerializedCoverImage { get; set; }
  }
}
