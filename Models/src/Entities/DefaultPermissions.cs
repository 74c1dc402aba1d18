/*
 * Groups the permissions applied to normal projects and to template projects.
 */
using Models.Collections;

namespace Models.Entities
{
	public class DefaultPermissions
	{
		public Collections.Permissions NormalProject { get; set; }	
		public Collections.Permissions TemplateProject { get; set; }
	}
}
