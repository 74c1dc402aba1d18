/*
 * Creates client messages stamped with the current user's id, with a newly generated message id
 * because none is passed.
 */
using Offline_Data.Interfaces;
using Models.Interfaces;
using Models.Enums;
using System;

namespace Models.Entities.Messages
{
	public class MessageBuilder : IMessageBuilder
	{
		private IApplicationDataService appData;
		private IUserDataService userData;

		public MessageBuilder (IApplicationDataService appData, IUserDataService userData)
		{
			this.appData = appData;
			this.userData = userData;
		}
		
		public ClientMessage buildMessage(MessageType messageType, object data, DateTime createdTime)
		{
			var message = new ClientMessage (messageType, data, createdTime);
			// Requires userData.User to be set; a null User throws here.
			message.UserId = userData.User._id;
			return message;
		}
	}
}
