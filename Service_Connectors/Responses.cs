using System.Collections.Generic;
using Newtonsoft.Json;

namespace ValneTia.Responses
{
    /// <summary>
    /// The user's projects as the server lists them, and whether the user may create projects.
    /// </summary>
    public class GetProjectsResponse
    {
        [JsonProperty(PropertyName = "projects")]
        public List<ProjectItem> Projects { get; set; }

        [JsonProperty(PropertyName = "canCreateProject")]
        public bool CanCreateProject { get; set; }

        public class ProjectItem
        {
            public string _id { get; set; }
            public string name { get; set; }

            /// <summary>
            /// YES when the user may attach files to tasks in this project.
            /// </summary>
            public string attachmentsCreatePermissionValue { get; set; }

            [JsonIgnore]
            public bool CanCreateAttachment
            {
                get { return attachmentsCreatePermissionValue == "YES"; }
            }
        }
    }

    /// <summary>
    /// A project's groups as the server lists them.
    /// </summary>
    public class GetGroupsResponse
    {
        [JsonProperty(PropertyName = "groups")]
        public List<GroupItem> Groups { get; set; }

        public class GroupItem
        {
            public string _id { get; set; }
            public string name { get; set; }
        }
    }
}
