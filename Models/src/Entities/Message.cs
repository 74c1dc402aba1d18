/*
 * Base message record shared by client and server messages. It maps to JSON with lowercase keys
 * and a custom enum converter for Type, and to an SQLite table keyed by Id.
 */
using Newtonsoft.Json;
using Models.Enums;
using System;
using Models.Interfaces;
using SQLite;

namespace Models.Entities
{
	public class Message : IMessage
	{
		private string _id;
		private MessageType _type;
		private DateTime _timestamp;
		private object _data;

		[JsonProperty(PropertyName="_id"), PrimaryKey]
		public string Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		[JsonProperty(PropertyName="type"), JsonConverter(typeof(TolerantEnumConverter))]
		public MessageType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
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
			}
		}

		/// <summary>
		/// The untyped payload goes into JSON but is not stored as a table column.
		/// </summary>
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
			}
		}
	}
}
