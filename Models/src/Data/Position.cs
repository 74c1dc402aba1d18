/*
 * Holds a plain pair of x and y coordinates under the "x" and "y" keys. Unlike the notifying
 * models, its setters raise no change events. The parameterless constructor leaves both
 * coordinates at zero, and the other constructor sets both through the property setters.
 */
using Models.TypeConverter;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Models.Data
{
    [TypeConverter(typeof(JObjectConverter<Position>))]
    public class Position
    {
        private double _x;
        private double _y;

        [JsonProperty(PropertyName = "x")]
        public double X
        {
            get
            {
                return _x;
            }

            set
            {
                _x = value;
            }
        }

        public Position(double x, double y)
        {
            X = x;
            Y = y;
        }

		public Position() { }


		[JsonProperty(PropertyName = "y")]
        public double Y
        {
            get
            {
                return _y;
            }

            set
            {
                _y = value;
            }
        }
    }
}
