/*
 * Records a like with its time, while User is left out of SQLite storage and SerializedUser is
 * stored.
 */
using System;

namespace Models.Entities
{
    public class Like
    {
        [global::SQLite.Ignore]
        public TaskFeedItemUser User { get; set; }

        public DateTime LikedAt { get; set; }
        public string SerializedUser { get; set; }
    }
}
