/*
 * Abstract base for named nodes that have a project, a parent and a 2D position. Position is
 * worked out from the separate X and Y values when both exist, and setting it copies its
 * coordinates into X and Y. Changes to X or Y also raise Position, and ParentEntityId raises
 * ParentId and GroupId, so bindings on subclass aliases stay current.
 */
using Models.Data;
using Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Models.Entities
{
    public abstract class NodeModel : Model
    {
        private String _name;
        private Position _position;
        private String _projectId;

        private String _parentEntityId;

        [JsonProperty(PropertyName = "name")]
        public String Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// Not stored in SQLite; only X and Y hold the coordinates.
        /// </summary>
        [JsonProperty(PropertyName = "position")]
        [SQLite.Ignore]
        public Position Position
        {
            get
            {
                // Built from X and Y when both exist, so a later change to either shows here:
                // X=10, Y=20 gives (10, 20). With either missing the stored position is returned.
                return (this.X.HasValue && this.Y.HasValue) ? new Position(this.X.GetValueOrDefault(),Y.GetValueOrDefault()) : _position;
            }
            set
            {
                _position = value;
                // A null Position leaves X and Y as they were, so after X=1, Y=2 and Position=null
                // the getter still returns (1, 2).
                if (_position != null)
                {
                    this.X = value.X;
                    this.Y = value.Y;
                }
                OnPropertyChanged("Position");
            }
        }

        public NodeModel(object attributes) : base(attributes)
        {
        }
        public NodeModel()
        {

        }
        #region abstract

        /// <summary>
        /// Also raises ParentId and GroupId because subclasses expose it under those names.
        /// </summary>
        [JsonIgnore]
        public virtual String ParentEntityId
        {
            get { return _parentEntityId; }
            set { _parentEntityId = value; OnPropertyChanged("ParentEntityId"); OnPropertyChanged("ParentId"); OnPropertyChanged("GroupId"); }
        }

        [JsonProperty(PropertyName = "projectId")]
        public String ProjectId
        {
            get { return _projectId; }
            set { _projectId = value; OnPropertyChanged("ProjectId"); }
        }
        private double? _x = null;
        private double? _y = null;


        /// <summary>
        /// Hidden from JSON, which carries the coordinates inside "position" instead.
        /// </summary>
        [JsonIgnore]
        public double? X
        {
            get { return _x; }
            // Also raises Position because its getter is built from X and Y.
            set { _x = value; OnPropertyChanged("X"); OnPropertyChanged("Position"); }
        }
        [JsonIgnore]
        public double? Y
        {
            get { return _y; }
            set { _y = value; OnPropertyChanged("Y"); OnPropertyChanged("Position"); }
        }

        #endregion

    }
}
