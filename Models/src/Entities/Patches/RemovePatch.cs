/*
 * Describes a removal as a REMOVE-typed patch at a path, carrying one dynamic payload serialized
 * as "_p0".
 */
using Models.Enums;

namespace Models.Entities.Patches
{
  public class RemovePatch : Patch
  {
    private object _p0;

    public RemovePatch(string path, object p0) : base(PatchType.REMOVE, path)
    {
      P0 = p0;
    }

    [Newtonsoft.Json.JsonProperty(PropertyName = "_p0")]
    public dynamic P0 { get { return _p0; } set { _p0 = value; } }
  }
}
