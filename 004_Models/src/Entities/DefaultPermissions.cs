using Models.Collections;

namespace Models.Entities
{
	/// <summary>
	/// Holds permissions for normal projects and template projects separately.
	/// </summary>
	public class DefaultPermissions
	{
		public Permissions NormalProject { get; set; }	
		public Permissions TemplateProject { get; set; }
	}
}
