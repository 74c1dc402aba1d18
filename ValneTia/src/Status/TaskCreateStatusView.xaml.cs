/*
 * Code-behind for the task-creation status view; the constructor only loads the XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneTia.GUI.Status
{
    /// <summary>
    /// Interaction logic for TaskCreateStatusView.xaml
    /// </summary>
    public partial class TaskCreateStatusView : UserControl
    {
        public TaskCreateStatusView()
        {
            InitializeComponent();
        }
    }
}
