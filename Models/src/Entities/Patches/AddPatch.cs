/*
 * Models an ADD patch carrying a value serialized as JSON "value"; type and path go to the base
 * constructor.
 */
using Models.Enums;
using Newtonsoft.Json;

namespace Models.Entities.Patches
{
    public class AddPatch : Patch
    {
        object _value;
        object push = new {Ic3 = true };
        public AddPatch(string path, object value, object p0=null) : base(PatchType.ADD, path)
        {
            Value = value;
            // A null p0 falls back to a new anonymous object, so the constructor never assigns
            // null to P0.
            if (p0 == null)
                p0 = new { Ic3 = true };
            P0 = p0;
        }

        [JsonProperty(PropertyName = "value")]
        public object Value {
            get { return _value; }
            set { _value = value; }
        }
    }
}
