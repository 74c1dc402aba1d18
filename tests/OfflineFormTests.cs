using System;
using Models.Entities;
using Models.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class OfflineFormTests
    {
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
            var known = JsonConvert.DeserializeObject<Holder>("{\"Status\":\"in_progress\",\"Reason\":\"MEMBERS_LIMIT\"}");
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
            task.StartAt = new UserDate(start, true);
            task.DueAt = new UserDate(start.Date.AddDays(3), false);
            task.Tags.Add("email");
            task.serialize();

            var stored = new Task
            {
                SerializedStartAt = task.SerializedStartAt,
                SerializedDueAt = task.SerializedDueAt,
                SerializedTags = task.SerializedTags,
            };
            stored.deserialize();

            Assert.Equal(start, stored.StartAt.Date);
            Assert.True(stored.StartAt.IsTimeSet);
            Assert.Equal(start.Date.AddDays(3), stored.DueAt.Date);
            Assert.False(stored.DueAt.IsTimeSet);
            Assert.Equal(new[] { "email" }, stored.Tags);
        }
    }
}
