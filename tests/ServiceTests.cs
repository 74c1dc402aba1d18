/*
 * Drives HandlerService over HTTP against a TaskServer that ServerSetup starts on a loopback port.
 * Results are checked through the service's return values and by reading the server's ServerData
 * directly. xUnit builds a new class instance, and so a new server, for each test, and Dispose
 * stops that server afterwards. Calls made without signing in come back as null, so most tests
 * call SignIn first. The last test also starts a second server whose user may not create projects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Models.Entities;
using Service_Connectors;
using Tests.Support;
using Xunit;

namespace Tests
{
    public class ServiceTests : IDisposable
    {
        private readonly ServerSetup setup = new ServerSetup();

        public void Dispose()
        {
            setup.Dispose();
        }

        [Fact]
        public void SigningInGivesATokenOrTheReasonItFailed()
        {
            var right = setup.Service.Authentication.doBasicLogin(ServerSetup.Email, ServerSetup.Password).Result;
            var wrong = setup.Service.Authentication.doBasicLogin(ServerSetup.Email, "wrong").Result;
            // This second service points at a port that was found free and is never listened on,
            // so the connection itself fails and the result carries the offline message.
            var offline = new HandlerService("http://127.0.0.1:" + ServerSetup.FreePort(), () => null)
                .Authentication.doBasicLogin(ServerSetup.Email, ServerSetup.Password).Result;

            Assert.True(right.Success);
            // The token returned by the login must appear exactly once among the token keys the
            // server keeps.
            Assert.Single(setup.Server.Data.Tokens.Keys, right.Data);
            Assert.False(wrong.Success);
            // A wrong password comes back as HTTP 401, with its Failure mapped to the credential
            // message.
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.Code);
            Assert.Equal("Incorrect email address and/or password.", wrong.Failure.getNiceDisplayMessage());
            Assert.False(offline.Success);
            Assert.StartsWith("We were unable to connect you", offline.Failure.getNiceDisplayMessage());
        }

        [Fact]
        public void CallsAreRefusedBeforeSignInAndAfterSignOut()
        {
            // Before sign-in the fetch gives null instead of throwing. After signOut a group fetch
            // for an existing project gives null as well.
            Assert.Null(setup.Service.Projects.fetchProjects().Result);

            setup.SignIn();
            Assert.NotNull(setup.Service.Projects.fetchProjects().Result);

            setup.Service.Authentication.signOut();
            Assert.Null(setup.Service.Groups.fetchGroups("p-launch").Result);
        }

        [Fact]
        public void ListsProjectsWithTheirAttachmentPermissionAndAProjectsGroups()
        {
            setup.SignIn();

            var projects = setup.Service.Projects.fetchProjects().Result;
            var groups = setup.Service.Groups.fetchGroups("p-launch").Result;

            Assert.True(projects.CanCreateProject);
            Assert.Equal(new[] { "Launch", "Operations" }, projects.Projects.Select(p => p.name).ToArray());
            Assert.Equal(new[] { true, false }, projects.Projects.Select(p => p.CanCreateAttachment).ToArray());
            Assert.Equal("To do", groups.Groups.Single().name);
            // An unknown project id gives null rather than an empty group list.
            Assert.Null(setup.Service.Groups.fetchGroups("p-missing").Result);
        }

        [Fact]
        public void CreatesAProjectAGroupWithAParentAndATaskWithDatesAndAnAttachment()
        {
            setup.SignIn();
            // A uniquely named temporary file holds the upload text. That text is 22 bytes in
            // UTF-8, which the FileSize assertion below relies on.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            System.IO.File.WriteAllText(path, "minutes of the meeting");
            var progress = new List<int>();

            // Each of these calls depends on the one before it: g-sub names g-top as its parent
            // and the task names g-sub. The next test shows that references to a missing group are
            // refused.
            Assert.True(setup.Service.Projects.createNewProject(new Project { Id = "p-new", Name = "New launch" }).Result);
            Assert.True(setup.Service.Groups.createNewGroup(new Group { Id = "g-top", Name = "Top", ProjectId = "p-new" }).Result);
            Assert.True(setup.Service.Groups.createNewGroup(new Group { Id = "g-sub", Name = "Sub", ProjectId = "p-new", ParentId = "g-top" }).Result);
            // progress.Add is the progress callback, and the last value it reports is expected to
            // be 100.
            var file = setup.Service.Uploads.uploadFile(path, progress.Add).Result;
            var task = new Task
            {
                Id = "t-new", Name = "Minutes", Notes = "From the email", ProjectId = "p-new", GroupId = "g-sub",
                Importance = Models.Enums.Importance.IMPORTANT, Size = Models.Enums.TaskSize.LARGE,
                StartAt = new UserDate(new DateTime(2026, 3, 2), false), DueAt = new UserDate(new DateTime(2026, 3, 4, 9, 30, 0), true),
            };
            // The uploaded file object is attached, and its Id links the stored attachment to the
            // bytes the server keeps in FileContents.
            task.Attachments.Add(file);
            Assert.True(setup.Service.Tasks.createTask(task).Result);

            // These lines read back the server's JSON records by their JSON field names. Enums are
            // stored by name, and each UserDate becomes an object with date and isTimeSet.
            var data = setup.Server.Data;
            Assert.Equal("New launch", (string)data.Find(data.Projects, "p-new")["name"]);
            Assert.Equal("g-top", (string)data.Find(data.Groups, "g-sub")["parentId"]);
            Assert.Equal("minutes of the meeting", System.Text.Encoding.UTF8.GetString(data.FileContents[file.Id]));
            Assert.Equal(22, file.FileSize);
            // The URL is the server address followed by files/ and the file id.
            Assert.Equal(setup.Server.Address + "files/" + file.Id, file.Url);
            Assert.Equal(100, progress.Last());
            var stored = data.Find(data.Tasks, "t-new");
            Assert.Equal("From the email", (string)stored["notes"]);
            Assert.Equal("IMPORTANT", (string)stored["importance"]);
            Assert.Equal("LARGE", (string)stored["size"]);
            Assert.Equal(new DateTime(2026, 3, 4, 9, 30, 0), (DateTime)stored["dueAt"]["date"]);
            Assert.True((bool)stored["dueAt"]["isTimeSet"]);
            Assert.Equal(new DateTime(2026, 3, 2), (DateTime)stored["startAt"]["date"]);
            Assert.Equal(file.Id, (string)stored["attachments"][0]["_id"]);
            // The names are sorted before comparing, because this test does not fix the order in
            // which groups come back.
            Assert.Equal(new[] { "Sub", "Top" }, setup.Service.Groups.fetchGroups("p-new").Result.Groups.Select(g => g.name).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void TheServerRefusesWhatTheUserMayNotCreate()
        {
            setup.SignIn();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            System.IO.File.WriteAllText(path, "x");
            var file = setup.Service.Uploads.uploadFile(path, p => { }).Result;
            // The upload succeeds, but the task is placed in p-ops, whose attachment permission is
            // NO, so creating it with an attachment is refused.
            var task = new Task { Name = "Report", ProjectId = "p-ops" };
            task.Attachments.Add(file);

            Assert.False(setup.Service.Tasks.createTask(task).Result);
            // A group id that does not exist is refused both as a group's parent and as a task's
            // group.
            Assert.False(setup.Service.Groups.createNewGroup(new Group { Name = "Orphan", ProjectId = "p-launch", ParentId = "g-none" }).Result);
            Assert.False(setup.Service.Tasks.createTask(new Task { Name = "Lost", ProjectId = "p-launch", GroupId = "g-none" }).Result);
            // Uploading from a path that does not exist gives null.
            Assert.Null(setup.Service.Uploads.uploadFile(path + ".missing", p => { }).Result);

            // The second server runs on its own port for a user without project creation, and the
            // using block stops it before the outer server is disposed.
            using (var limited = new ServerSetup(canCreateProjects: false))
            {
                limited.SignIn();
                Assert.False(limited.Service.Projects.fetchProjects().Result.CanCreateProject);
                Assert.False(limited.Service.Projects.createNewProject(new Project { Name = "Not mine" }).Result);
            }
        }
    }
}
