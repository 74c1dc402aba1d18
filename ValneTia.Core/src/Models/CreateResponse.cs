/*
 * Holds a response's data object, which carries two identifier strings named _id and id.
 */
namespace ValneTia.Models
{
    public class CreateResponse
    {
        public DataObject data { get; set; }

        public class DataObject
        {
            public string _id { get; set; }
            public string id { get; set; }
        }

    }
}
