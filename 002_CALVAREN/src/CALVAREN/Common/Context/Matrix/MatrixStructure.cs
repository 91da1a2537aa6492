/*
 * Maps up to four attribute values to dimension values. Each MatrixValue row holds a from/to pair
 * for each of the four attributes, plus one result in DimAttributeValue. GetDimValues keeps every
 * row whose four pairs all accept the matching inputs and returns those rows' results in list
 * order, duplicates included. A pair is checked as an inclusive integer range when the input and
 * both bounds parse as int. Otherwise the input must equal both bounds exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Common.Context.Matrix
{
    [Serializable]
    public sealed class MatrixStructure
    {
        private string _attribute1;
        private string _attribute2;
        private string _attribute3;
        private string _attribute4;
        private string _dimAttribute;

        /// <summary>
        /// Starts as an empty list, so GetDimValues on a new structure returns an empty array.
        /// </summary>
        private List<MatrixValue> _values = new List<MatrixValue>();

        public MatrixStructure()
        {
        }

        public string Attribute1
        {
            get { return _attribute1; }
            set { _attribute1 = value; }
        }

        public string Attribute2
        {
            get { return _attribute2; }
            set { _attribute2 = value; }
        }

        public string Attribute3
        {
            get { return _attribute3; }
            set { _attribute3 = value; }
        }

        public string Attribute4
        {
            get { return _attribute4; }
            set { _attribute4 = value; }
        }

        public string DimAttribute
        {
            get { return _dimAttribute; }
            set { _dimAttribute = value; }
        }

        public List<MatrixValue> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        /// <summary>
        /// Null inputs are turned into "" before matching, so they only match rows where both
        /// bounds for that attribute are "" (a null bound never equals ""). Example: a row with
        /// attribute 1 "10".."20" and "" for both bounds of the other three, queried with ("15",
        /// null, null, null), passes every check and adds its DimAttributeValue.
        /// </summary>
        public string[] GetDimValues(string attributeVal1, string attributeVal2, string attributeVal3, string attributeVal4)
        {
            return Values
                .Where(x => IsBetween(attributeVal1 ?? "", x, 1)
                         && IsBetween(attributeVal2 ?? "", x, 2)
                         && IsBetween(attributeVal3 ?? "", x, 3)
                         && IsBetween(attributeVal4 ?? "", x, 4))
                .Select(x => x.DimAttributeValue).ToArray();
        }

        /// <summary>
        /// Parameter number selects which of the four from/to pairs to test and must be 1 to 4,
        /// since GetFromToValue throws for anything else.
        /// </summary>
        private static bool IsBetween(string numberIn, MatrixValue val, int number)
        {
            // The numeric path is taken only when all three strings parse as int; inputs such as
            // "05" then compare as 5, so "05" falls in "1".."9".
            if (int.TryParse(numberIn, out int number2) && int.TryParse(val.GetFromToValue(number).Item1, out int from) && int.TryParse(val.GetFromToValue(number).Item2, out int to))
            {
                return from <= number2 && number2 <= to;
            }

            // Text fallback: the row must be a single value (from equal to to) and the input must
            // equal it exactly, so "A" matches "A".."A" but not "A".."B", and "15" against
            // "10".."X" fails.
            return val.GetFromToValue(number).Item1 == val.GetFromToValue(number).Item2 && val.GetFromToValue(number).Item2 == numberIn;
        }
    }

    /// <summary>
    /// One row of a matrix: four from/to string pairs plus the dimension value returned when all
    /// four pairs accept a lookup's inputs.
    /// </summary>
    public sealed class MatrixValue
    {
        private string _attribute1ValueFrom;
        private string _attribute1ValueTo;
        private string _attribute2ValueFrom;
        private string _attribute2ValueTo;
        private string _attribute3ValueFrom;
        private string _attribute3ValueTo;
        private string _attribute4ValueFrom;
        private string _attribute4ValueTo;
        private string _dimAttributeValue;

        public string Attribute1ValueFrom
        {
            get { return _attribute1ValueFrom; }
            set { _attribute1ValueFrom = value; }
        }

        public string Attribute1ValueTo
        {
            get { return _attribute1ValueTo; }
            set { _attribute1ValueTo = value; }
        }

        public string Attribute2ValueFrom
        {
            get { return _attribute2ValueFrom; }
            set { _attribute2ValueFrom = value; }
        }

        public string Attribute2ValueTo
        {
            get { return _attribute2ValueTo; }
            set { _attribute2ValueTo = value; }
        }

        public string Attribute3ValueFrom
        {
            get { return _attribute3ValueFrom; }
            set { _attribute3ValueFrom = value; }
        }

        public string Attribute3ValueTo
        {
            get { return _attribute3ValueTo; }
            set { _attribute3ValueTo = value; }
        }

        public string Attribute4ValueFrom
        {
            get { return _attribute4ValueFrom; }
            set { _attribute4ValueFrom = value; }
        }

        public string Attribute4ValueTo
        {
            get { return _attribute4ValueTo; }
            set { _attribute4ValueTo = value; }
        }

        public string DimAttributeValue
        {
            get { return _dimAttributeValue; }
            set { _dimAttributeValue = value; }
        }

        /// <summary>
        /// Builds a new Tuple of (from, to) for attribute 1 to 4 on each call; IsBetween calls it
        /// several times for one check.
        /// </summary>
        public Tuple<string, string> GetFromToValue(int number)
        {
            switch (number)
            {
                case 1:
                    return new Tuple<string, string>(Attribute1ValueFrom, Attribute1ValueTo);
                case 2:
                    return new Tuple<string, string>(Attribute2ValueFrom, Attribute2ValueTo);
                case 3:
                    return new Tuple<string, string>(Attribute3ValueFrom, Attribute3ValueTo);
                case 4:
                    return new Tuple<string, string>(Attribute4ValueFrom, Attribute4ValueTo);
                default:
                    // Any number outside 1 to 4 throws a plain Exception rather than returning an
                    // empty pair.
                    throw new Exception("Cannot get that matrix val");
            }
        }
    }
}
