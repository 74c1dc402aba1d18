/*
 * Reminder entity for a task and user whose setters all raise change events, and which reports its
 * type as REMINDER. RemindAt is kept out of the table and stored instead as JSON in
 * SerializedRemindAt, so call serialize before saving and deserialize after loading.
 */
using Offline_Data.Interfaces;
using Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace Models.Entities
{
	public class Reminder : Model, ISerializable
	{
		private string _taskId;
		private string _userId;
		private UserDate _remindAt;
		private string _notes;

		public Reminder ()
		{}

		public Reminder (object attributes) : base(attributes)
		{}

		[JsonProperty(PropertyName="taskId")]
		public string TaskId {
			get {
				return _taskId;
			}
			set {
				_taskId = value;
				OnPropertyChanged ("TaskId");
			}
		}

		[JsonProperty(PropertyName="userId")]
		public string UserId {
			get {
				return _userId;
			}
			set {
				_userId = value;
				OnPropertyChanged ("UserId");
			}
		}

		/// <summary>
		/// Ignore keeps this object out of the SQLite columns; SerializedRemindAt carries it
		/// instead.
		/// </summary>
		[Ignore, JsonProperty(PropertyName="remindAt")]
		public UserDate RemindAt {
			get {
				return _remindAt;
			}
			set {
				_remindAt = value;
				OnPropertyChanged ("RemindAt");
			}
		}

		[JsonProperty(PropertyName="notes")]
		public string Notes {
			get {
				return _notes;
			}
			set {
				_notes = value;
				OnPropertyChanged ("Notes");
			}
		}

		public override string getType ()
		{
			return EntityType.REMINDER.ToString ();
		}

		public void serialize ()
		{
			// This always writes, unlike Notification, so a null RemindAt becomes the text "null".
			SerializedRemindAt = JsonConvert.SerializeObject (RemindAt);
		}

		public void deserialize ()
		{
			// A null string leaves RemindAt unchanged.
			if (SerializedRemindAt != null)
			{
				RemindAt = JsonConvert.DeserializeObject<UserDate> (SerializedRemindAt);
			}

		}
		[JsonIgnore]
		public string SerializedRemindAt {
			get;
			set;
		}
	}
}
