/*
 * Code-behind for a task form whose DataContext must be a CreateTaskViewModel, since every handler
 * casts it directly. Two buttons clear the due date or the start date together with that date's
 * time-picker state. The group, parent and project combo boxes open their drop-downs on key down
 * or on keyboard focus. If the typed text is not the start of any group or project name, the
 * selection switches to the view model's create-group or new-project entry.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValneTia.GUI
{

    public partial class CreateTaskFormControl : UserControl
    {
        public CreateTaskFormControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clears the due date and marks its time as unset, resetting both hour and minute so no
        /// partial time remains.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ((CreateTaskViewModel)DataContext).SetDueDate = null;
            ((CreateTaskViewModel)DataContext).DueTimeVM.IsTimeSet = false;
            ((CreateTaskViewModel)DataContext).DueTimeVM.SelectedMinute = null;
            ((CreateTaskViewModel)DataContext).DueTimeVM.SelectedHour = null;
        }


        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!GroupBox.IsDropDownOpen)
            {
                GroupBox.IsDropDownOpen = true;

            }
        }

        private void GroupBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!GroupBox.IsDropDownOpen)
            {
                GroupBox.IsDropDownOpen = true;

            }
        }

        private void ComboBox_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (!ParentBox.IsDropDownOpen)
            {
                ParentBox.IsDropDownOpen = true;

            }
        }

        private void ComboBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!ParentBox.IsDropDownOpen)
            {
                ParentBox.IsDropDownOpen = true;
            }
        }

        private void GroupBox_KeyUp(object sender, KeyEventArgs e)
        {
            var list = ((CreateTaskViewModel)DataContext).Groups;

            // StartsWith is case-sensitive and culture-aware here. Empty text matches every group,
            // so with empty text the fallback below runs only when the list is empty.
            var possible = list
                .Where(item => item.name.StartsWith(GroupBox.Text)).ToList();

            if (possible.Count == 0)
            {
                ((CreateTaskViewModel)DataContext).SelectedGroup = list
                    .SingleOrDefault(g => g._id == CreateTaskViewModel.CREATE_GROUP);
            }
        }

        private void ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            var list = ((CreateTaskViewModel)DataContext).Projects;

            // Same rule as for groups. For example, typing "Zz" with projects "Alpha" and "Beta"
            // matches none, so the NEW_PROJECT entry is selected.
            var possible = list
                .Where(project => project.name
               .StartsWith(ProjectsCombo.Text)).ToList();

            if (possible.Count == 0)
            {
                ((CreateTaskViewModel)DataContext).SelectedProject = list
                  .SingleOrDefault(g => g._id == CreateTaskViewModel.NEW_PROJECT);
            }

        }

        private void ComboBox_KeyDown_2(object sender, KeyEventArgs e)
        {
            if (!ProjectsCombo.IsDropDownOpen)
            {
                ProjectsCombo.IsDropDownOpen = true;
            }
        }

        private void ComboBox_GotKeyboardFocus_1(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!ProjectsCombo.IsDropDownOpen)
            {
                ProjectsCombo.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Same reset as the due-date button, applied to the start date and its time.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ((CreateTaskViewModel)DataContext).SetStartDate = null;
            ((CreateTaskViewModel)DataContext).StartTimeVM.IsTimeSet = false;
            ((CreateTaskViewModel)DataContext).StartTimeVM.SelectedMinute = null;
            ((CreateTaskViewModel)DataContext).StartTimeVM.SelectedHour = null;
        }
    }
}
