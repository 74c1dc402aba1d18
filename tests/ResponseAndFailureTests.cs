/*
 * Checks two parts of response handling: the order in which InitResponse hands its collections to
 * the entity manager, and the message a Failure builds from its error codes. The Failure cases
 * require that only the first code picks the message. They also require that an unknown code, a
 * null array or an empty array gives an empty string, and that OFFLINE has its own text.
 */
using System.Linq;
using Exceptions;
using Models.Enums;
using Services.Network.Response;
using Xunit;

namespace Tests
{
    public class ResponseAndFailureTests
    {
        [Fact]
        public void InitResponseReturnsItsEntitiesInTheFixedOrderWithoutContacts()
        {
            var response = new InitResponse
            {
                Tasks = new Models.Collections.Task(),
                Groups = new Models.Collections.Group(),
                Contact = new Models.Collections.Contacts(),
                Projects = new Models.Collections.Project(),
                Users = new Models.Collections.User(),
                User = new Models.Entities.AuthenticatedUser(),
                TaskFeedItems = new Models.Collections.TaskFeedItem(),
            };

            // Only the keys are compared, so this fixes the order of entity types, not what the
            // collections hold.
            var order = response.getEntities().Select(e => e.Key).ToArray();

            // The Contact collection was set but is missing from the ordered list. It is still
            // reachable by asking for EntityType.Contact directly.
            Assert.Equal(new[] { EntityType.AUTHENTICATED_USER, EntityType.USER, EntityType.PROJECT, EntityType.GROUP, EntityType.TASK, EntityType.TASK_FEED_ITEM }, order);
            Assert.NotNull(response.getEntities(EntityType.Contact));
        }

        [Theory]
        [InlineData("AUTHENTICATION_FAILED", "Incorrect email address and/or password.")]
        [InlineData("SOMETHING_ELSE", "")]
        public void FailureShowsTheMappedMessageOfItsFirstCode(string code, string expected)
        {
            // OFFLINE comes second each time, so its text must not replace the first code's.
            // SOMETHING_ELSE has no mapping and gives an empty string.
            Assert.Equal(expected, new Failure(new[] { code, "OFFLINE" }).getNiceDisplayMessage());
        }

        [Fact]
        public void FailureWithoutCodesOrOfflineGivesTheirMessages()
        {
            // A null array and an empty array both give an empty message instead of throwing.
            Assert.Equal(string.Empty, new Failure(null).getNiceDisplayMessage());
            Assert.Equal(string.Empty, new Failure(new string[0]).getNiceDisplayMessage());
            Assert.StartsWith("We were unable to connect you to our server.", new Failure(new[] { "OFFLINE" }).getNiceDisplayMessage());
        }
    }
}
