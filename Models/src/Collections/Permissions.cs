/*
 * Maps string keys to Permission objects using the dictionary's default, case-sensitive key
 * comparison.
 */
using Models.Entities.Permissions;
using System.Collections.Generic;

namespace Models.Collections
{
    public class Permissions : Dictionary<string, Permission>
    {
        public Permissions() : base()
        {
        }
    }
}
