/*
 * Checks how entities are stored for offline use and set from server data: the tolerant enum JSON
 * converter, round trips that move structured properties into Serialized text properties and back,
 * the SQLite columns for those texts, feature flags stored as rows, and the reflection-based set,
 * indexer, push and pop methods. Each round trip copies only the Serialized properties into a new
 * object before deserialize, so it proves the text alone carries the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Permissions = Models.Collections.Permissions;
using Models.Entities;
using Models.Entities.Messages;
using Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Task = Models.Entities.Task;

namespace Tests
{
    public class OfflineFormTests
    {
        /// <summary>
        /// Lets the converter be tried on both a non-nullable and a nullable enum property.
        /// </summary>
        private class Holder
        {
            [JsonConverter(typeof(TolerantEnumConverter))]
            public TaskStatus Status { get; set; }

            [JsonConverter(typeof(TolerantEnumConverter))]
            public LockedReason? Reason { get; set; }
        }

        [Fact]
        public void TolerantEnumConverterReadsKnownNamesInAnyCaseAndUnknownOnesAsTheDefault()
        {
            // Names match in any case, so "in_progress" reads as IN_PROGRESS.
            var known = JsonConvert.DeserializeObject<Holder>("{\"Status\":\"in_progress\",\"Reason\":\"MEMBERS_LIMIT\"}");
            // Unknown names do not throw: the non-nullable status falls back to NOT_STARTED and
            // the nullable reason to null.
            var unknown = JsonConvert.DeserializeObject<Holder>("{\"Status\":\"ARCHIVED_SOMEHOW\",\"Reason\":\"NEW_REASON\"}");

            Assert.Equal(TaskStatus.IN_PROGRESS, known.Status);
            Assert.Equal(LockedReason.MEMBERS_LIMIT, known.Reason);
            Assert.Equal(TaskStatus.NOT_STARTED, unknown.Status);
            Assert.Null(unknown.Reason);
        }

        [Fact]
        public void TaskWithStartAndDueDatesSurvivesSerializeAndDeserialize()
        {
            var start = new DateTime(2026, 3, 2, 14, 30, 0);
            var task = new Task { Name = "Write report" };
            // The start keeps a time of day with the time-set flag on, while the due date is
            // date-only with the flag off, and both flags must survive.
            task.StartAt = new UserDate(start, true);
            task.DueAt = new UserDate(start.Date.AddDays(3), false);
            task.Tags.Add("email");
            task.Followers.Add(new TaskFollower { UserId = "user-bob" });
            // serialize must run before the Serialized properties are read.
            task.serialize();

            var stored = new Task
            {
                SerializedStartAt = task.SerializedStartAt,
                SerializedDueAt = task.SerializedDueAt,
                SerializedTags = task.SerializedTags,
                SerializedFollowers = task.SerializedFollowers,
                SerializedAssigned = task.SerializedAssigned,
            };
            // deserialize rebuilds StartAt, DueAt, Tags, Followers and Assigned from the text; an
            // empty Assigned list comes back empty.
            stored.deserialize();

            Assert.Equal(start, stored.StartAt.Date);
            Assert.True(stored.StartAt.IsTimeSet);
            Assert.Equal(start.Date.AddDays(3), stored.DueAt.Date);
            Assert.False(stored.DueAt.IsTimeSet);
            Assert.Equal(new[] { "email" }, stored.Tags);
            Assert.Equal("user-bob", stored.Followers.Single().UserId);
            Assert.Empty(stored.Assigned);
        }

        [Fact]
        public void TheLocalTableHasAColumnForEveryStoredText()
        {
            // SQLite-net maps each type's properties to columns; a property it ignores would have
            // no column and give null here.
            Assert.NotNull(new SQLite.TableMapping(typeof(Task)).FindColumnWithPropertyName("SerializedCoverImage"));
            Assert.NotNull(new SQLite.TableMapping(typeof(Project)).FindColumnWithPropertyName("SerializedPermissions"));
            Assert.NotNull(new SQLite.TableMapping(typeof(AuthenticatedUser)).FindColumnWithPropertyName("SerializedFeatures"));
            Assert.NotNull(new SQLite.TableMapping(typeof(ClientMessage)).FindColumnWithPropertyName("SerializedData"));
        }

        [Fact]
        public void ProjectMembersAndPermissionsSurviveSerializeAndDeserialize()
        {
            var project = new Project { Id = "p1", Permissions = new Permissions() };
            // A member built from a user id alone is an admin.
            project.Members.Add(new ProjectMember("user-me"));
            project.Permissions["task"] = new Models.Entities.Permissions.Permission("YES");
            project.serialize();

            var stored = new Project { SerializedMembers = project.SerializedMembers, SerializedPermissions = project.SerializedPermissions };
            stored.deserialize();

            Assert.Equal(PermissionGroup.ADMIN, stored.getUserPermission("user-me"));
            // A user who is not a member gets no permission group.
            Assert.Null(stored.getUserPermission("user-bob"));
            Assert.Equal("YES", stored.Permissions["task"].Value);
            // Permissions travel in their own Serialized text, and the attribute string never
            // mentions them in any letter case.
            Assert.DoesNotContain("permissions", project.getAttributes(), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void AuthenticatedUserSettingsSurviveSerializeAndDeserialize()
        {
            var user = new AuthenticatedUser { Id = "user-me", Features = new Features() };
            user.Features.CanUseThemes = true;
            // Setting a flag twice leaves it set once, as the round trip shows.
            user.Features.CanUseThemes = true;
            user.Features.CanAddComments = false;
            user.ProjectSettings.Add(new Models.Data.ProjectSetting { ProjectId = "p1", ListPosition = 3 });
            user.Tags.Add("home");
            user.serialize();

            var stored = new AuthenticatedUser
            {
                SerializedSettings = user.SerializedSettings,
                SerializedContacts = user.SerializedContacts,
                SerializedTags = user.SerializedTags,
                SerializedFeatures = user.SerializedFeatures,
            };
            stored.deserialize();

            Assert.True(stored.Features.CanUseThemes);
            // HasFeature looks up the same flag by its feature name, here "themes".
            Assert.True(stored.Features.HasFeature("themes"));
            Assert.False(stored.Features.CanAddComments);
            Assert.Equal("p1", stored.ProjectSettings.Single().ProjectId);
            Assert.Equal(new[] { "home" }, stored.Tags);
        }

        [Fact]
        public void FeaturesStoredOfflineReadBackAsFlags()
        {
            var features = new Features();
            features.CanSetDependencies = true;
            // Features enumerates its entries, each becomes one OfflineFeatures row, and the
            // constructor taking rows rebuilds the flags.
            var rows = features.Select(f => new OfflineFeatures(f)).ToList();

            var restored = new Features(rows);

            Assert.True(restored.CanSetDependencies);
            // A flag never set stays false after the trip.
            Assert.False(restored.CanUseThemes);
        }

        [Fact]
        public void ReminderNotificationAndClientMessageSurviveSerializeAndDeserialize()
        {
            var reminder = new Reminder { TaskId = "t1", RemindAt = new UserDate(new DateTime(2026, 5, 1, 8, 0, 0), true) };
            reminder.serialize();
            var storedReminder = new Reminder { SerializedRemindAt = reminder.SerializedRemindAt };
            storedReminder.deserialize();

            // Anonymous objects given as Data come back after deserialize as JObject, so values
            // are read by key.
            var notification = new Notification { Data = new { taskId = "t1" } };
            notification.serialize();
            var storedNotification = new Notification { SerializedData = notification.SerializedData };
            storedNotification.deserialize();

            // A client message gets its id on construction.
            var message = new ClientMessage(MessageType.UPDATE_ENTITY, new { entityId = "t1" });
            message.serialize();
            var storedMessage = new ClientMessage { SerializedData = message.SerializedData };
            storedMessage.deserialize();

            Assert.Equal(new DateTime(2026, 5, 1, 8, 0, 0), storedReminder.RemindAt.Date);
            Assert.Equal("t1", (string)((JObject)storedNotification.Data)["taskId"]);
            Assert.Equal("t1", (string)((JObject)storedMessage.Data)["entityId"]);
            Assert.NotNull(message.Id);
        }

        [Fact]
        public void AReflectedModelIsSetByClrOrJsonNameWithConversion()
        {
            var task = new Task();
            // set accepts both the CLR name "Name" and the JSON name "projectId"; the indexer
            // reads by JSON name.
            task.set("Name", "By CLR name");
            task.set("projectId", "p1");
            // Values are converted to the property's type: a status string to the enum, a JObject
            // to a UserDate, a JArray to the tag list, an int to a long, and 1 to
            // Importance.IMPORTANT.
            task["status"] = "COMPLETED";
            task["dueAt"] = JObject.Parse("{\"date\":\"2026-03-05T10:00:00\",\"isTimeSet\":true}");
            task["tags"] = JArray.Parse("[\"a\",\"b\"]");
            task["percentComplete"] = 40;
            task["importance"] = 1;
            // An unknown field name is ignored without an exception.
            task.set("noSuchField", "ignored");
            var member = new ProjectMember("user-me");
            member["lockedReason"] = "MEMBERS_LIMIT";
            // Setting null clears a nullable enum that was set before.
            member["lockedReason"] = null;

            Assert.Equal("By CLR name", task["name"]);
            Assert.Equal("p1", task.ProjectId);
            Assert.Equal(TaskStatus.COMPLETED, task.Status);
            Assert.Equal(new DateTime(2026, 3, 5, 10, 0, 0), task.DueAt.Date);
            Assert.Equal(new[] { "a", "b" }, task.Tags);
            Assert.Equal(40L, task.PercentComplete);
            Assert.Equal(Importance.IMPORTANT, task.Importance);
            Assert.Null(member.LockedReason);
            Assert.Equal("p1", task["projectId"]);
        }

        [Fact]
        public void ListValuesArePushedWithConversionAndPoppedByValueOrCriteria()
        {
            var task = new Task();
            // push takes the list's JSON or CLR name and converts a JObject into a Comment.
            task.push("comments", JObject.Parse("{\"_id\":\"k1\",\"text\":\"First\"}"));
            task.push("Comments", new Comment("Second") { Id = "k2" });
            task.push("tags", "urgent");
            task.push("tags", "later");

            Assert.Equal("First", task.Comments.OfType<Comment>().First().Text);

            // popObject removes items whose fields match the criteria, given as a dictionary or a
            // JObject; criteria matching nothing leave the list unchanged.
            task.popObject("comments", new Dictionary<string, object> { { "_id", "k1" } });
            task.popObject("comments", JObject.Parse("{\"text\":\"Nothing like it\"}"));
            // popValue removes a plain value by equality.
            task.popValue("tags", "urgent");

            Assert.Equal("k2", task.Comments.Single().Id);
            Assert.Equal(new[] { "later" }, task.Tags);
            // Likes can be read straight from a JSON array, keeping each LikedAt.
            Assert.Equal(new DateTime(2026, 1, 1), JsonConvert.DeserializeObject<Models.Collections.Likes>("[{\"LikedAt\":\"2026-01-01T00:00:00\"}]").Single().LikedAt);
        }
    }
}
