using System.Diagnostics;

namespace ValneTia.GUI.Status
{
    /// <summary>
    /// Opens pages of the web app in the user's browser.
    /// </summary>
    public class LinkHandler
    {
        private readonly string webAddress;

        public LinkHandler(string webAddressIn)
        {
            webAddress = webAddressIn.EndsWith("/") ? webAddressIn : webAddressIn + "/";
        }

        /// <summary>
        /// Opens a named entry page of the web app, such as the account set-up page.
        /// </summary>
        public void openJump(string name)
        {
            openSuburl("jump/" + name);
        }

        /// <summary>
        /// Opens the page at path under the web app, such as "projects/5/task/7".
        /// </summary>
        public void openSuburl(string path)
        {
            Process.Start(webAddress + path);
        }
    }
}
