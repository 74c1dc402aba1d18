/*
 * Describes an invitation with a permission group, addressed either by email or by user
 * identifier. Each instance gets a new random GUID string as its identifier, which stays in place
 * unless it is assigned or overwritten by deserialization. The two subclasses set only the fields
 * that their kind of invitation needs.
 */
using Models.Enums;
using Newtonsoft.Json;
using System;

namespace ViewModels.Views.Interface.Dialog
{
    public class Invite
    {
        /// <summary>
        /// Created when the object is built, so deserialization replaces it only when the JSON
        /// contains an "_id" key.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        [JsonProperty(PropertyName = "_id")]
        public String Id {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }

        [JsonProperty(PropertyName = "userId")]
        public String UserId { get; set; }

        [JsonProperty(PropertyName = "permissionGroup")]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public PermissionGroup PermissionGroup { get; set; }

        [JsonProperty(PropertyName = "email")]
        public String Email { get; set; }

        [JsonProperty(PropertyName = "fullname")]
        public String Fullname { get; set; }
    }

    public class EmailInvite: Invite
    {
        /// <summary>
        /// An email-only invitation gets the DEFAULT permission group.
        /// </summary>
        public EmailInvite(String email) : this(email, PermissionGroup.DEFAULT)
        {
        }

        public EmailInvite(String email, PermissionGroup permission)
        {
            Email = email;
            PermissionGroup = permission;
        }
    }

    public class MemberInvite : Invite
    {
        public MemberInvite(string userIdIn, PermissionGroup permission)
        {
            // Email and full name stay null here; only the user identifier and the permission
            // group are set.
            UserId = userIdIn;
            PermissionGroup = permission;
        }
    }
}
