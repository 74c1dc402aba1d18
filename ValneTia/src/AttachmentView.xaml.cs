using System.Windows.Controls;

namespace ValneTia.GUI
{
    /// <summary>
    /// Interaction logic for AttachmentView.xaml
    /// </summary>
    public partial class AttachmentView : UserControl
    {
        public AttachmentView()
        {
            InitializeComponent();
        }

    }
}
