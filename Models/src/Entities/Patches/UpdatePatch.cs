/*
 * Describes an update as an UPDATE-typed patch at a path, carrying the new value serialized under
 * "value".
 */
using Models.Enums;

namespace Models.Entities.Patches
{
  public class UpdatePatch : Patch
  {
    private object _value;

    public UpdatePatch(string path, object value)
      : base(PatchType.UPDATE, path)
    {
      Value = value;
    }

    [Newtonsoft.Json.JsonProperty(PropertyName = "value")]
    public object Value { get { return _value; } set { _value = value; } }
  }
}
