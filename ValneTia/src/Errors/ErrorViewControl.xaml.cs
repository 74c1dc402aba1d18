/*
 * Code-behind for the error view control; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneTia.GUI.Errors
{
    /// <summary>
    /// Interaction logic for ErrorViewControl.xaml
    /// </summary>
    public partial class ErrorViewControl : UserControl
    {
        public ErrorViewControl()
        {
            InitializeComponent();
        }
    }
}
