/*
 * Permission value with an optional reason, registered with JObjectConverter as its type
 * converter.
 */
using Newtonsoft.Json;
using Models.TypeConverter;
using System.ComponentModel;

namespace Models.Entities.Permissions
{
	[TypeConverter (typeof(JObjectConverter<Permission>))]
	public class Permission
	{
		public Permission (string value)
		{
			Value = value;
		}

		public Permission ()
		{
		}

		public string Value { get; set; }

		public string Reason { get; set; }
	}
}
