/*
 * Stores a named feature as two strings. The constructor JSON-encodes the value, so true becomes
 * the text "true".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Models.Entities
{
	public class OfflineFeatures : ReflectedModel
	{
		public OfflineFeatures (KeyValuePair<string, object> feature)
		{
			Name = feature.Key;
			Value = JsonConvert.SerializeObject (feature.Value);
		}

		public OfflineFeatures () { }

		public string Name { get; set; }
		public string Value { get; set; }
	}
}
