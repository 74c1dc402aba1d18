/*
 * Pairs a project identifier with a list position, read from "projectId" and "listPosition".
 */
using Newtonsoft.Json;

namespace Models.Data
{
    public class ProjectSetting
    {
        [JsonProperty(PropertyName = "projectId")]
        public string ProjectId { get; set; }
        [JsonProperty(PropertyName = "listPosition")]
        public long ListPosition { get; set; }

    }
}
