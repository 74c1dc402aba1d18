/*
 * View-model for the page that shows the result of creating tasks: the items that were created and
 * the items that failed. The counts, visibility flags and texts are all computed from the
 * Successes and Errors collections. updateSuccesses and updateFails replace a collection's
 * contents on the add-in's dispatcher and then raise notifications for every property derived from
 * it, because those properties do not notify on their own. The view's buttons call openSuccessUrl,
 * backToCreate and retryFails. The last two only raise events, and IsRetrying stays true from
 * retryFails until one of the update methods runs.
 */
using Models.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ValneTia.GUI.Status
{
    public class TaskStatusViewModel : ViewModel
    {
        private bool _isRetrying;
        private LinkHandler linkHandler;

        /// <summary>
        /// Both collections start empty, so the counts are zero and the success and error sections
        /// start collapsed.
        /// </summary>
        public TaskStatusViewModel(LinkHandler linkHandlerIn)
        {
            this.linkHandler = linkHandlerIn;
            this.Successes = new ObservableCollection<CreateTaskItem>();
            this.Errors = new ObservableCollection<CreateTaskItem>();
        }

        public string TaskUrl { get; set; }
        public ObservableCollection<CreateTaskItem> Errors { get; set; }
        public ObservableCollection<CreateTaskItem> Successes { get; set; }
        public int ErrorCount
        {
            get
            {
                return this.Errors.Count;
            }
        }

        /// <summary>
        /// Collapsed when nothing was created, so the success section takes no space;
        /// ShouldShowErrors works the same way for failures.
        /// </summary>
        public Visibility ShouldShowSuccess
        {
            get
            {
                if (this.SuccessCount == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility ShouldShowErrors
        {
            get
            {
                if (this.ErrorCount == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public int SuccessCount
        {
            get
            {
                return this.Successes.Count;
            }
        }

        /// <summary>
        /// Handles the singular: 1 gives "1 task created", 3 gives "3 tasks created", and 0 gives
        /// "0 tasks created". ErrorText follows the same rule.
        /// </summary>
        public string SuccessText
        {
            get
            {
                if (this.SuccessCount == 1)
                {
                    return "1 task created";
                }
                else
                {
                    return string.Format("{0} tasks created", this.SuccessCount);
                }
            }
        }

        public string ViewText
        {
            get
            {
                if (this.SuccessCount == 1)
                {
                    return "View Task";
                }
                else
                {
                    return "View Tasks";
                }
            }
        }

        public string ErrorText
        {
            get
            {
                if (this.ErrorCount == 1)
                {
                    return "1 task failed to create:";
                }
                else
                {
                    return string.Format("{0} tasks failed to create:", this.ErrorCount);
                }
            }
        }

        public event EventHandler ReturnCreate;

        /// <summary>
        /// Gives the same answer as ShouldShowErrors, but as a bool for bindings that need one.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return this.ErrorCount > 0;
            }
        }

        public bool IsRetrying
        {
            get
            {
                return this._isRetrying;
            }
            set
            {
                this._isRetrying = value;
                this.OnPropertyChanged("IsRetrying");
            }
        }

        /// <summary>
        /// With one success the link goes straight to that task, for example project 7 and task 42
        /// give "projects/7/task/42". With more than one, it goes to the project page of the first
        /// item. The result is opened as a suburl through the link handler.
        /// </summary>
        internal void openSuccessUrl()
        {
            //If only one item, open it directly

            string url;
            if (this.SuccessCount == 1)
            {
               var successItem = this.Successes.First();
                url = string.Format("projects/{0}/task/{1}", successItem.PendingTask.ProjectId, successItem.PendingTask.Id);
            }
            else
            {
                var successItem = this.Successes.First();
                url = string.Format("projects/{0}", successItem.PendingTask.ProjectId);
            }

            this.linkHandler.openSuburl(url);
        }

        /// <summary>
        /// Only raises ReturnCreate; whoever subscribes decides what going back means.
        /// </summary>
        internal void backToCreate()
        {
            if (this.ReturnCreate != null)
            {
                this.ReturnCreate(this, new EventArgs());
            }
        }

        public event EventHandler RetryFailEvent;
        /// <summary>
        /// The busy flag is set before the event is raised and stays true until updateSuccesses or
        /// updateFails reports new results.
        /// </summary>
        internal void retryFails()
        {
            this.IsRetrying = true;
            if (this.RetryFailEvent != null)
            {
                this.RetryFailEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// The collection is cleared and refilled inside Dispatcher.Invoke, which runs the work
        /// synchronously on the add-in's dispatcher thread, the thread the bound collection belongs
        /// to. The four derived properties are then announced so the view recomputes them.
        /// </summary>
        internal void updateSuccesses(List<CreateTaskItem> successes)
        {
            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                this.Successes.Clear();
                foreach (var itm in successes)
                {
                    this.Successes.Add(itm);
                }
                this.OnPropertyChanged("ShouldShowSuccess");
                this.OnPropertyChanged("SuccessCount");
                this.OnPropertyChanged("SuccessText");
                this.OnPropertyChanged("ViewText");
            });

            this.IsRetrying = false;
        }
        
        /// <summary>
        /// Same pattern as updateSuccesses, for the failed items and the four properties derived
        /// from them.
        /// </summary>
        internal void updateFails(List<CreateTaskItem> fails)
        {
            Globals.ThisAddIn.Dispatcher.Invoke(() =>
            {
                this.Errors.Clear();
                foreach (var itm in fails)
                {
                    this.Errors.Add(itm);
                }
                this.OnPropertyChanged("ErrorCount");
                this.OnPropertyChanged("ShouldShowErrors");
                this.OnPropertyChanged("HasErrors");
                this.OnPropertyChanged("ErrorText");
            });

            this.IsRetrying = false;
        }
    }
}
