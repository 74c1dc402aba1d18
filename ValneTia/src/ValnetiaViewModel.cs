/*
 * Backs an Outlook add-in panel that switches between login, create and status views by setting
 * CurrentView to "LOGIN", "CREATE" or "STATUS". The selected emails are passed in through
 * MailItems; one email gives one task titled from the form, and two to fifty give one task per
 * email. Creating tasks runs as a chain: doTaskCreate may create a project, maybeDoGroupCreate may
 * create a group, createTasks builds a queue, and doCreateTask uploads attachments and creates
 * each task. handleTaskCreateFinish then hands the outcomes to StatusVM. Errors appear through
 * ErrorMessage, with ErrorAction and ErrorCancel as optional retry and cancel commands, and child
 * view models report back through events that their property setters subscribe to.
 */
using ValneTia.GUI.Status;
using ValneTia.Properties;
using Logging;
using Microsoft.Office.Interop.Outlook;
using Models.Entities;
using Prism.Commands;
using ValneTia.Responses;
using Service_Connectors;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ValneTia.GUI
{
    public class ValnetiaViewModel : ViewModel
    {
        private string _currentView;
        private LoginViewModel _loginVM;
        private TaskStatusViewModel _statusVM;
        private CreateTaskViewModel _createVM;
        private List<MailItem> _mailItems;
        /// <summary>
        /// Stored as a dependency property that defaults to false; the IsRefreshing setter writes
        /// it through the add-in's dispatcher.
        /// </summary>
        public static readonly DependencyProperty IsRefreshingProperty = DependencyProperty.Register("IsRefreshing", typeof(bool), typeof(ValnetiaViewModel), new UIPropertyMetadata(false));


        private string _createText;

        private string _errorMessage;

        private DelegateCommand<String> _errorAction;

        private DelegateCommand<String> _errorCancel;

        /// <summary>
        /// Limit on selected emails: with 51 selected, the create view shows the too-many error and
        /// createTasks builds no tasks.
        /// </summary>
        private int MAX_SELECTEDITEMS = 50;

        private HandlerService services;

        /// <summary>
        /// Only the logout command is set here; LoginVM, StatusVM and CreateTaskVM must be assigned
        /// before MailItems is set or a refresh runs, because those paths dereference CreateTaskVM.
        /// </summary>
        public ValnetiaViewModel(HandlerService servicesIn)
        {
            this.services = servicesIn;
            LogoutClickCommand = new DelegateCommand(doLogout, canDoLogout);
        }

        private bool canDoLogout()
        {
            return true;
        }

        /// <summary>
        /// The view switches to login before LogoutEvent is raised, so handlers already see
        /// CurrentView as "LOGIN".
        /// </summary>
        private void doLogout()
        {
            CurrentView = "LOGIN";
            if (LogoutEvent != null)
            {
                LogoutEvent(this, new EventArgs());
            }
        }

        public event EventHandler LogoutEvent;

        #region VARS
        /// <summary>
        /// Also raises a change for LoggedInUser, so bindings read that value again whenever the
        /// view switches.
        /// </summary>
        public string CurrentView
        {
            get { return _currentView; }
            set
            {
                _currentView = value;
                OnPropertyChanged("CurrentView");
                OnPropertyChanged("LoggedInUser");
            }
        }

        public string CreateButtonText
        {
            get { return _createText; }
            set { _createText = value; OnPropertyChanged("CreateButtonText"); }
        }


        /// <summary>
        /// Setting subscribes to LoginSuccessful, so a successful login opens the create view
        /// through showCreate.
        /// </summary>
        public LoginViewModel LoginVM
        {
            get { return _loginVM; }
            set
            {
                _loginVM = value;
                _loginVM.LoginSuccessful += _loginVM_LoginSuccessful;
                OnPropertyChanged("LoginVM");
            }
        }
        /// <summary>
        /// Setting subscribes to the status view's retry request, which reruns failed tasks, and to
        /// its return request, which goes back to the create view.
        /// </summary>
        public TaskStatusViewModel StatusVM
        {
            get { return _statusVM; }
            set
            {
                _statusVM = value;
                _statusVM.RetryFailEvent += statusVM_RetryFailEvent;

                _statusVM.ReturnCreate += statusVM_ReturnCreate;
                OnPropertyChanged("StatusVM");
            }
        }

        private void _loginVM_LoginSuccessful(object sender, EventArgs e)
        {
            showCreate();
        }

        /// <summary>
        /// Setting subscribes to fetch failures, which show the fetch error, and to the end of a
        /// refresh, which clears IsRefreshing.
        /// </summary>
        public CreateTaskViewModel CreateTaskVM
        {
            get { return _createVM; }
            set
            {
                _createVM = value;
                _createVM.FetchProblemEvent += _createVM_FetchProblemEvent;
                _createVM.FinishRefreshEvent += _createVM_FinishRefreshEvent;
                OnPropertyChanged("CreateTaskVM");
            }
        }

        private void _createVM_FinishRefreshEvent(object sender, EventArgs e)
        {
            IsRefreshing = false;
        }

        private void _createVM_FetchProblemEvent(object sender, EventArgs e)
        {
            showFetchError();
        }

        public List<MailItem> MailItems
        {
            get
            {
                // Created on demand, so Count checks elsewhere never see a null list.
                if (_mailItems == null)
                {
                    _mailItems = new List<MailItem>();
                }
                return _mailItems;
            }
            set
            {

                // The value must not be null, because Count is read next; for example, 1 email
                // fills the form from that email with "Create Task", 3 emails clear the form with
                // "Create Tasks", and 60 emails leave the form and button text unchanged.
                _mailItems = value;
                OnPropertyChanged("EmailCount");
                if (_mailItems.Count == 1)
                {
                    CreateTaskVM.updateMailItem(_mailItems[0]);
                    CreateButtonText = "Create Task";
                }
                else if (_mailItems.Count <= MAX_SELECTEDITEMS)
                {
                    CreateTaskVM.updateMailItem(null);
                    CreateButtonText = "Create Tasks";
                }
                if (_mailItems.Count == 0)
                {
                    CreateTaskVM.clearAttachments();
                }
                else
                {
                    // Only emails with at least one attachment are passed on, so the attachment
                    // list shows just those.
                    List<MailItem> withAttach = _mailItems.Where(mailItem => mailItem.Attachments.Count != 0).ToList();
                    CreateTaskVM.updateAttachments(withAttach);
                }

               
                // The status view always returns to create; from any other view except login or
                // create, the form is reset only when an error is showing and no creation is
                // running.
                if ((!CreateTaskVM.IsCreating && CurrentView != "LOGIN" && CurrentView != "CREATE" && ErrorMessage != null) || CurrentView == "STATUS")
                {
                    CurrentView = "CREATE";
                    CreateTaskVM.resetState();
                }
                // Runs while IsCreating may still be true, which stops this call from refreshing;
                // a selection change then ends the creating state.
                refreshOrErrorRespectExistingError();
                CreateTaskVM.IsCreating = false;
                OnPropertyChanged("MailItems");
            }
        }

        


        /// <summary>
        /// Checks the count limits in the create view first and shows an error with no retry or
        /// cancel; otherwise it refreshes only when an error is already showing and no project
        /// load, group load or creation is running.
        /// </summary>
        private void refreshOrErrorRespectExistingError()
        {
            if (MailItems.Count > MAX_SELECTEDITEMS && CurrentView == "CREATE")
            {
                ErrorMessage = "You have more than " + MAX_SELECTEDITEMS + " emails selected. Deselect some emails to continue.";
                ErrorAction = null;
                ErrorCancel = null;
                return;
            }

            if (MailItems.Count == 0 && CurrentView == "CREATE")
            {
                ErrorMessage = "You have no emails selected. Select some emails to continue.";
                ErrorAction = null;
                ErrorCancel = null;
                return;
            }
            if (ErrorMessage != null && !CreateTaskVM.IsRefreshingProjects && !CreateTaskVM.IsRefreshingGroups && !CreateTaskVM.IsCreating)
            {
                ErrorMessage = null;
                ErrorCancel = null;
                refreshProjectsAndLoad();
            }
        }


        /// <summary>
        /// Records the chosen project in CreateProjectId first, so later steps and the group retry
        /// use it; if project creation fails, retry reruns this whole method.
        /// </summary>
        public async void doTaskCreate()
        {
            CreateProjectId = CreateTaskVM.ProjectId;
            if (CreateTaskVM.IsNewProject)
            {
                Project newProject = new Project();
                newProject.Id = System.Guid.NewGuid().ToString();
                newProject.Name = CreateTaskVM.NewProjectTitle;
                // The new project gets a client-generated id, which the group and task steps use.
                bool created = await this.services.Projects.createNewProject(newProject);
                if (!created)
                {
                    showProjectCreateError();
                    return;
                }
                // Replaced only after the server confirms creation, so a failed attempt keeps the
                // previous id.
                CreateProjectId = newProject.Id;
            }

            maybeDoGroupCreate(CreateProjectId);
        }

        /// <summary>
        /// A new group gets a fresh client-generated id on every call, including retries; ParentId
        /// is set only when a parent is selected.
        /// </summary>
        private async void maybeDoGroupCreate(string projectId)
        {
            if (CreateTaskVM.IsNewGroup)
            {
                global::Models.Entities.Group newGroup = new global::Models.Entities.Group();
                newGroup.Id = System.Guid.NewGuid().ToString();
                newGroup.Name = CreateTaskVM.NewGroupName;
                newGroup.ProjectId = projectId;
                if (CreateTaskVM.IsParentSelected)
                {
                    newGroup.ParentId = CreateTaskVM.SelectedParent._id;
                }
                

                bool created = await this.services.Groups.createNewGroup(newGroup);
                if (!created)
                {
                    showGroupCreateError();
                    return;
                }
                //if the above creations were successful
                preCreateTasks(projectId, newGroup.Id);
            }
            else
            {
                preCreateTasks(projectId, CreateTaskVM.GroupId);
            }
        }

        private void showGroupCreateError()
        {
            // Retry reruns only the group step, in the project that doTaskCreate chose or created.
            this.ErrorMessage = "There was a problem creating the new group.";
            // Retry reruns only the group step, in the project that doTaskCreate chose or created.
            ErrorAction = new DelegateCommand<string>(param => maybeDoGroupCreate(CreateProjectId), param => CanRetryFetch);
            ErrorCancel = new DelegateCommand<string>(param => CancelTaskCreate(), param => CanRetryFetch);
        }

        /// <summary>
        /// Clears the error and both commands and ends the creating state, so the form can be used
        /// again; it always returns null.
        /// </summary>
        private object CancelTaskCreate()
        {
            ErrorMessage = null;
            CreateTaskVM.IsCreating = false;
            ErrorCancel = null;
            ErrorAction = null;
            return null;
        }

        private void showProjectCreateError()
        {
            ErrorMessage = "There was a problem creating the new project.";
            ErrorAction = new DelegateCommand<string>(param => doTaskCreate(), param => CanRetryFetch);
            ErrorCancel = new DelegateCommand<string>(param => CancelTaskCreate(), param => CanRetryFetch);
        }

        /// <summary>
        /// Each date string is null unless its flag is set; Date drops the time, so the formatted
        /// value is midnight of the chosen day, with seven fractional digits and the offset.
        /// </summary>
        private void preCreateTasks(string projectId, string groupId)
        {
            //we have valid entries for everything

            string dueDate = null, startDate = null;
            if (CreateTaskVM.IsDueDateSet)
            {
                dueDate = CreateTaskVM.DueDate.Date.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffzzz");
            }
            if (CreateTaskVM.IsStartDateSet)
            {
                startDate = CreateTaskVM.StartDate.Date.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffzzz");
            }


            createTasks(projectId, groupId, dueDate, startDate);
        }

        /// <summary>
        /// With 1 email, one task uses the form's title and description; with 2 to 50, each email's
        /// Subject and Body become a task that shares the form's project, group, importance, effort
        /// and dates; with 0 or more than 50, the queue stays empty and nothing is sent.
        /// </summary>
        private void createTasks(string projectId, string groupId, String dueDate, String startDate)
        {



            List<CreateTaskItem> taskQueue = new List<CreateTaskItem>();

            //loop the mailitems to get new tasks for each
            if (_mailItems.Count == 1)
            {
                var task = new global::Models.Entities.Task
                {
                    Id = System.Guid.NewGuid().ToString(),
                    Name = CreateTaskVM.TaskTitle,
                    Notes = CreateTaskVM.TaskDescription,
                    ProjectId = projectId,
                    GroupId = Convert.ToString(groupId),
                    Importance = CreateTaskVM.IsImportant ? global::Models.Enums.Importance.IMPORTANT : global::Models.Enums.Importance.NONE,
                    Size = CreateTaskVM.SelectedEffortItem.Value,
                    StartAt = CreateTaskVM.StartDate,
                    DueAt = CreateTaskVM.DueDate
                };
                taskQueue.Add(new CreateTaskItem { PendingTask = task, OriginalEmail = _mailItems[0] });

            }
            //just dump all the selected items in as tasks
            else if(_mailItems.Count <= MAX_SELECTEDITEMS)
            {
                foreach (var mailitem in _mailItems)
                {
                    var task = new global::Models.Entities.Task
                    {
                        Id = System.Guid.NewGuid().ToString(),
                        Name = mailitem.Subject,
                        Notes = mailitem.Body,
                        ProjectId = projectId,
                        GroupId = Convert.ToString(groupId),
                        Importance = CreateTaskVM.IsImportant ? global::Models.Enums.Importance.IMPORTANT : global::Models.Enums.Importance.NONE,
                        Size = CreateTaskVM.SelectedEffortItem.Value,
                        StartAt = CreateTaskVM.StartDate,
                        DueAt = CreateTaskVM.DueDate
                    };
                    taskQueue.Add(new CreateTaskItem { PendingTask = task, OriginalEmail = mailitem });
                }
            }

            if (taskQueue.Count > 0)
            {
                doCreateTask(taskQueue);
            }
        }


        /// <summary>
        /// Items run one after another, and their uploads and creations are awaited in order; items
        /// already marked Created are skipped, so a retry with the same queue redoes only the
        /// failures.
        /// </summary>
        private async void doCreateTask(List<CreateTaskItem> taskQueue)
        {

            foreach (var nTask in taskQueue)
            {
                if (nTask.Created)
                {
                    continue;
                }
                //get all the attachments for the task to get their file ids
                nTask.AttachmentFilesPaths = this.CreateTaskVM.getAttachmentPathsForId(nTask.OriginalEmail.EntryID);
                // A retry uploads the files again, so the last try's attachments are dropped.
                nTask.PendingTask.Attachments.Clear();
                bool uploaded = true;

                foreach (var path in nTask.AttachmentFilesPaths)
                {

                    // A failed upload (null) leaves the task uncreated, so it is shown as failed
                    // and can be retried.
                    File attachment = await this.services.Uploads.uploadFile(path, (int progress) => { });
                    if (attachment != null)
                    {
                        attachment.AddedBy = null; //set this so it matches node attachment objects
                        nTask.PendingTask.Attachments.Add(attachment);
                    }
                    else
                    {
                        uploaded = false;
                    }
                }

                // The && skips createTask when any upload failed; for example, with 3 attachments
                // where the second fails, the third still uploads, but the task is not created and
                // stays marked as failed.
                nTask.Created = uploaded && await this.services.Tasks.createTask(nTask.PendingTask);
            }

            handleTaskCreateFinish(taskQueue);
        }

        /// <summary>
        /// Splits the outcomes into failures and successes for the status view, ends the creating
        /// state, and refreshes projects so a newly created project can appear in the list.
        /// </summary>
        private void handleTaskCreateFinish(List<CreateTaskItem> outcomes)
        {
            StatusVM.updateFails(outcomes.Where(c => !c.Created).ToList());
            StatusVM.updateSuccesses(outcomes.Where(c => c.Created).ToList());

            CurrentView = "STATUS";
            CreateTaskVM.IsCreating = false;

            refreshProjectsAndLoad();
        }

        private void statusVM_ReturnCreate(object sender, EventArgs e)
        {
            showCreate();
        }

        private void statusVM_RetryFailEvent(object sender, EventArgs e)
        {
            // Copies the status view's failed items into a new list, so the queue is separate from
            // the collection the status view holds.
            List<CreateTaskItem> taskQueue = new List<CreateTaskItem>(StatusVM.Errors);
            doCreateTask(taskQueue);
        }

        //used for refresh fetches
        internal async void refreshProjectsAndLoad()
        {

            GetProjectsResponse pResponse = null;

            ErrorMessage = null;
            this._createVM.IsRefreshingProjects = true;
            // try to set selected to new item

            this.CreateTaskVM.OldSelected = this.CreateTaskVM.SelectedProject;
            this.CreateTaskVM.OldSelectedGroup = this.CreateTaskVM.SelectedGroup;
            this.CreateTaskVM.OldSelectedParent = this.CreateTaskVM.SelectedParent;
            pResponse = await this.services.Projects.fetchProjects();

            // Cleared before the null check, so a failed fetch does not leave the project-loading
            // flag set.
            this._createVM.IsRefreshingProjects = false;
            if (pResponse == null)
            {
                showFetchError();
            }
            else
            {
                this.CreateTaskVM.projectsChanged(pResponse.Projects, pResponse.CanCreateProject);

                if (this.CreateTaskVM.OldSelected != null)
                {
                    // SingleOrDefault returns null when the old project is gone, and the selection
                    // is then left as projectsChanged set it.
                    var old = this.CreateTaskVM.Projects.SingleOrDefault(p => p._id == this.CreateTaskVM.OldSelected._id);
                    if (old != null)
                    {
                        this.CreateTaskVM.SelectedProject = old;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing in the login view; elsewhere it shows the message with a retry command and
        /// leaves ErrorCancel as it was.
        /// </summary>
        private void showFetchError()
        {

            if (CurrentView != "LOGIN")
            {
                ErrorMessage = "There was a problem fetching data from the server.";
                ErrorAction = new DelegateCommand<String>(param => RetryFetch(), param => CanRetryFetch);
            }
        }

        #endregion


        /// <summary>
        /// The setter runs synchronously on the add-in's dispatcher, so callers on other threads
        /// can set it.
        /// </summary>
        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set
            {
                Globals.ThisAddIn.Dispatcher.Invoke(() =>
                {
                    SetValue(ValnetiaViewModel.IsRefreshingProperty, value);
                    OnPropertyChanged("IsRefreshing");
                });

            }
        }

        public ICommand LogoutClickCommand { get; set; }

        public bool IsBusy { get; set; }

        public EventHandler SignOut_Event { get; set; }

        /// <summary>
        /// The flag stays true until CreateTaskVM raises FinishRefreshEvent; the ignore variant
        /// refreshes even when no error is showing.
        /// </summary>
        public void refreshData()
        {
            IsRefreshing = true;
            refreshOrErrorIgnoreExistingError();
        }

        public bool CanLogout
        {
            get { return true; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; OnPropertyChanged("ErrorMessage"); }
        }

        public DelegateCommand<String> ErrorAction
        {
            get { return _errorAction; }
            set { _errorAction = value; OnPropertyChanged("ErrorAction"); }
        }

        /// <summary>
        /// IsCreating is set before the chain starts, so the MailItems setter and the refresh
        /// methods treat a creation as running.
        /// </summary>
        internal void maybeCreateTask()
        {
            if (this.CreateTaskVM.validInput())
            {

                this.CreateTaskVM.IsCreating = true;
                doTaskCreate();
            }
        }

        public bool CanRetryFetch
        {
            get { return true; }
        }

        /// <summary>
        /// Since showFetchError has set ErrorMessage, the respect variant refreshes unless a load
        /// or creation is already running; it always returns null.
        /// </summary>
        private object RetryFetch()
        {
            refreshOrErrorRespectExistingError();
            return null;
        }

        /// <summary>
        /// The project used by the current creation, which the group retry reads.
        /// </summary>
        public string CreateProjectId { get; set; }

        /// <summary>
        /// Read through MailItems, so it is 0 rather than null before any selection; the MailItems
        /// setter raises its change.
        /// </summary>
        public int EmailCount
        {
            get { return this.MailItems.Count; }
        }

        internal void showCreate()
        {
            CurrentView = "CREATE";
            refreshOrErrorIgnoreExistingError();
        }

        /// <summary>
        /// Same count checks as the respect variant, but ErrorCancel is left alone, and it
        /// refreshes whenever neither projects nor groups are loading, whether or not an error is
        /// showing or a creation is running.
        /// </summary>
        private void refreshOrErrorIgnoreExistingError()
        {
            if (MailItems.Count > MAX_SELECTEDITEMS && CurrentView == "CREATE")
            {
                ErrorMessage = "You have more than " + MAX_SELECTEDITEMS + " emails selected. Deselect some emails to continue.";
                ErrorAction = null;
                return;
            }

            if (MailItems.Count == 0 && CurrentView == "CREATE")
            {
                ErrorMessage = "You have no emails selected. Select some emails to continue.";
                ErrorAction = null;
                return;
            }
            if (!CreateTaskVM.IsRefreshingProjects && !CreateTaskVM.IsRefreshingGroups)
            {
                ErrorMessage = null;
                refreshProjectsAndLoad();
            }
        }

        public DelegateCommand<String> ErrorCancel
        {
            get { return _errorCancel; }
            set { _errorCancel = value; OnPropertyChanged("ErrorCancel"); }
        }
    }

}
