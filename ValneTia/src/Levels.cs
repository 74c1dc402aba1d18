/*
 * Fixed display strings for three size levels: Large, Medium, Small.
 */
namespace ValneTia.GUI
{
    public class Levels
    {
        public const string BIG = "Large";
        public const string MEDIUM = "Medium";
        public const string SMALL = "Small";
    }
}
