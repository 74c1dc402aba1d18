/*
 * Describes an attached file with JSON-mapped fields. Each setter raises OnPropertyChanged with
 * its own property name so bound views update. The type converter attribute points at a
 * JObject-based converter.
 */
using Models.Enums;
using Models.TypeConverter;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.IO;

namespace Models.Entities
{
    /// <summary>
    /// Conversion to and from this type goes through JObjectConverter for File.
    /// </summary>
    [TypeConverter(typeof(JObjectConverter<File>))]
    public class File : ReflectedModel
    {

        private String _id;
        private AttachmentType _type;
        private String _addedBy;
        private DateTime _addedAt;
        private String _filename;
        private String _url;
        private String _thumbnailUrl;
        /// <summary>
        /// Nullable so a file whose size is unknown serializes as null rather than 0.
        /// </summary>
        private long? _filesize;


        [JsonProperty(PropertyName = "_id")]
        public String Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// Type uses the tolerant converter instead of the default enum handling.
        /// </summary>
        [JsonConverter(typeof(TolerantEnumConverter))]
        [JsonProperty(PropertyName = "type")]
        public AttachmentType Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }

        [JsonProperty(PropertyName = "addedBy")]
        public String AddedBy
        {
            get { return _addedBy; }
            set { _addedBy = value; OnPropertyChanged("AddedBy"); }
        }

        [JsonProperty(PropertyName = "addedAt")]
        public DateTime AddedAt
        {
            get { return _addedAt; }
            set { _addedAt = value; OnPropertyChanged("AddedAt"); }
        }

        [JsonProperty(PropertyName = "filename")]
        public String Filename
        {
            get { return _filename; }
            set { _filename = value; OnPropertyChanged("Filename"); }
        }

        [JsonProperty(PropertyName = "url")]
        public String Url
        {
            get { return _url; }
            set { _url = value; OnPropertyChanged("Url"); }
        }

        [JsonProperty(PropertyName = "thumbnailUrl")]
        public String ThumbnailUrl
        {
            get { return _thumbnailUrl; }
            set { _thumbnailUrl = value; OnPropertyChanged("ThumbnailUrl"); }
        }

        [JsonProperty(PropertyName = "filesize")]
        public long? FileSize
        {
            get { return _filesize; }
            set { _filesize = value; OnPropertyChanged("FileSize"); }
        }

        /// <summary>
        /// Ignores attributes completely; every field keeps its default value.
        /// </summary>
        public File(object attributes) : base()
        {

        }

        /// <summary>
        /// Gives the file a fresh random GUID id; Type, AddedBy and AddedAt stay at their defaults.
        /// </summary>
        public File(String name, long size, string url) : this()
        {
            Id = Guid.NewGuid().ToString();
            Filename = name;
            FileSize = size;
            Url = url;
        }
        public File()
        {
        }
    }
}
