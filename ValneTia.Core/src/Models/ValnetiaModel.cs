/*
 * Base model that gives each derived model a settable string identifier.
 */
namespace ValneTia.Models
{
    public class ValnetiaModel
    {
        public string _Id { get; set; }
    }
}
