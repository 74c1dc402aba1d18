/*
 * Carries a cover image's large and small URLs and a flag for hiding the task name, each stored
 * under a camel-case JSON key. Every setter stores the value and then raises a change notification
 * through the base class, even when the new value equals the old one.
 */
using Models.Entities;
using Models.TypeConverter;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Models.Data
{
    /// <summary>
    /// ReflectedModel's indexer asks TypeDescriptor for this converter when a value of another type
    /// is assigned to a CoverImage property.
    /// </summary>
    [TypeConverter(typeof(JObjectConverter<CoverImage>))]
    public class CoverImage : ReflectedModel
    {
        private string _largeUrl;
        private bool _hideTaskName;
        private string _smallUrl;



        [JsonProperty(PropertyName = "largeUrl")]
        public string LargeUrl
        {
            get
            {
                return _largeUrl;
            }

            set
            {
                _largeUrl = value;
                OnPropertyChanged("LargeUrl");
            }
        }

        [JsonProperty(PropertyName = "hideTaskName")]
        public bool HideTaskName
        {
            get
            {
                return _hideTaskName;
            }

            set
            {
                _hideTaskName = value;
                OnPropertyChanged("HideTaskName");
            }
        }

        [JsonProperty(PropertyName = "smallUrl")]
        public string SmallUrl
        {
            get
            {
                return _smallUrl;
            }

            set
            {
                _smallUrl = value;
                OnPropertyChanged("SmallUrl");
            }
        }
    }
}
