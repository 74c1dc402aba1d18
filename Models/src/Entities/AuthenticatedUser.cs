/*
 * Extends the user model with the signed-in account's contacts, project settings, tags, features,
 * default permissions, week start day, account type and timezone. The object members carry
 * SQLite's Ignore, so each one has a string twin that holds its JSON. serialize fills the strings
 * from the objects, and deserialize rebuilds the objects from the strings. The strings reflect the
 * objects only as of the last serialize call. Each setter that has a backing field raises a change
 * notification named after its property.
 */
using System.Collections.Generic;
using Models.Collections;
using Models.Enums;
using Newtonsoft.Json;
using Offline_Data.Interfaces;
using SQLite;
using Utilities;

namespace Models.Entities
{
	public class AuthenticatedUser : User, ISerializable
	{
		private Models.Collections.Contacts _contacts;
		private Models.Collections.ProjectSettings _projectSettings;
		private WeekStartDays _weekStartDay;
		private AccountType _accountType;
		/// <summary>
		/// Tags starts as an empty collection, unlike the default permissions and features fields,
		/// which stay null until they are set or deserialized.
		/// </summary>
		private Models.Collections.Tags _tags = new Models.Collections.Tags();
		private DefaultPermissions _defaultPermissions;
		private Features _features;

		public AuthenticatedUser(object attributes) : base(attributes)
		{
		}

		public AuthenticatedUser()
		{
		}

		[JsonProperty(PropertyName = "contacts")][Ignore]
		public Contacts Contacts
		{
			// Created on first read, so Contacts never returns null, even after null is assigned,
			// and serialize always writes an object here; ProjectSettings follows the same
			// pattern.
			get
			{
				if (_contacts == null)
				{
					_contacts = new Contacts();
				}
				return _contacts;
			}
			set { _contacts = value; OnPropertyChanged("Contacts"); }
		}

		[Ignore][JsonProperty(PropertyName = "projectSettings")]
		public ProjectSettings ProjectSettings
		{
			get
			{
				if (_projectSettings == null)
				{
					_projectSettings = new ProjectSettings();
				}
				return _projectSettings;
			}
			set { _projectSettings = value; OnPropertyChanged("ProjectSettings"); }
		}

		[JsonProperty(PropertyName = "weekStartDay")][JsonConverter(typeof(Models.Enums.TolerantEnumConverter))]
		public WeekStartDays WeekStartDay
		{
			get { return _weekStartDay; }
			set { _weekStartDay = value; OnPropertyChanged("WeekStartDay"); }
		}

		[Ignore][JsonProperty(PropertyName = "tags")]
		public Tags Tags
		{
			get { return _tags; }
			set { _tags = value; OnPropertyChanged("Tags"); }
		}

		/// <summary>
		/// Features and DefaultPermissions may still be null; Json.NET writes a null object as the
		/// text null, which deserialize turns back into null.
		/// </summary>
		public void serialize()
		{
			SerializedSettings = JsonConvert.SerializeObject(ProjectSettings);
			SerializedContacts = JsonConvert.SerializeObject(Contacts);
			SerializedFeatures = JsonConvert.SerializeObject(Features);
			SerializedDefaultPermissions = JsonConvert.SerializeObject(DefaultPermissions);
			SerializedTags = JsonConvert.SerializeObject(Tags);
		}

		/// <summary>
		/// A string left null keeps the current object; for example, with SerializedTags null, the
		/// Tags collection created with the instance stays in place. Each restore goes through the
		/// property setter, so listeners get one notification per restored member.
		/// </summary>
		public void deserialize()
		{
			if (SerializedSettings != null)
			{
				ProjectSettings = JsonConvert.DeserializeObject<ProjectSettings>(SerializedSettings);
			}
			if (SerializedContacts != null)
			{
				Contacts = JsonConvert.DeserializeObject<Contacts>(SerializedContacts);
			}
			if (SerializedFeatures != null)
			{
				Features = JsonConvert.DeserializeObject<Features>(SerializedFeatures);
			}
			if (SerializedTags != null)
			{
				Tags = JsonConvert.DeserializeObject<Tags>(SerializedTags);
			}
			if (SerializedDefaultPermissions != null)
			{
				DefaultPermissions = JsonConvert.DeserializeObject<DefaultPermissions>(SerializedDefaultPermissions);
			}

		}

		[JsonConverter(typeof(TolerantEnumConverter))]
		[JsonProperty(PropertyName = "accountType")]
		public AccountType AccountType {
			get { return _accountType; }
			set { _accountType = value; OnPropertyChanged("AccountType"); }
		}

		[Ignore]
		[JsonProperty(PropertyName = "defaultPermissions")]
		public DefaultPermissions DefaultPermissions {
			get { return _defaultPermissions; }
			set { _defaultPermissions = value; OnPropertyChanged("DefaultPermissions"); }
		}

		[Ignore]
		public Features Features
		{
			get { return _features; }
			set { _features = value; OnPropertyChanged("Features"); }
		}

		[JsonIgnore]
		public string SerializedContacts { get; set; }

		[JsonIgnore]
		public string SerializedSettings { get; set; }

		[JsonIgnore]
		public string SerializedTags { get; set; }

		[JsonIgnore]
		public string SerializedFeatures { get; set; }

		public string SerializedDefaultPermissions { get; set; }

		private string _timezone;
		public string Timezone
		{
			get { return _timezone; }
			set { _timezone = value; OnPropertyChanged("Timezone"); }
		}

		/// <summary>
		/// Overrides the plain user's type name with the authenticated-user entity type.
		/// </summary>
		public override string getType()
		{
			return EntityType.AUTHENTICATED_USER.ToString();
		}
	}
}
