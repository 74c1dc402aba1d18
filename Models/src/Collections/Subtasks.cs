/*
 * Holds Subtask entities with item change forwarding from the base Collection. The inherited get
 * throws NotSupportedException, so lookups go through getSubtask, which returns the first Subtask
 * with the Id or null.
 */
using Models.Entities;
using Models.TypeConverter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Models.Collections
{
    [TypeConverter(typeof(ArrayConverter<Subtasks>))]
    public class Subtasks : Collection<Subtask>
    {
        public Subtasks(List<Subtask> list) : base(list)
        {
        }

        public Subtasks() : base()
        {
        }

        public override Model get(string id)
        {
            throw new NotSupportedException();
        }

        public Subtask getSubtask(string subtaskId)
        {
            return this.FirstOrDefault(e => e.Id == subtaskId);
        }
    }
}
