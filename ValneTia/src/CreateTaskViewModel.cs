/*
 * View model for a form that creates a task from Outlook mail items. It holds the title,
 * description, project, group, parent group, effort, importance, start and due dates and per-mail
 * attachments. projectsChanged fills Projects and selects the first entry, and the SelectedProject
 * setter then either fetches groups through services.Groups.fetchGroups or resets the group lists
 * at once. Either path ends by raising FinishRefreshEvent, except a null fetch response, which
 * raises FetchProblemEvent. Mail data arrives through updateMailItem and updateAttachments,
 * validInput fills ValidationError, and resetState with clearAttachments returns the form to its
 * defaults between tasks. Collection rebuilds run synchronously through
 * Globals.ThisAddIn.Dispatcher.Invoke.
 */
using Models.Entities;
using Models.Enums;
using ValneTia.Responses;
using Logging;
using Logging.Interfaces;
using Prism.Commands;
using Service_Connectors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Media.Imaging;
using System.Windows;
using static ValneTia.Responses.GetProjectsResponse;

namespace ValneTia.GUI
{
    /// <summary>
    /// A GUI for creating a task
    /// </summary>
    public class CreateTaskViewModel : ViewModel
    {
        /// <summary>
        /// Static logger shared by every instance; in this class it only writes the debug trace in
        /// refreshGroups.
        /// </summary>
        private static readonly ILogger log = new Logger(typeof(CreateTaskViewModel));


        /// <summary>
        /// Placeholder title shown when updateMailItem gets null, which is the multiple-selection
        /// case; editing is disabled at the same time.
        /// </summary>
        private const string MULTISELECT_TITLE = "(set to email subject)";
        /// <summary>
        /// Placeholder body used in the same null-mail case as MULTISELECT_TITLE.
        /// </summary>
        private const string MULTISELECT_BODY = "(set to email body)";
        private const string CREATE_PLACEHOLDER = "Enter project name...";
        /// <summary>
        /// _id of the synthetic "Create New Project" entry that projectsChanged may append;
        /// IsNewProject and resetState compare against it.
        /// </summary>
        public const string NEW_PROJECT = "New";

        /// <summary>
        /// _id of the "No Group" and "No Parent Group" entries that groupsUpdated puts at index 0
        /// of both group lists; GroupId maps it to null and IsParentSelected treats it as no
        /// parent.
        /// </summary>
        public const string NO_GROUP = "NO_GROUP";
        /// <summary>
        /// _id of the "Create New Group" entry that groupsUpdated appends to Groups only;
        /// IsNewGroup, GroupId and resetState test for it.
        /// </summary>
        public const string CREATE_GROUP = "CREATE_GROUP";

        string _taskTitle;
        string _taskDescription;

        /// <summary>
        /// Null when the last validInput call passed; otherwise one message listing every failed
        /// check.
        /// </summary>
        string _validationError = null;
        public string ValidationError
        {
            get
            {
                return _validationError;
            }
            set
            {
                _validationError = value;
                OnPropertyChanged(nameof(ValidationError));
            }
        }

        /// <summary>
        /// The project permission is checked first, so the error shows for a project that forbids
        /// attachments even when no mail carries any. Otherwise it shows only if some attachment's
        /// size is above AttachmentViewModel.LIMIT. For example, a permitted project with one
        /// attachment over the limit gives Visible, and with none over it gives Collapsed.
        /// </summary>
        public Visibility ShouldShowAttachmentsError
        {
            get
            {
                if (SelectedProject != null && !SelectedProject.CanCreateAttachment) return Visibility.Visible;

                var invalidAttachments = Attachments
                    .SelectMany(a => a.Attachments)
                    .Where(a => a.Attachment.Size > AttachmentViewModel.LIMIT);
                if (invalidAttachments.ToList().Count == 0) return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Chooses its text with the same first test as ShouldShowAttachmentsError, so the message
        /// matches the reason the error is visible; the size message is returned whenever
        /// permission is not the problem.
        /// </summary>
        public string AttachmentError
        {
            get
            {
                if (SelectedProject != null && !SelectedProject.CanCreateAttachment) return "You do not have permission to create attachments on this project";
                return "Some attachments exceed the 20MB limit and will not be sent.";
            }
        }

        /// <summary>
        /// Attachments holds one entry per mail, so a mail with no attachments still makes this
        /// Visible.
        /// </summary>
        public Visibility AttachmentsVisibility
        {
            get
            {
                if(Attachments.Count == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        ImageComboBoxItem _selectedEffortItem;
        /// <summary>
        /// Server projects in server order, possibly followed by the NEW_PROJECT entry.
        /// </summary>
        public ObservableCollection<GetProjectsResponse.ProjectItem> Projects { get; set; }
        /// <summary>
        /// After groupsUpdated: the NO_GROUP entry, then the server groups, then the CREATE_GROUP
        /// entry.
        /// </summary>
        public ObservableCollection<GetGroupsResponse.GroupItem> Groups { get; set; }

        /// <summary>
        /// Same server groups as Groups, preceded by the NO_GROUP entry but without a create entry,
        /// so a new group can't be chosen as a parent.
        /// </summary>
        public ObservableCollection<GetGroupsResponse.GroupItem> ParentGroups { get; set; }

        /// <summary>
        /// Filled in the order LARGE, MEDIUM, SMALL, so index 1 is MEDIUM, the default that the
        /// constructor and resetState select.
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> Efforts { get; set; }
        

        public ImageComboBoxItem SelectedEffortItem { get
            {
                return _selectedEffortItem;
            }
            set
            {
                _selectedEffortItem = value;
                OnPropertyChanged("SelectedEffortItem");
            }
        }


        /// <summary>
        /// services is stored before the try block. Any exception inside the try is caught and
        /// ignored, so every member assigned after the line that threw stays null.
        /// </summary>
        public CreateTaskViewModel(HandlerService servicesIn)
        {
            services = servicesIn;

            try
            {
                Attachments = new List<TaskAttachmentsViewModel>();
                Efforts = new ObservableCollection<ImageComboBoxItem>();
                Efforts.Add(new ImageComboBoxItem(TaskSize.LARGE, new BitmapImage(new Uri("pack://application:,,,/Resources;component/Images/big.png", UriKind.Absolute)), Levels.BIG));
                Efforts.Add(new ImageComboBoxItem(TaskSize.MEDIUM, new BitmapImage(new Uri("pack://application:,,,/Resources;component/Images/medium.png", UriKind.Absolute)), Levels.MEDIUM));
                Efforts.Add(new ImageComboBoxItem(TaskSize.SMALL, new BitmapImage(new Uri("pack://application:,,,/Resources;component/Images/small.png", UriKind.Absolute)), Levels.SMALL));
                // Index 1 is the MEDIUM entry added above.
                SelectedEffortItem = Efforts[1];

                Projects = new ObservableCollection<GetProjectsResponse.ProjectItem>();

                Groups = new ObservableCollection<GetGroupsResponse.GroupItem>();

                ParentGroups = new ObservableCollection<GetGroupsResponse.GroupItem>();


                // ClickImportance flips IsImportant through changeImportance.
                ClickImportance = new DelegateCommand(changeImportance);


                // StartDate, DueDate and resetState use these two time pickers without null
                // checks, so they are created here.
                StartTimeVM = new TimePickerViewModel();
                DueTimeVM = new TimePickerViewModel();
            }
            catch (System.Exception) { } //does nothing
        }

        private void changeImportance()
        {
            IsImportant = !IsImportant;
        }

        /// <summary>
        /// Replaces the project list and selects its first entry. Invoke is synchronous, so when
        /// this returns, Projects and SelectedProject are already updated; any group fetch that the
        /// selection starts may still be running.
        /// </summary>
        public void projectsChanged(List<GetProjectsResponse.ProjectItem> serverProjects, bool canCreateProject)
        {

            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                Projects.Clear();
                foreach (GetProjectsResponse.ProjectItem project in serverProjects)
                {
                    Projects.Add(project);
                }

                if (canCreateProject) {
                    // Appended after the server projects, so FirstOrDefault picks a server project
                    // when one exists. With an empty server list this entry itself is selected,
                    // which makes IsNewProject true and resets the groups without a fetch. Its
                    // attachment permission value is "NO".
                    Projects.Add(new GetProjectsResponse.ProjectItem { name = "Create New Project", _id = NEW_PROJECT, attachmentsCreatePermissionValue = "NO" });
                }
                // Selecting a project here starts the group refresh in the SelectedProject setter.
                // An empty list selects no project.
                SelectedProject = Projects.FirstOrDefault();
            });
        }

        /// <summary>
        /// A null mail means several mails are selected, so placeholders replace the title and
        /// description and editing is turned off. Otherwise the subject becomes the title and the
        /// trimmed body becomes the description.
        /// </summary>
        public void updateMailItem(MailItem mailItem)
        {

            if (mailItem != null)
            {
                TaskTitle = mailItem.Subject;
                TaskDescription = mailItem.Body.Trim();
                CanEditTaskDetails = true;
            }
            else
            {
                TaskTitle = MULTISELECT_TITLE;
                TaskDescription = MULTISELECT_BODY;
                CanEditTaskDetails = false;
            }
        }


        /// <summary>
        /// The title of the task
        /// </summary>
        public string TaskTitle
        {
            get
            {
                return _taskTitle;
            }
            set
            {
                _taskTitle = value;
                OnPropertyChanged(nameof(TaskTitle));
            }
        }

        /// <summary>
        /// The description of the task.
        /// Plain text only
        /// </summary>
        public string TaskDescription
        {
            get
            {
                return _taskDescription;
            }
            set
            {
                _taskDescription = value;
                OnPropertyChanged(nameof(TaskDescription));
            }
        }

        bool _canEditDetails;
        /// <summary>
        /// Can go false when there are multiple emails selected
        /// </summary>
        public bool CanEditTaskDetails
        {
            get
            {
                return _canEditDetails;
            }
            set
            {
                _canEditDetails = value;
                OnPropertyChanged(nameof(CanEditTaskDetails));
            }
        }

       

        GetProjectsResponse.ProjectItem _selectedProject;
        /// <summary>
        /// The field is assigned first because IsNewProject and refreshGroups compare against it. A
        /// null or NEW_PROJECT selection leaves only the sentinel group entries and raises
        /// FinishRefreshEvent at once; a real project starts an asynchronous fetch that raises the
        /// event later. The notifications after that let the attachment error reflect the new
        /// project's permission.
        /// </summary>
        public GetProjectsResponse.ProjectItem SelectedProject
        {
            get
            {
                return _selectedProject;
            }
            set
            {
                _selectedProject = value;
                // Reading IsNewProject here also clears NewProjectTitle whenever the new selection
                // is not the NEW_PROJECT entry.
                if (_selectedProject != null && !IsNewProject)
                {
                    refreshGroups(_selectedProject);
                }
                else
                {
                    groupsUpdated(new List<GetGroupsResponse.GroupItem>());
                    triggerFinishRefresh();
                }
                
                OnPropertyChanged(nameof(SelectedProject));
                OnPropertyChanged(nameof(IsNewProject));
                OnPropertyChanged(nameof(AttachmentError));
                OnPropertyChanged(nameof(ShouldShowAttachmentsError));
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it and it can finish after a later
        /// selection, whose fetch then wins. When the response is null, only FetchProblemEvent
        /// fires and FinishRefreshEvent does not.
        /// </summary>
        private async void refreshGroups(GetProjectsResponse.ProjectItem _selectedProject)
        {
            // While this flag is set, IsNewGroup reports false even if CREATE_GROUP is selected.
            IsRefreshingGroups = true;
            log.Debug(String.Format("refreshGroups: projectId={0} projectName={1}", _selectedProject._id, _selectedProject.name));
            // The parameter shadows the field: _selectedProject is the project this fetch was
            // started for, and this._selectedProject is the current selection.
            GetGroupsResponse response = await services.Groups.fetchGroups(_selectedProject._id);

            IsRefreshingGroups = false;
            // A fetch for a project that is no longer selected is dropped.
            if (_selectedProject != this._selectedProject)
            {
                return;
            }
            if (response == null)
            {
                if (FetchProblemEvent != null)
                {
                    FetchProblemEvent(this, new EventArgs());
                }
            }
            else
            {
                // groupsUpdated resets both group selections to their NO_GROUP entries; the blocks
                // below then restore earlier choices by _id when they still exist.
                groupsUpdated(response.Groups);

                if (OldSelectedGroup != null)
                {

                    List<GetGroupsResponse.GroupItem> currentGroups = new List<GetGroupsResponse.GroupItem>(Groups);

                    // SingleOrDefault throws if two groups share the same _id, and gives null when
                    // none match, in which case the NO_GROUP entry stays selected.
                    GetGroupsResponse.GroupItem toSelect = currentGroups.SingleOrDefault(p => p._id == OldSelectedGroup._id);
                    if (toSelect != null)
                    {
                        SelectedGroup = toSelect;
                    }

                    // Cleared whether or not a match was found, so a saved group is restored by at
                    // most one completed fetch.
                    OldSelectedGroup = null;
                }

                if (OldSelectedParent != null)
                {

                    List<GetGroupsResponse.GroupItem> currentGroups = new List<GetGroupsResponse.GroupItem>(ParentGroups);

                    // Matched against ParentGroups, which has no CREATE_GROUP entry, so a saved
                    // parent can only be an existing group or NO_GROUP.
                    GetGroupsResponse.GroupItem toSelect = currentGroups.SingleOrDefault(p => p._id == OldSelectedParent._id);
                    if (toSelect != null)
                    {
                        SelectedParent = toSelect;
                    }

                    OldSelectedParent = null;
                }

                // Raised only after a non-null response for the still-selected project; dropped
                // and failed fetches don't raise it.
                triggerFinishRefresh();
            }
        }


        #region eventsToHandleThings

        /// <summary>
        /// Signals that group lists and selections are settled, either immediately for a null or
        /// new-project selection or after a successful fetch.
        /// </summary>
        public event EventHandler FinishRefreshEvent;

        /// <summary>
        /// An event with no subscribers is null, hence the check before raising it.
        /// </summary>
        private void triggerFinishRefresh()
        {
            if (FinishRefreshEvent != null)
            {
                FinishRefreshEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised only when fetchGroups returns null for the project that is still selected.
        /// </summary>
        public event EventHandler FetchProblemEvent;
        #endregion

        /// <summary>
        /// Rebuilds both group lists on the dispatcher. For server groups A and B, Groups becomes
        /// No Group, A, B, Create New Group, and ParentGroups becomes No Parent Group, A, B. Both
        /// selections go back to index 0, so an empty input still leaves valid selections.
        /// </summary>
        private void groupsUpdated(List<GetGroupsResponse.GroupItem> groupsIn)
        {


            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                Groups.Clear();
                ParentGroups.Clear();
                Groups.Add(new GetGroupsResponse.GroupItem { _id = NO_GROUP, name = "No Group" });
                ParentGroups.Add(new GetGroupsResponse.GroupItem { _id = NO_GROUP, name = "No Parent Group" });
                foreach (GetGroupsResponse.GroupItem group in groupsIn)
                {
                    Groups.Add(group);
                    ParentGroups.Add(group);
                }
                Groups.Add(new GetGroupsResponse.GroupItem { _id = CREATE_GROUP, name = "Create New Group" });
                SelectedGroup = Groups[0];
                SelectedParent = ParentGroups[0];

            });
        }

        GetGroupsResponse.GroupItem _selectedGroup;
        public GetGroupsResponse.GroupItem SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
                OnPropertyChanged(nameof(IsNewGroup));
            }
        }



        /// <summary>
        /// True only for the NEW_PROJECT entry while projects are not refreshing. Every read that
        /// gives false also clears NewProjectTitle, so a typed name is lost once another project is
        /// chosen.
        /// </summary>
        public bool IsNewProject //only call AFTER OldSelected is set as this will cause a re-render
        {
            get
            {
                bool res = SelectedProject != null && SelectedProject._id == NEW_PROJECT && !IsRefreshingProjects;
                if (!res)
                {
                    NewProjectTitle = "";
                }
                return res;
            }
        }

        /// <summary>
        /// Reads SelectedProject without a null check, so a project must be selected, as validInput
        /// requires.
        /// </summary>
        public string ProjectId
        {
            get
            {
                return SelectedProject._id;
            }
        }

        /// <summary>
        /// Same precondition as ProjectId: a selected project.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return SelectedProject.name;
            }
        }

        public bool IsDueDateSet
        {
            get
            {
                return SetDueDate.HasValue;
            }
        }

        /// <summary>
        /// Formats through DueDate as day, full month name and four-digit year; empty when no due
        /// date is set.
        /// </summary>
        public string DueDateString => SetDueDate.HasValue ? DueDate.Date.ToString("d MMMM yyyy") : "";

        /// <summary>
        /// Null without a date. When the time picker is set, its hour and minute are added to
        /// SetDueDate as it stands, with a missing hour or minute counted as 0. A date at midnight
        /// with hour 14 and minute 30 becomes 14:30 of that day, returned with the time flag true.
        /// </summary>
        public UserDate DueDate
        {
            get
            {
                if (SetDueDate == null)
                {
                    return null;
                }

                DateTime time = (DateTime)SetDueDate;
                
                if (DueTimeVM.IsTimeSet )
                {
                    time = time.AddHours(DueTimeVM.SelectedHour.GetValueOrDefault()).AddMinutes(DueTimeVM.SelectedMinute.GetValueOrDefault());
                }

                return new UserDate(time, DueTimeVM.IsTimeSet);
            }
        }

        #region dates

        DateTime? _setDueDate;
        /// <summary>
        /// Setting it also notifies DueDateString and IsDueDateSet, which derive from it.
        /// </summary>
        public DateTime? SetDueDate
        {
            get
            {
                return _setDueDate;
            }

            set
            {
                _setDueDate = value;
                OnPropertyChanged(nameof(SetDueDate));
                OnPropertyChanged(nameof(DueDateString));
                OnPropertyChanged(nameof(IsDueDateSet));
            }
        }

        TimePickerViewModel _startTimeVM;
        /// <summary>
        /// Read by StartDate; its hour, minute and IsTimeSet are cleared by resetState.
        /// </summary>
        public TimePickerViewModel StartTimeVM
        {
            get
            {
                return _startTimeVM;
            }

            set
            {
                _startTimeVM = value;
                OnPropertyChanged(nameof(StartTimeVM));
            }
        }

        TimePickerViewModel _dueTimeVM;
        /// <summary>
        /// Read by DueDate in the same way that StartDate reads StartTimeVM.
        /// </summary>
        public TimePickerViewModel DueTimeVM
        {
            get
            {
                return _dueTimeVM;
            }

            set
            {
                _dueTimeVM = value;
                OnPropertyChanged(nameof(DueTimeVM));
            }
        }

        DateTime? _setStartDate;
        /// <summary>
        /// Setting it also notifies StartDateString and IsStartDateSet.
        /// </summary>
        public DateTime? SetStartDate
        {
            get
            {
                return _setStartDate;
            }

            set
            {
                _setStartDate = value;
                OnPropertyChanged(nameof(SetStartDate));
                OnPropertyChanged(nameof(StartDateString));
                OnPropertyChanged(nameof(IsStartDateSet));
            }
        }

        public bool IsStartDateSet
        {
            get
            {
                return SetStartDate.HasValue;
            }
        }

        public string StartDateString => SetStartDate.HasValue ? StartDate.Date.ToString("d MMMM yyyy") : "";

        /// <summary>
        /// Built like DueDate, from SetStartDate and StartTimeVM.
        /// </summary>
        public UserDate StartDate
        {
            get
            {
                if (SetStartDate == null)
                {
                    return null;
                }

                DateTime time = (DateTime)SetStartDate;
                
                if (StartTimeVM.IsTimeSet )
                {
                    time = time.AddHours(StartTimeVM.SelectedHour.GetValueOrDefault()).AddMinutes(StartTimeVM.SelectedMinute.GetValueOrDefault());
                }

                return new UserDate(time, StartTimeVM.IsTimeSet);
            }
        }
        #endregion
        /// <summary>
        /// One entry per mail, each holding that mail's attachments. It is a plain List, so changes
        /// are announced by the methods that make them, and clearAttachments replaces it with a new
        /// list.
        /// </summary>
        public List<TaskAttachmentsViewModel> Attachments { get; set; }

        /// <summary>
        /// Text of the selected effort's value; it needs a selected effort, which the constructor
        /// and resetState set to MEDIUM.
        /// </summary>
        public string TaskEffort
        {
            get
            {
                return SelectedEffortItem.Value.ToString();                
            }
        }




        /// <summary>
        /// True only for the CREATE_GROUP entry while groups are not refreshing; every false read
        /// clears NewGroupName, as IsNewProject does with NewProjectTitle.
        /// </summary>
        public bool IsNewGroup //only call AFTER OldSelected is set as this will cause a re-render
        {
            get
            {
                bool res = SelectedGroup != null && SelectedGroup._id == CREATE_GROUP && !IsRefreshingGroups;
                if (!res)
                {
                    NewGroupName = "";
                }
                return res;
            }
        }

        /// <summary>
        /// Both sentinel entries give null, so only a real server group yields an id; SelectedGroup
        /// must not be null.
        /// </summary>
        public string GroupId
        {
            get
            {
                if (SelectedGroup._id == CREATE_GROUP || SelectedGroup._id == NO_GROUP)
                {
                    return null;
                }
                return SelectedGroup._id;
            }
        }

        bool _isRefreshingProjects;
        /// <summary>
        /// Also notifies IsNewProject, because that property reports false while projects refresh.
        /// </summary>
        public bool IsRefreshingProjects
        {
            get
            {
                return _isRefreshingProjects;
            }
            set
            {
                _isRefreshingProjects = value;
                OnPropertyChanged(nameof(IsRefreshingProjects));
                OnPropertyChanged(nameof(IsNewProject));
            }
        }

        bool _isRefreshingGroups;
        /// <summary>
        /// Set around each group fetch; it also notifies IsNewGroup, which depends on it.
        /// </summary>
        public bool IsRefreshingGroups
        {
            get
            {
                return _isRefreshingGroups;
            }
            set
            {
                _isRefreshingGroups = value;
                OnPropertyChanged(nameof(IsRefreshingGroups));
                OnPropertyChanged(nameof(IsNewGroup));
            }
        }

        bool _isCreating;
        public bool IsCreating
        {
            get
            {
                return _isCreating;
            }
            set
            {
                _isCreating = value;
                OnPropertyChanged(nameof(IsCreating));
            }
        }

        /// <summary>
        /// Collects every failed check instead of stopping at the first. For example, a NEW_PROJECT
        /// selection with no name and an empty title gives both messages joined by a comma and a
        /// space after the fixed prefix. It returns true and sets ValidationError to null only when
        /// the list is empty.
        /// </summary>
        internal bool validInput()
        {
            List<string> errors = new List<string>();
            if (SelectedProject == null)
            {
                errors.Add("project cannot be empty");
            }
            // With no project selected, IsNewProject is false, so this check adds nothing beyond
            // the first message.
            if (IsNewProject && String.IsNullOrEmpty(NewProjectTitle))
            {
                errors.Add("project name cannot be empty");
            }

            if(IsNewGroup && String.IsNullOrEmpty(NewGroupName))
            {
                errors.Add("group name cannot be empty");
            }

            if (String.IsNullOrEmpty(TaskTitle))
            {
                errors.Add("task name cannot be empty");
            }
             
            

            if(errors.Count > 0)
            {
                string error = String.Join(", ", errors.ToArray());
                ValidationError = String.Format("There were some errors in the task information entered: {0}", error);
            }
            else
            {
                ValidationError = null;
            }


            return errors.Count == 0;

        }


        private string _newProjectTitle;
        /// <summary>
        /// Name for a project to create; it is emptied by IsNewProject reads that give false and by
        /// resetState.
        /// </summary>
        public string NewProjectTitle
        {
            get
            {
                return _newProjectTitle;
            }
            set
            {
                _newProjectTitle = value;
                OnPropertyChanged(nameof(NewProjectTitle));
            }
        }

        private string _newGroupName;
        /// <summary>
        /// Name for a group to create; it is emptied by IsNewGroup reads that give false and by
        /// resetState.
        /// </summary>
        public string NewGroupName
        {
            get
            {
                return _newGroupName;
            }
            set
            {
                _newGroupName = value;
                OnPropertyChanged(nameof(NewGroupName));
            }
        }

        private GetGroupsResponse.GroupItem _selectedParent = null;
        public GetGroupsResponse.GroupItem SelectedParent
        {
            get
            {
                return _selectedParent;
            }
            set
            {
                _selectedParent = value;
                OnPropertyChanged(nameof(SelectedParent));
                OnPropertyChanged(nameof(IsParentSelected));
            }
        }

        /// <summary>
        /// False for no selection and for the "No Parent Group" entry.
        /// </summary>
        public bool IsParentSelected
        {
            get
            {
                return SelectedParent != null && SelectedParent._id != NO_GROUP;
            }
        }


        public GetProjectsResponse.ProjectItem OldSelected { get; set; }
        /// <summary>
        /// Saved by callers before a group refresh; refreshGroups selects the group with the same
        /// _id in the new list and then clears this.
        /// </summary>
        public GetGroupsResponse.GroupItem OldSelectedGroup { get; set; }
        /// <summary>
        /// Restored into SelectedParent by refreshGroups in the same way as OldSelectedGroup.
        /// </summary>
        public GetGroupsResponse.GroupItem OldSelectedParent { get; set; }


        //services
        HandlerService services;

        bool _isImportant;

        public bool IsImportant
        {
            get
            {
                return _isImportant;
            }
            set
            {
                _isImportant = value;
                OnPropertyChanged(nameof(IsImportant));
            }
        }

        bool _canCreateProject;

        public bool CanCreateProject
        {
            get
            {
                return _canCreateProject;
            }
            set
            {
                _canCreateProject = value;
                OnPropertyChanged(nameof(CanCreateProject));
            }
        }

        public DelegateCommand ClickImportance { get; private set; }

        /// <summary>
        /// Switches NEW PROJECT / NEW GROUP back to their original values 
        /// so user doesnt need to refresh to configure a new task after creating a task
        /// </summary>
        internal void resetState()
        {
            // SelectedGroup is read without a null check, so group lists must have been filled by
            // groupsUpdated before this runs.
            if(SelectedGroup._id == CREATE_GROUP)
            {
                SelectedGroup = Groups[0];
            }
            if(SelectedProject != null && SelectedProject._id == NEW_PROJECT)
            {
                // Setting the project goes through its setter and so refreshes groups again; if
                // the server returned no projects, Projects[0] is the NEW_PROJECT entry itself.
                SelectedProject = Projects[0];
            }

            SelectedEffortItem = Efforts[1]; //medium size
            SetStartDate = null;
            // Hour, minute and IsTimeSet are all cleared so that the next task's StartDate and
            // DueDate carry no earlier time.
            StartTimeVM.SelectedHour = null;
            StartTimeVM.SelectedMinute = null;
            StartTimeVM.IsTimeSet = false;

            SetDueDate = null;
            DueTimeVM.SelectedHour = null;
            DueTimeVM.SelectedMinute = null;
            DueTimeVM.IsTimeSet = false;

            NewGroupName = "";
            NewProjectTitle = "";
            IsImportant = false;
        }

        /// <summary>
        /// Starts from an empty list and adds one entry per mail, including mails without
        /// attachments. The mail's EntryID is kept so getAttachmentPathsForId can pick that mail's
        /// attachments later. The notifications are raised after the loop, once the list is
        /// complete.
        /// </summary>
        internal void updateAttachments(List<MailItem> attachmentMailItems)
        {
            clearAttachments();

            foreach (MailItem mail in attachmentMailItems)
            {
                Microsoft.Office.Interop.Outlook.Attachments attachmentsIn = mail.Attachments;
                TaskAttachmentsViewModel vm = new TaskAttachmentsViewModel();
                vm.TaskName = mail.Subject;
                vm.EntryID = mail.EntryID;
                vm.Attachments = generateAttachmentVMs(mail, attachmentsIn);
                Attachments.Add(vm);
            }

            OnPropertyChanged(nameof(Attachments));
            OnPropertyChanged(nameof(AttachmentsVisibility));
            OnPropertyChanged(nameof(ShouldShowAttachmentsError));
        }

        /// <summary>
        /// Each attachment view model is stamped with its mail's EntryID, which is the key that
        /// getAttachmentPathsForId filters on.
        /// </summary>
        private List<AttachmentViewModel> generateAttachmentVMs(MailItem mailItem, Microsoft.Office.Interop.Outlook.Attachments attachmentsIn)
        {
            List<AttachmentViewModel> res = new List<AttachmentViewModel>();
            foreach (Microsoft.Office.Interop.Outlook.Attachment a in attachmentsIn)
            {
                AttachmentViewModel vm = new AttachmentViewModel(a);
                vm.EntryId = mailItem.EntryID;
                res.Add(vm);
            }

            return res;
        }



        /// <summary>
        /// Short hand for clearing stored and displayed attachments after a successful create task
        /// </summary>
        internal void clearAttachments()
        {
            // The list is replaced with a new one, and the dependent visibility properties are
            // notified.
            Attachments = new List<TaskAttachmentsViewModel>();

            OnPropertyChanged(nameof(AttachmentsVisibility));
            OnPropertyChanged(nameof(ShouldShowAttachmentsError));
        }

        /// <summary>
        /// Gives temporary file paths for the selected attachments of one mail, empty when none
        /// match. Each call makes one new GUID and passes it to getTmpFilePath for every attachment
        /// in that call, so paths from one call share a key and separate calls never do.
        /// </summary>
        internal ObservableCollection<string> getAttachmentPathsForId(string entryId)
        {
            var attachmentsKey = Guid.NewGuid().ToString();
            var res = Attachments
                .SelectMany(a => a.Attachments)
                .Where(a => a.EntryId == entryId && a.Selected)
                .Select(a => a.getTmpFilePath(attachmentsKey))
                .ToList();
            return new ObservableCollection<string>(res);
        }
    }
}
