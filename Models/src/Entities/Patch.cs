/*
 * A single patch operation naming an operation kind and a target path, with an optional value in
 * P0. Its JSON keys are op, path and _p0.
 */
using Models.Enums;
using System;
using Newtonsoft.Json;

namespace Models.Entities
{
	public class Patch
	{
		private PatchType _op;
		private object _p0;
		private string _path;

		public Patch (PatchType patchType, string path)
		{
			Op = patchType;
			Path = path;
		}

		[JsonProperty(PropertyName="op"), JsonConverter(typeof(TolerantEnumConverter))]
		public PatchType Op {
			get {
				return _op;
			}
			set {
				_op = value;
			}
		}

		/// <summary>
		/// Typed dynamic so callers can assign any value without casts; it is held in an object
		/// field.
		/// </summary>
		[JsonProperty(PropertyName="_p0")]
		public dynamic P0 {
			get {
				return _p0;
			}
			set {
				_p0 = value;
			}
		}

		[JsonProperty(PropertyName="path")]
		public string Path {
			get {
				return _path;
			}
			set {
				_path = value;
			}
		}
	}
}
