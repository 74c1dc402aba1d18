/*
 * Code-behind for the sign-in form, which expects its DataContext to be a LoginViewModel. A click
 * on the sign-in button and a Return key press in the username box both go through the same path:
 * the inputs are checked first, then the username and password are passed to the view-model's
 * doLogin. Validation messages and the alternate sign-in link are also handed to the view-model,
 * so this control keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Logging;
using Service_Connectors;
using System;
using System.Windows.Controls.Primitives;
using Logging.Interfaces;
using System.Windows.Input;
using Exceptions.Interfaces;

namespace ValneTia.GUI
{
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : UserControl
    {
        public LoginControl()
        {
            InitializeComponent();
            // This is attached after InitializeComponent because signInAlt only exists once the
            // XAML has been loaded; a mouse-up on it opens the alternate sign-in page.
            this.signInAlt.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(signInAlt_PreviewMouseLeftButtonUp);
        }

        private void signInAlt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.openHelpPage();
        }

        /// <summary>
        /// Clears earlier messages first so they do not pile up across attempts. Because of the
        /// else-if, at most one error is reported per attempt: with both fields empty, only the
        /// username message appears.
        /// </summary>
        private bool validateInput()
        {
            ((LoginViewModel)this.DataContext).clearValidationProblems();

            bool result = true;
            if (String.IsNullOrEmpty(this.usernameBox.Text))
            {
                ((LoginViewModel)this.DataContext).AddValidationError("username cannot be empty");
                result = false;
            }else if (string.IsNullOrEmpty(this.passwordBox.Password))
            {
                ((LoginViewModel)this.DataContext).AddValidationError("password cannot be empty");
                result = false;
            }

            return result;
        }

        private void openHelpPage()
        {
            ((LoginViewModel)this.DataContext).openAlternateLogin();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.handleLogin();
        }

        /// <summary>
        /// Login only runs when validation passes and the DataContext is a LoginViewModel;
        /// otherwise nothing is sent.
        /// </summary>
        private void handleLogin()
        {
            //Validate
            if (this.validateInput() && this.DataContext is LoginViewModel)
            {
                ((LoginViewModel)this.DataContext).doLogin(this.usernameBox.Text, this.passwordBox.Password);
            }
            
        }

        /// <summary>
        /// Return in the username box submits the form the same way the sign-in button does.
        /// </summary>
        private void usernameBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                this.handleLogin();
            }
        }
    }
}
