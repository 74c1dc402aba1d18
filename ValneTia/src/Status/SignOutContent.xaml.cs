using System.Windows;
using System.Windows.Controls;

namespace ValneTia.GUI.Status
{
    /// <summary>
    /// Interaction logic for SignOutContent.xaml
    /// </summary>
    public partial class SignOutContent : UserControl
    {
        /// <summary>
        /// Code-behind for a view defined in markup; it holds no logic of its own.
        /// </summary>
        public SignOutContent()
        {
            InitializeComponent();
        }
    }
}
