/*
 * Checks message building, the user name display helpers, invite serialization and reading a
 * project member from server JSON. Each test builds its objects directly; none needs a loaded data
 * set.
 */
using System;
using Extensions;
using Models.Entities;
using Models.Entities.Messages;
using Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Offline_Data.Interfaces;
using Tests.Support;
using ViewModels.Views.Interface.Dialog;
using Xunit;

namespace Tests
{
    public class MessageAndUserTests
    {
        /// <summary>
        /// An empty implementation is enough to construct a MessageBuilder in these tests.
        /// </summary>
        private class AppData : IApplicationDataService
        {
        }

        [Fact]
        public void MessageBuilderStampsTheSignedInUserAndTheGivenTime()
        {
            var builder = new MessageBuilder(new AppData(), new SignedInUser("user-me"));
            var at = new DateTime(2026, 1, 2, 3, 4, 5);

            // Two messages with the same type, payload and time still get different ids.
            var first = builder.buildMessage(MessageType.CREATE_ENTITY, "payload", at);
            var second = builder.buildMessage(MessageType.CREATE_ENTITY, "payload", at);

            Assert.Equal("user-me", first.UserId);
            Assert.Equal(at, first.Timestamp);
            Assert.Equal(MessageType.CREATE_ENTITY, first.Type);
            Assert.NotEqual(first.Id, second.Id);
            // The user id is stamped on the message but does not appear anywhere in its JSON.
            Assert.DoesNotContain("user-me", JsonConvert.SerializeObject(first));
        }

        [Theory]
        [InlineData("ada king", "AK", "ada king", "ada")]
        [InlineData("Cher", "C", "Cher", "Cher")]
        [InlineData("", "?", "An Unknown User", "An Unknown User")]
        public void UserNamesGiveInitialsAndDisplayNames(string fullname, string initials, string display, string shortName)
        {
            var user = new User { Fullname = fullname };

            Assert.Equal(initials, user.Initials());
            Assert.Equal(display, user.DisplayName());
            Assert.Equal(shortName, user.ShortDisplayName());
        }

        [Fact]
        public void InvitesCarryAnEmailOrAMemberWithAPermissionGroup()
        {
            // Both invites are read back as JSON to check their camelCase keys: an email invite
            // gets the DEFAULT permission group, and a member invite gets an "_id" of its own.
            var email = JObject.Parse(JsonConvert.SerializeObject(new EmailInvite("bob@example.test")));
            var member = JObject.Parse(JsonConvert.SerializeObject(new MemberInvite("user-cy", PermissionGroup.ASSIGNED_TASKS)));

            Assert.Equal("DEFAULT", (string)email["permissionGroup"]);
            Assert.Equal("bob@example.test", (string)email["email"]);
            Assert.Equal("ASSIGNED_TASKS", (string)member["permissionGroup"]);
            Assert.Equal("user-cy", (string)member["userId"]);
            Assert.NotNull((string)member["_id"]);
        }

        [Fact]
        public void AProjectMemberFromServerDataTakesItsPermissionGroup()
        {
            // The permission group arrives lower-case and still maps to the enum value.
            dynamic data = JObject.Parse("{\"_id\":\"m7\",\"userId\":\"user-cy\",\"permissionGroup\":\"assigned_tasks\"}");

            var member = new ProjectMember(data);

            Assert.Equal("user-cy", member.UserId);
            Assert.Equal(PermissionGroup.ASSIGNED_TASKS, member.PermissionGroup);
        }
    }
}
