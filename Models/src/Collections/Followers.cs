/*
 * Holds TaskFollower items observably and looks followers up by their UserId.
 */
using Models.Entities;
using Models.TypeConverter;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<Followers>))]
    public class Followers : ObservableCollection<TaskFollower>
    {
        public Followers(List<TaskFollower> list) : base(list)
        {
        }

        public Followers() : base()
        {
        }

        public bool hasUser(string idIn)
        {
            // An empty collection returns false without running the search.
            return this.Count > 0 && getFollower(idIn) != null;
        }

        public TaskFollower getFollower(string idIn)
        {
            // Matches on UserId, not on the follower's own id; returns null when none matches.
            return this.FirstOrDefault(f => f.UserId.Equals(idIn));
        }
    }
}
