/*
 * Holds a contact's identifier and user identifier, read from the "_id" and "userId" JSON keys.
 */
using Models.Entities;
using Newtonsoft.Json;

namespace Models.Data
{
    public class Contact
    {
        [JsonProperty(PropertyName = "_id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }
    }
}
