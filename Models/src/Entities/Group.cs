/*
 * Models a group node that is serialized to JSON and stored with SQLite. Building from attributes
 * gives it a random GroupStyle, while the parameterless constructor leaves Style at its default.
 * ParentId is an alias over the inherited ParentEntityId, and the old parent is saved in _previous
 * under "GroupId" before it is replaced. ColumnVisible is kept only in memory.
 */
using Models.Attributes;
using Models.Enums;
using Newtonsoft.Json;
using System;

namespace Models.Entities
{
    /// <summary>
    /// This class represents a Group model
    /// </summary>
    public class Group : NodeModel
    {
        private GroupStyle _style;
        private bool _archived;
        private DateTime? _archivedAt;
        private String _archivedBy;
        private long? _listPosition;
        /// <summary>
        /// Starts true and is never serialized or stored, so every loaded group begins visible.
        /// </summary>
        private bool _columnVisible = true;

        public override String getType()
        {
            return EntityType.GROUP.ToString();
        }

        public Group(object attributes) : base(attributes)
        {
            // Picks a style uniformly from all enum values; with four styles rnd.Next gives an
            // index from 0 to 3.
            Array enumValues = Enum.GetValues(typeof(GroupStyle));
            Random rnd = new Random();
            var randType = (GroupStyle)enumValues.GetValue(rnd.Next(enumValues.Length));

            // set a default style for the group
            this.Style = randType;
        }
        /// <summary>
        /// Leaves Style at default(GroupStyle) and never calls the attributes constructor.
        /// </summary>
        public Group() { }

        /// <summary>
        /// gets or sets the unique id of the organization the group belongs to
        /// </summary>
        [JsonProperty(PropertyName = "parentId")]
        [SQLite.Ignore]
        public String ParentId
        {
            get { return ParentEntityId; }
            // Saves the old parent id under "GroupId" before overwriting it; the ParentEntityId
            // setter also raises ParentId, so ParentId is raised twice.
            set { _previous["GroupId"] = ParentEntityId;  ParentEntityId = value; OnPropertyChanged("ParentId"); }
        }

        [JsonProperty(PropertyName = "style")]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public GroupStyle Style
        {
            get { return _style; }
            set { _style = value; OnPropertyChanged("Style"); }
        }

        [JsonProperty(PropertyName = "archived")]
        public bool Archived
        {
            get { return _archived; }
            set { _archived = value; OnPropertyChanged("Archived"); }
        }

        [JsonProperty(PropertyName = "archivedAt")]
        public DateTime? ArchivedAt
        {
            get { return _archivedAt; }
            set { _archivedAt = value; OnPropertyChanged("ArchivedAt"); }
        }

        [JsonProperty(PropertyName = "archivedBy")]
        public String ArchivedBy
        {
            get { return _archivedBy; }
            set { _archivedBy = value; OnPropertyChanged("ArchivedBy"); }
        }

        [JsonProperty(PropertyName = "listPosition")]
        public long? ListPosition
        {
            get { return _listPosition; }
            set { _listPosition = value; OnPropertyChanged("ListPosition"); }
        }

        /// <summary>
        /// True only when a list position has been set; null means the group has none yet.
        /// </summary>
        internal bool hasListPosition()
        {
            return this.ListPosition.HasValue;
        }

        /// <summary>
        /// Skipped by both SQLite and JSON, so it only lasts as long as the object.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public bool ColumnVisible
        {
            get { return _columnVisible; }
            set { _columnVisible = value; OnPropertyChanged("ColumnVisible"); }
        }
    }
}
