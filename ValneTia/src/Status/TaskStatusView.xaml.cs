/*
 * Code-behind for the task result view. Its three button handlers cast the DataContext to
 * TaskStatusViewModel and forward to it: Button_Click opens the created tasks, Button_Click_1 goes
 * back to task creation, and Button_Click_2 retries the failed tasks.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneTia.GUI.Status
{
    /// <summary>
    /// Interaction logic for TaskStatusView.xaml
    /// </summary>
    public partial class TaskStatusView : UserControl
    {
        public TaskStatusView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((TaskStatusViewModel)this.DataContext).openSuccessUrl();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ((TaskStatusViewModel)this.DataContext).backToCreate();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ((TaskStatusViewModel)this.DataContext).retryFails();
        }
    }
}
