/*
 * Holds a group's identifier, name, fill, parent and breadcrumb, all as strings.
 */
namespace ValneTia.Models
{
    public class GroupModel : ValnetiaModel
    {
        public GroupModel(string idIn, string nameIn)
        {
            _Id = idIn;
            Name = nameIn;
        }

        public GroupModel()
        {
        }

        public string Name { get; set; }
        public string Fill { get; set; }
        public string Parent { get; set; }
        /// <summary>
        /// The text form is just Name, so it is null until Name is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        public string Breadcrumb { get; set; }
    }
}
