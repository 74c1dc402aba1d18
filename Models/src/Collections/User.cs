using System.Collections.Generic;
using System.Linq;
using Models.Entities;

namespace Models.Collections
{
    /// <summary>
    /// Typed collection of users.
    /// </summary>
    public class User : Collection<Entities.User>
    {
        public User(List<Entities.User> list) : base(list)
        {
        }

        public User() : base()
        {
        }

        /// <summary>
        /// Gets the user with the give identifier
        /// </summary>
        /// <returns>The get by id.</returns>
        /// <param name="id">Identifier.</param>
        public override Model get(string id)
        {
            // Returns null when no user has the id; the first match wins.
            return this.FirstOrDefault(e => e.Id == id);
        }
    }
}
