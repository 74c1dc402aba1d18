/*
 * Message as received from the server, adding clientId and sequenceNumber read from JSON, plus a
 * Partial flag that binds by its own name.
 */
using Newtonsoft.Json;

namespace Models.Entities.Messages
{
	public class ServerMessage : Message
	{
		public bool Partial
		{
			get;
			set;
		}

		private string _clientId;
		private long _sequenceNumber;

		[JsonProperty(PropertyName="clientId")]
		public string ClientId
		{
			get
			{
				return _clientId;
			}
			set
			{
				_clientId = value;
			}
		}

		[JsonProperty(PropertyName="sequenceNumber")]
		public long SequenceNumber
		{
			get
			{
				return _sequenceNumber;
			}
			set
			{
				_sequenceNumber = value;
			}
		}
	}
}
