/*
 * Reflected model holding one user id, serialized as userId, whose setter raises a UserId change
 * notification.
 */
using Models.Interfaces;
using Newtonsoft.Json;

namespace Models.Entities
{
	public class NotifiedUser : ReflectedModel
	{
		private string _userId;

		[JsonProperty(PropertyName="userId")]
		public string UserId
		{
			get {
				return _userId;
			}
			set {
				_userId = value;
				OnPropertyChanged ("UserId");
			}
		}

		public NotifiedUser ()
		{}
	}
}
