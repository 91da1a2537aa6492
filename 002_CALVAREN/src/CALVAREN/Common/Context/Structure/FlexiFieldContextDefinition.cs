using System;

namespace CALVAREN.Common.Context.Structure
{
    /// <summary>
    /// Describes one flexi field as read from UBW. GetNativeType turns its Type code into the CLR
    /// type used for its values.
    /// </summary>
    [Serializable]
    public sealed class FlexiFieldContextDefinition
    {
        public string Attribute;

        /// <summary>
        ///     Excel visible name of the flexi field
        /// </summary>
        public string DisplayName;

        /// <summary>
        ///     Dictionary key among all flexiFields
        /// </summary>
        public string FieldName;

        /// <summary>
        ///     Field lenght
        /// </summary>
        public int Length;

        /// <summary>
        ///     Preset mandatory state
        /// </summary>
        public bool Mandatory;

        public int Order;

        /// <summary>
        ///     Flexifield that owns current flexi.
        /// </summary>
        public string Owner;

        /// <summary>
        ///     FlexiGroup this field belongs
        /// </summary>
        public FlexiGroupContextStructure ParentFlexiGroup;

        /// <summary>
        ///     Type of FlexiField (from UBW)
        /// </summary>
        public string Type;

        /// <summary>
        ///     Gets type from it's UBW replacement
        /// </summary>
        /// <returns></returns>
        public Type GetNativeType()
        {
            // Maps the one-letter UBW type code to a CLR type. The match is case-sensitive, so a
            // lower-case code is not matched.
            switch (Type)
            {
                case "A":
                case "X":
                case "C":
                case "G":
                case "H":
                case "K":
                case "L":
                case "R":
                case "T":
                case "U":
                    return typeof (string);
                case "S":
                    return typeof (long);
                case "I":
                case "P":
                    return typeof (int);
                case "D":
                case "V":
                    return typeof (DateTime);
                case "F":
                case "M":
                    return typeof (double);
                case "B":
                    return typeof (bool);
                // These codes are known but have no native type. They fall through to the same
                // exception as an unknown code.
                case "E":
                case "J":
                case "N":
                case "O":
                case "Q":
                case "W":
                    break;
            }
            // Every code that has no return above ends here, including a null Type, so callers
            // must be ready for this exception.
            throw new Exception("This FlexiField type: " + Type + " is not defined. Contact with support: support@loader-vendor.example");
        }
    }
}
