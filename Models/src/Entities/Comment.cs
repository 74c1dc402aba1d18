/*
 * Holds one comment: its text, author, time, notified users and attachment references, each
 * raising a change notification when set. It derives from ReflectedModel rather than Model, so it
 * carries its own Id and has no version or deletion fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Models.TypeConverter;
using Newtonsoft.Json;
using Offline_Data.Interfaces;
using SQLite;

namespace Models.Entities
{
	/// <summary>
	/// Registers a JObject-based converter so that TypeDescriptor.GetConverter returns it for this
	/// type. Model's push and alreadyExists use that converter when a list of comments receives a
	/// value of another type.
	/// </summary>
	[TypeConverterAttribute(typeof(JObjectConverter<Comment>))]
	public class Comment : ReflectedModel, ISerializable
	{
		private string _id;
		private string _addedBy;
		private DateTime _addedAt;
		private string _text;
		/// <summary>
		/// These lists start empty rather than null, so the by-name list helpers can add to them at
		/// once.
		/// </summary>
		private List<NotifiedUser> _notifiedUsers = new List<NotifiedUser>();
		private List<AttachmentReference> _attachments = new List<AttachmentReference>();

		/// <summary>
		/// Each new comment gets a fresh GUID string as its Id.
		/// </summary>
		public Comment(string commentText)
		{
			Id = Guid.NewGuid().ToString();
			Text = commentText;
		}

		[JsonProperty(PropertyName = "_id")]
		public string Id
		{
			get { return _id; }
			set { _id = value; OnPropertyChanged("Id"); }
		}

		[JsonProperty(PropertyName = "addedBy")]
		public string AddedBy
		{
			get { return _addedBy; }
			set { _addedBy = value; OnPropertyChanged("AddedBy"); }
		}

		[JsonProperty(PropertyName = "addedAt")]
		public DateTime AddedAt
		{
			get { return _addedAt; }
			set { _addedAt = value; OnPropertyChanged("AddedAt"); }
		}

		[JsonProperty(PropertyName = "text")]
		public string Text
		{
			get { return _text; }
			set { _text = value; OnPropertyChanged("Text"); }
		}

		[JsonProperty(PropertyName = "notifiedUsers")][SQLite.Ignore]
		public List<NotifiedUser> NotifiedUsers
		{
			get { return _notifiedUsers; }
			set { _notifiedUsers = value; OnPropertyChanged("NotifiedUsers"); }
		}

		[JsonProperty(PropertyName = "attachments")][SQLite.Ignore]
		public List<AttachmentReference> Attachments
		{
			get { return _attachments; }
			set { _attachments = value; OnPropertyChanged("Attachments"); }
		}
		public void serialize()
		{
		}

		public void deserialize()
		{
		}
	}
}
