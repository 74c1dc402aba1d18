/*
 * Exercises the Outlook add-in's view models directly, without Outlook running: attachment size
 * text and selection against a size limit, saving an attachment into a per-key temp folder,
 * building a web proxy from settings, and the singular or plural wording of task-creation status.
 * Each test builds its own objects, so no state passes between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using ValneTia.GUI;
using ValneTia.GUI.Status;
using Xunit;

namespace Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Wraps a zero-filled in-memory attachment of the given byte length, so only the name and
        /// size matter to the view model.
        /// </summary>
        private static AttachmentViewModel attachment(string name, int size)
        {
            return new AttachmentViewModel(new MemoryAttachment(name, new byte[size]));
        }

        [Fact]
        public void AttachmentsShowTheirSizeAndStartUnselectedOverTheLimit()
        {
            var small = attachment("notes.txt", 1536000);
            // One byte past LIMIT makes an attachment start unselected and disabled, while the
            // smaller one starts selected and enabled.
            var large = attachment("video.mp4", AttachmentViewModel.LIMIT + 1);

            // Building the expected text with 1.5.ToString("n1") keeps the test in step with the
            // current culture's number format; 1536000 bytes shows as 1.5 MB.
            Assert.Equal(1.5.ToString("n1") + " MB", small.SizeString);
            Assert.True(small.Selected);
            Assert.True(small.Enabled);
            Assert.False(large.Selected);
            Assert.False(large.Enabled);
            // An empty attachment still gets one decimal place, with "bytes" as the unit.
            Assert.Equal("0.0 bytes", attachment("empty.txt", 0).SizeString);
        }

        [Fact]
        public void AnAttachmentIsSavedUnderItsKeyFolderAndNeverOutsideIt()
        {
            // A fresh Guid as the key gives each run its own temp subfolder.
            string key = Guid.NewGuid().ToString();
            var saved = new AttachmentViewModel(new MemoryAttachment("report.txt", Encoding.UTF8.GetBytes("figures")));

            // The call writes the attachment's bytes to disk as well as returning the path, which
            // the file read below confirms.
            string path = saved.getTmpFilePath(key);

            Assert.Equal(Path.Combine(Path.GetTempPath(), key, "report.txt"), path);
            Assert.Equal("figures", System.IO.File.ReadAllText(path));
            // A name of ".." would resolve outside the key folder, so the call must throw
            // IOException instead of returning such a path.
            Assert.Throws<IOException>(() => attachment("..", 3).getTmpFilePath(key));
        }

        [Fact]
        public void TheProxyIsNoneTheSystemsOrTheGivenAddressAndPort()
        {
            var settings = new ProxySettingsModel { UseProxy = false };
            Assert.Null(settings.GetProxy());

            // With UseProxy on and UseDefaultProxy left unchanged, a proxy is returned but the
            // address and port fields stay disabled.
            settings.UseProxy = true;
            Assert.NotNull(settings.GetProxy());
            Assert.False(settings.ProxySettingsEnabled);

            // Turning off the default proxy enables the fields; the host and port then become an
            // http Uri with a trailing slash.
            settings.UseDefaultProxy = false;
            settings.ProxyAddress = "proxy.example.test";
            settings.ProxyPort = 3128;
            Assert.True(settings.ProxySettingsEnabled);
            Assert.Equal(new Uri("http://proxy.example.test:3128/"), ((WebProxy)settings.GetProxy()).Address);
        }

        /// <summary>
        /// The rows cover zero, one and three tasks, and only a count of 1 gets the singular
        /// "task".
        /// </summary>
        [Theory]
        [InlineData(0, "0 tasks created", "View Tasks", "0 tasks failed to create:")]
        [InlineData(1, "1 task created", "View Task", "1 task failed to create:")]
        [InlineData(3, "3 tasks created", "View Tasks", "3 tasks failed to create:")]
        public void TheStatusTextsCountTheCreatedAndFailedTasks(int count, string success, string view, string error)
        {
            var status = new TaskStatusViewModel(new LinkHandler("http://127.0.0.1:1/"));
            // Each pass adds one success and one error, so both lists end up holding count items.
            foreach (var i in Enumerable.Range(0, count))
            {
                status.Successes.Add(new CreateTaskItem());
                status.Errors.Add(new CreateTaskItem());
            }

            Assert.Equal(success, status.SuccessText);
            Assert.Equal(view, status.ViewText);
            Assert.Equal(error, status.ErrorText);
            // HasErrors follows whether the Errors list is non-empty.
            Assert.Equal(count > 0, status.HasErrors);
        }
    }
}
