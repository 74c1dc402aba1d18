/*
 * Notification entity whose setters all raise property-change events through the Model base, and
 * which reports its entity type as NOTIFICATION. Its untyped Data payload is kept out of the table
 * and round-trips through the SerializedData string: call serialize before saving and deserialize
 * after loading.
 */
using Offline_Data.Interfaces;
using Models.Enums;
using System;
using Newtonsoft.Json;
using SQLite;

namespace Models.Entities
{
	public class Notification : Model, ISerializable
	{
		private NotificationType _type;
		private string _userId;
		private string _text;
		private DateTime _timestamp;
		private bool _dismissed;
		private object _data;

		public Notification()
		{}
		
		public Notification(object attributes) : base(attributes)
		{}

		[JsonProperty(PropertyName="type"), JsonConverter(typeof(TolerantEnumConverter))]
		public NotificationType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
				OnPropertyChanged ("Type");
			}
		}

		[JsonProperty(PropertyName="userId")]
		public string UserId
		{
			get
			{
				return _userId;
			}
			set
			{
				_userId = value;
				OnPropertyChanged ("UserId");
			}
		}

		[JsonProperty(PropertyName="text")]
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
				OnPropertyChanged ("Text");
			}
		}

		[JsonProperty(PropertyName="timestamp")]
		public DateTime Timestamp
		{
			get
			{
				return _timestamp;
			}

			set
			{
				_timestamp = value;
				OnPropertyChanged ("Timestamp");
			}
		}

		[JsonProperty(PropertyName="dismissed")]
		public bool Dismissed
		{
			get
			{
				return _dismissed;
			}
			set
			{
				_dismissed = value;
				OnPropertyChanged ("Dismissed");
			}
		}

		[JsonProperty(PropertyName="data"), Ignore]
		public object Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				OnPropertyChanged ("Data");
			}
		}

		/// <summary>
		/// JsonIgnore keeps this storage copy out of JSON, while it has no Ignore attribute, so it
		/// remains a table column.
		/// </summary>
		[JsonIgnore]
		public string SerializedData
		{
			get;
			set;
		}

		/// <summary>
		/// The enum member's name serves as the entity type key.
		/// </summary>
		public override string getType ()
		{
			return EntityType.NOTIFICATION.ToString ();
		}

		public void serialize()
		{
			// When Data is null, any earlier SerializedData is left in place rather than cleared.
			if (Data != null)
			{
				SerializedData = JsonConvert.SerializeObject(Data);
			}
		}

		public void deserialize()
		{
			if (SerializedData != null)
			{
				// The non-generic overload yields a JSON token tree for objects and arrays, not
				// the original type. Because this goes through the Data setter, it also raises a
				// Data change event.
				Data = JsonConvert.DeserializeObject (SerializedData);
			}
		}
	}
}
