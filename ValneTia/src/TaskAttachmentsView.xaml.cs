/*
 * Code-behind for the task attachments view; the constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneTia.GUI
{
    /// <summary>
    /// Interaction logic for TaskAttachmentsView.xaml
    /// </summary>
    public partial class TaskAttachmentsView : UserControl
    {
        public TaskAttachmentsView()
        {
            InitializeComponent();
        }
    }
}
