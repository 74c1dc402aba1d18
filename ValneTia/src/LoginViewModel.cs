/*
 * View-model behind the sign-in form. doLogin marks the model busy, saves the proxy settings, then
 * calls the authentication service on a worker task; its continuation passes the result to
 * handleLoginResult, which either raises LoginSuccessful with the token or shows the failure text.
 * Validation messages collect in ValidationErrors and are joined into ErrorMessage, which the view
 * shows alongside the IsLoggingIn busy flag. The proxy settings are loaded when the model is
 * constructed.
 */
using Exceptions.Interfaces;
using Logging;
using Logging.Interfaces;
using Service_Connectors;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValneTia.GUI
{
    public class LoginViewModel : ViewModel
    {
        private ILogger logger = new Logger(typeof(LoginViewModel));
        private string _error;
        private bool _isLoggingIn;

        private HandlerService handlerService;
        private Status.LinkHandler linkHandler;

        /// <summary>
        /// Proxy settings are loaded here, so the form opens with the values saved by the last
        /// login attempt.
        /// </summary>
        public LoginViewModel(HandlerService handlerServiceIn, Status.LinkHandler linkHandlerIn)
        {
            this.linkHandler = linkHandlerIn;
            this.handlerService = handlerServiceIn;

            this.ValidationErrors = new List<string>();
            this.ProxySettings = new ProxySettingsModel();
            this.ProxySettings.LoadSettings();

        }

        //*****************************
        //Events
        //*****************************
        public event EventHandler LoginSuccessful;
        /// <summary>
        /// Carries the token from a successful login; handleLoginResult fills it from result.Data.
        /// </summary>
        public class LoginSuccessEventArgs : EventArgs
        {
            public LoginSuccessEventArgs(string tokenIn)
            {
                this.Token = tokenIn;
            }
            public string Token { get; set; }
        }


        //*****************************
        //View Model Exposed Properties
        //*****************************

        public string ErrorMessage
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// True while a login request is in flight; handleLoginResult and the error path of doLogin
        /// both set it back to false.
        /// </summary>
        public bool IsLoggingIn
        {
            get
            {
                return _isLoggingIn;
            }
            set
            {
                _isLoggingIn = value;
                OnPropertyChanged("IsLoggingIn");
            }
        }

        public List<string> ValidationErrors { get; set; }

        //*****************************
        //Methods
        //*****************************
        public async void doLogin(string username, string password)
        {
            // Clears the old message and marks the model busy before any work starts. The proxy
            // settings are saved on every attempt, so whatever the user entered is kept even if
            // the login fails. Both username and password are trimmed before they are sent.
            this.ErrorMessage = null;
            this.IsLoggingIn = true;
            this.ProxySettings.SaveSettings();

            // The authentication call runs on a thread-pool task so the form stays responsive. The
            // continuation is queued on TaskScheduler.Current, the scheduler in effect when
            // doLogin was called. If the call throws, response.Result rethrows inside the try, so
            // the failure is logged and the busy flag is cleared. The logged details include the
            // result only when the task ran to completion.
            await Task.Run(() => {
                          return this.handlerService.Authentication.doBasicLogin(username.Trim(), password.Trim());
                      }).ContinueWith(response =>
                      {
                          try
                          {
                              var tokenResult = response.Result;

                              this.handleLoginResult(tokenResult);
                          }
                          catch (Exception e)
                          {
                              this.logger.Error("Problem when authenticating user", new
                              {
                                  username = username,
                                  status = response.Status,
                                  result = response.Status == TaskStatus.RanToCompletion ? response.Result : null
                              });
                              this.logger.Error(e);
                              this.IsLoggingIn = false;
                          }

                          //NOTE::: NEVER do anything that embedds results back at the end ob the method, as the method may have been called by a system that was not even running in the GUI thread!!
                      }, TaskScheduler.Current);
        }

        /// <summary>
        /// On success the service records the authentication and LoginSuccessful is raised with the
        /// token; on failure the failure's display message is shown instead. The busy flag is
        /// cleared in both cases.
        /// </summary>
        public void handleLoginResult(IResult<string> result)
        {
            if (result.Success)
            {
                this.clearTextBoxValues();
                this.handlerService.Authentication.handleSuccessfulAuthentication(result);
                this.LoginSuccessful?.Invoke(this, new LoginSuccessEventArgs(result.Data));
            }
            else
            {
                this.ErrorMessage = result.Failure.getNiceDisplayMessage();
            }
            this.IsLoggingIn = false;
        }

        private void clearTextBoxValues()
        {
            
        }

        /// <summary>
        /// Opens the account-setup page through the link handler using a fixed key.
        /// </summary>
        internal void openAlternateLogin()
        {
            this.linkHandler.openJump("valnetia-account-setup");
        }

        /// <summary>
        /// Messages accumulate until clearValidationProblems is called. Example: after "username
        /// cannot be empty" is added, ErrorMessage reads "There were some problems with the
        /// information entered: username cannot be empty"; any further messages are joined with ",
        /// ".
        /// </summary>
        internal void AddValidationError(string errorIn)
        {
            this.ValidationErrors.Add(errorIn);
            this.ErrorMessage = string.Format("There were some problems with the information entered: {0}", string.Join(", ", this.ValidationErrors.ToArray()));
        }

        internal void clearValidationProblems()
        {
            this.ValidationErrors.Clear();
            this.ErrorMessage = null;
        }

        public ProxySettingsModel ProxySettings { get; protected set; }
    }
}
