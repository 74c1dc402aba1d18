/*
 * Holds an origin type under the "origin" key, built from a string-keyed dictionary that the base
 * constructor maps onto properties.
 */
namespace Models.Data
{
    using Models.Entities;
    using Newtonsoft.Json;
    using System;

    public class Origin: ReflectedModel
    {
        public Origin(dynamic attributes) : base((System.Collections.Generic.IDictionary<String, object>)attributes) { }
        [JsonProperty(PropertyName = "origin")]
        public string Type { get; set; }
    }
}
