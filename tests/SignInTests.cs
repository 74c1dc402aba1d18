/*
 * Tests LoginViewModel against a TaskServer started in the test process, by watching its events
 * instead of polling. doLogin does not block, so each test waits on a TaskCompletionSource that an
 * event handler completes. A ten second timeout makes a missing event fail the test instead of
 * hanging it.
 */
using System;
using System.Threading.Tasks;
using Tests.Support;
using ValneTia.GUI;
using ValneTia.GUI.Status;
using Xunit;

namespace Tests
{
    public class SignInTests : IDisposable
    {
        private readonly ServerSetup setup = new ServerSetup();
        private readonly LoginViewModel login;

        public SignInTests()
        {
            login = new LoginViewModel(setup.Service, new LinkHandler("http://127.0.0.1:1/"));
        }

        public void Dispose()
        {
            setup.Dispose();
        }

        /// <summary>
        /// The returned task completes when IsLoggingIn is reported as changed to false, which
        /// marks the end of an attempt whether or not it succeeded. The handler must be attached
        /// before doLogin so that change is not missed.
        /// </summary>
        private Task signInEnded()
        {
            var ended = new TaskCompletionSource<bool>();
            login.PropertyChanged += (s, e) =>
            {
                // TrySetResult lets the handler run again on later changes without throwing.
                if (e.PropertyName == "IsLoggingIn" && !login.IsLoggingIn) ended.TrySetResult(true);
            };
            return ended.Task;
        }

        [Fact]
        public void TheRightPasswordSignsInAndHandsOnTheToken()
        {
            var signedIn = new TaskCompletionSource<string>();
            // The event arguments are cast to LoginSuccessEventArgs to reach the token.
            login.LoginSuccessful += (s, e) => signedIn.TrySetResult(((LoginViewModel.LoginSuccessEventArgs)e).Token);

            // The email is padded with spaces, and the login is still expected to succeed.
            login.doLogin(" " + ServerSetup.Email + " ", ServerSetup.Password);

            Assert.True(signedIn.Task.Wait(10000));
            Assert.True(setup.Server.Data.Tokens.ContainsKey(signedIn.Task.Result));
            Assert.Null(login.ErrorMessage);
            // A fetch through the same service now succeeds, so a successful login leaves the
            // service signed in.
            Assert.NotNull(setup.Service.Projects.fetchProjects().Result);
        }

        [Fact]
        public void AWrongPasswordShowsTheMappedMessage()
        {
            bool succeeded = false;
            login.LoginSuccessful += (s, e) => succeeded = true;

            var ended = signInEnded();
            login.doLogin(ServerSetup.Email, "wrong");
            Assert.True(ended.Wait(10000));

            Assert.Equal("Incorrect email address and/or password.", login.ErrorMessage);
            Assert.False(succeeded);
        }
    }
}
