/*
 * Code-behind for the view shown when task creation finishes; the constructor only loads the XAML
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneTia.GUI.Status
{
    /// <summary>
    /// Interaction logic for TaskCreateFinished.xaml
    /// </summary>
    public partial class TaskCreateFinished : UserControl
    {
        public TaskCreateFinished()
        {
            InitializeComponent();
        }

        
    }
}
