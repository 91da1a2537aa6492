/*
 * Represents one field of a flexi group, taking its owner, Id and definition from the group and
 * the shared CalvarenContext flexi field definitions. Two marker field names stand for the line
 * number and the related id: they map to fixed database columns and display names and get special
 * parsing in SetValue, while all other names go to the group's field definition.
 */
using System.Linq;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;
using CALVAREN.Internal.Implementation.Base;

namespace CALVAREN.Internal.Implementation.FlexiField
{
    internal sealed class FlexiField : FieldBase, IFlexiField
    {
        public IFlexiGroup OwnerFlexiGroup { get; set; }

        public override string DatabaseName
        {
            get
            {
                // The marker names map to fixed columns; any other field uses its own name as
                // column name, and the setter discards assignments.
                if (FieldName == "@$$##LineNumber##$$@")
                    return "line_no";
                if (FieldName == "@$$##RelatedId##$$@")
                    return "dim_value";
                return FieldName;
            }
            set
            {
            }
        }

        private FlexiFieldContextDefinition FieldDefinition
        {
            get
            {
                // Single throws when the group has no definition, or more than one, with this
                // field name.
                return CalvarenContext.FlexiFields[OwnerFlexiGroup.FlexiGroupName]
                    .Fields.Single(ff => ff.FieldName == FieldName);
            }
        }

        protected internal override IMasterFileBase OwnerMasterFile
        {
            get
            {
                // The owner is always the group's master file, so it cannot be set separately.
                return OwnerFlexiGroup.OwnerMasterFile;
            }
            set
            {
                throw new System.Exception("Cant set OwnerMasterFile in a FlexiField");
            }
        }

        protected internal override string DisplayName
        {
            get
            {
                if (FieldName == "@$$##RelatedId##$$@")
                    return "Attribute Value";

                if (FieldName == "@$$##LineNumber##$$@")
                    return "Line number";

                return FieldDefinition.DisplayName;
            }
        }

        protected internal override int Length
        {
            get
            {
                // Type P fields have a fixed length of 6; numeric fields add three characters to
                // the defined length, for example 8 becomes 11.
                if (FieldDefinition.Type == "P")
                    return 6;

                if (FieldType == typeof(long))
                    return FieldDefinition.Length + 3;

                if (FieldType == typeof(double))
                    return FieldDefinition.Length + 3;

                return FieldDefinition.Length;
            }
            set
            {
                throw new System.Exception("Can't set length on a ff field");
            }
        }

        public override string Id
        {
            // All fields of a group share the owning master file's Id.
            get { return OwnerMasterFile.Id; }
        }

        public override string SheetName
        {
            get { return OwnerFlexiGroup.DisplayName; }
        }

        public override bool IsRelatedIdOrMainIdField()
        {
            if (KeyField)
            {
                // Only the related-id marker key field counts as an id field.
                return FieldName == "@$$##RelatedId##$$@";
            }
            return false;
        }

        public override void SetValue(string value)
        {
            // Empty values for the marker fields fall through to the base SetValue.
            if (FieldName == "@$$##RelatedId##$$@" && !string.IsNullOrEmpty(value))
            {
                Value = value;
            }
            else if (FieldName == "@$$##LineNumber##$$@" && !string.IsNullOrEmpty(value))
            {
                try
                {
                    // A line number that is not an integer is kept as raw text, flagged and logged
                    // instead of throwing.
                    Value = int.Parse(value);
                }
                catch (System.Exception)
                {
                    Value = value;
                    HasError = true;
                    Logger.Instance.LogError("Invalid line number field value " + value);
                }
            }
            else
            {
                base.SetValue(value);
            }
        }

        public override IField ShallowClone()
        {
            // Shallow copy, so the clone shares the same owner flexi group.
            return (IFlexiField)MemberwiseClone();
        }

    }
}
