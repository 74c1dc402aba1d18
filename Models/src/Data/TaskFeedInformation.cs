/*
 * Wraps one TaskFeedItem and notifies listeners when it is replaced. It implements change
 * notification itself, through an explicit event accessor over a private event, rather than
 * deriving from ReflectedModel.
 */
using System.ComponentModel;
using Models.Collections;
using Models.Enums;

namespace Models.Data
{
    public class TaskFeedInformation : INotifyPropertyChanged
    {
        private TaskFeedItem _feedItems;

        public TaskFeedInformation() {
            // Starting with a new item means FeedItems is not null until something assigns null to
            // it.
            FeedItems = new TaskFeedItem();
        }

        public TaskFeedItem FeedItems
        {
            get
            {
                return _feedItems;
            }

            set
            {
                _feedItems = value;
                OnPropertyChanged("FeedItems");
            }
        }

        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is attached; the string passed in is reported as the
        /// changed property's name.
        /// </summary>
        public void OnPropertyChanged(string value)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(value));
            }
        }
    }
}
