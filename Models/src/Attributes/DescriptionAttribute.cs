/*
 * Declares an empty, non-public attribute that carries no data and only marks code.
 */
using System;

namespace Models.Attributes
{
    class DescriptionAttribute : Attribute
    {
    }
}
