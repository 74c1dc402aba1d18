/*
 * Links a predecessor task to a successor task by their ids within one project. It is a Model
 * subtype whose three string properties each raise a change notification and map to camel-case
 * JSON names.
 */
using Models.Enums;
using Models.TypeConverter;
using Newtonsoft.Json;

namespace Models.Entities
{
	public class Dependency : Model
	{
		private string _predecessorTaskId;
		private string _successorTaskId;
		private string _projectId;

		public Dependency()
		{
		}

		public Dependency(object attributes) : base(attributes)
		{
		}

		/// <summary>
		/// Overrides Model's abstract getType with the DEPENDENCY entity type name.
		/// </summary>
		public override string getType()
		{
			return EntityType.DEPENDENCY.ToString();
		}

		[JsonProperty(PropertyName="predecessorTaskId")]
		public string PredecessorTaskId
		{
			get { return _predecessorTaskId; }
			set { _predecessorTaskId = value; OnPropertyChanged("PredecessorTaskId"); }
		}

		[JsonProperty(PropertyName="successorTaskId")]
		public string SuccessorTaskId
		{
			get { return _successorTaskId; }
			set { _successorTaskId = value; OnPropertyChanged("SuccessorTaskId"); }
		}

		[JsonProperty(PropertyName = "projectId")]
		public string ProjectId
		{
			get { return _projectId; }
			set { _projectId = value; OnPropertyChanged("ProjectId"); }
		}

	}
}
