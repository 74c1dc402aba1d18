/*
 * Plain user model that adds a full name, avatar URL and avatar palette to the base Model fields,
 * each raising a change notification when set, and reports the USER entity type; AuthenticatedUser
 * builds on it.
 */
using Models.Enums;
using Models.Interfaces;
using Newtonsoft.Json;
using Offline_Data.Interfaces;
using SQLite;

namespace Models.Entities
{
	public class User : Model, IUser
	{
		private string _fullname;
		private string _avatarUrl;
		private AvatarPalette _avatarPalette;

		public string Fullname
		{
			get { return _fullname; }
			set { _fullname = value; OnPropertyChanged("Fullname"); }
		}

		public override string getType()
		{
			return EntityType.USER.ToString();
		}

		public string AvatarUrl
		{
			get { return _avatarUrl; }
			set { _avatarUrl = value; OnPropertyChanged("AvatarUrl"); }
		}

		public User(object attributes) : base(attributes)
		{
		}

		public User()
		{
		}

		public AvatarPalette AvatarPalette
		{
			get { return _avatarPalette; }
			set { _avatarPalette = value; OnPropertyChanged("AvatarPalette"); }
		}
	}
}
