/*
 * Holds filter criteria: two flags, a nullable status, and observable collections of projects,
 * words, tags, assigned users and effort sizes. Each criterion setter, and any change to one of
 * the collections, raises a notification for the computed IsApplied, so a view bound to it updates
 * whenever a criterion changes. clear empties the criteria in one call, and IsApplied is
 * recomputed from the current state on every read.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Models.Entities;
using Models.Enums;
using Models.TypeConverter;
using Newtonsoft.Json;

namespace Models.Data
{
    [TypeConverter(typeof(JObjectConverter<Filter>))]
    public class Filter : ReflectedModel
    {
        private string _projectId;
        private bool _important;
        private TaskStatus? _status = null;
        private bool _attachments;

        public Filter()
        {
            // Adds, removes, moves, replacements and Clear calls on all five collections are
            // routed into the one handler below.
            Projects = new ObservableCollection<Models.Entities.Project>();
            Projects.CollectionChanged += CollectionChanged;
            Tags = new ObservableCollection<string>();
            Tags.CollectionChanged += CollectionChanged;
            Words = new ObservableCollection<string>();
            Words.CollectionChanged += CollectionChanged;
            Assigned = new ObservableCollection<Models.Entities.User>();
            Assigned.CollectionChanged += CollectionChanged;
            Effort = new ObservableCollection<TaskSize>();
            Effort.CollectionChanged += CollectionChanged;
        }

        /// <summary>
        /// The kind of change is ignored, because any change to any collection may flip IsApplied.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsApplied");
        }

        /// <summary>
        /// ProjectId raises IsApplied but is not part of its test, so setting ProjectId alone never
        /// changes IsApplied.
        /// </summary>
        public string ProjectId
        {
            set {
                _projectId = value;
                OnPropertyChanged("ProjectId");
                OnPropertyChanged("IsApplied");
            }
            get {
                return _projectId;
            }
        }

        public ObservableCollection<Project> Projects { get; set; }
        public ObservableCollection<string> Words { get; set; }

        public bool Important
        {
            set {
                _important = value;
                OnPropertyChanged("Important");
                OnPropertyChanged("IsApplied");
            }
            get {
                return _important;
            }

        }

        public ObservableCollection<string> Tags { get; set; }

        public ObservableCollection<User> Assigned { get; set; }

        public bool Attachments { 
            get {
                return _attachments;
            }
            set { 
                _attachments = value;
                OnPropertyChanged("Attachments");
                OnPropertyChanged("IsApplied");
            }
        }

        public TaskStatus? Status {
            get{
                return _status;
            }

            set {
                _status = value;
                OnPropertyChanged("Status");
                OnPropertyChanged("IsApplied");
            }
        }

        /// <summary>
        /// Resets all criteria except ProjectId; each Clear also raises IsApplied on its own.
        /// </summary>
        public void clear() {
            // The scalar criteria go through their setters, so each raises its own notifications
            // before the collections are emptied.
            Attachments = false;
            Important = false;
            Status = null;
            Tags.Clear();
            Assigned.Clear();
            Words.Clear();
            Projects.Clear();
            Effort.Clear();
            OnPropertyChanged("IsApplied");
        }

        /// <summary>
        /// Computed on each read with no backing field: a new filter gives false, and a filter
        /// whose Status is null but whose Tags hold one tag gives true.
        /// </summary>
        public bool IsApplied { get
            {
                return Attachments == true
                    || Important == true
                    || Tags.Count > 0
                    || Assigned.Count > 0
                    || Status != null
                    || Words.Count > 0
                    || Projects.Count > 0
                    || Effort.Count > 0;
            }
        }

        /// <summary>
        /// Only code in this assembly can replace Effort; other code can only change its contents.
        /// </summary>
        public ObservableCollection<TaskSize> Effort { get; internal set; }
    }
}
