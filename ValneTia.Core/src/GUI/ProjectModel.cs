/*
 * Holds a project's display name alongside the string identifier it inherits from the base model.
 */
namespace ValneTia.GUI
{
    public class ProjectModel : Models.ValnetiaModel
    {
        public ProjectModel(string _id, string projectName)
        {
            _Id = _id;
            Name = projectName;
        }

        public ProjectModel()
        {
        }

        public string Name { get; set; }
    }
}
