/*
 * Outgoing message that can be persisted: serialize copies the untyped Data payload into the
 * SerializedData string and deserialize restores it, so Data survives storage even though it is
 * not a column. Call serialize before saving and deserialize after loading.
 */
using Offline_Data.Interfaces;
using Models.Enums;
using System;
using Newtonsoft.Json;

namespace Models.Entities.Messages
{
	public class ClientMessage : Message, ISerializable
	{
		public ClientMessage( MessageType messageType, Object data, DateTime? timestamp = null, string _id = null) : base()
		{
			Type = messageType;
			Data = data;
			
			// A fresh GUID string is generated when no id is given.
			Id = _id ?? Guid.NewGuid().ToString();
			
			// Defaults to local time, not UTC.
			Timestamp = timestamp ?? DateTime.Now;
		}

		public ClientMessage() : base()
		{}

		[JsonIgnore]
		[JsonProperty(PropertyName = "sentAt")]
		public DateTime SentAt { get; set;}

		[JsonProperty(PropertyName = "sent"), JsonIgnore]
		public bool Sent { get; set;}

		[JsonIgnore]
		public string UserId { get; set;}


		public string SerializedData { get; set;}

		public void serialize()
		{
			if (Data != null)
			{
				SerializedData = JsonConvert.SerializeObject(Data);
			}
		}

		public void deserialize()
		{
			if (SerializedData != null)
			{
				// Deserializing to object gives back a JSON token tree, not the payload's original
				// type.
				Data = JsonConvert.DeserializeObject<object>(SerializedData);
			}
		}
	}
}
