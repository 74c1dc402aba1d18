/*
 * Records a user identifier and the identifier of the user who made the assignment, stored under
 * "userId" and "byUserId". Unlike most models here, its setters raise no change notification. The
 * constructors cover an empty assignment, a self-assignment and an assignment made by one user for
 * another.
 */
using Models.Data;
using Models.Enums;
using Models.Interfaces;
using Models.TypeConverter;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Models.Entities
{
    [TypeConverter(typeof(JObjectConverter<Assignment>))]
    public class Assignment : ReflectedModel
    {
        private string _userId;
        private string _byUserId;

        [JsonProperty(PropertyName = "userId")]
        public string UserId
        {
            get
            {
                return _userId;
            }

            set
            {
                _userId = value;
            }
        }

        public Assignment() { }

        public Assignment(string createdBy)
        {
            // This is a self-assignment: the one identifier fills both UserId and ByUserId.
            UserId = createdBy;
            ByUserId = createdBy;
        }

        /// <summary>
        /// userId is assigned by createdBy.
        /// </summary>
        public Assignment(string createdBy, string userId)
        {
            // The assigner comes first in the parameter list, so swapping the two arguments swaps
            // the stored fields without any error.
            UserId = userId;
            ByUserId = createdBy;
        }

        [JsonProperty(PropertyName = "byUserId")]
        public string ByUserId
        {
            get
            {
                return _byUserId;
            }

            set
            {
                _byUserId = value;
            }
        }
    }
}
