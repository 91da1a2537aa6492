/*
 * Models a field that belongs to a flexi group of a master file. Its owner, id and sheet name come
 * from that group, while its display name, width and type details come from the registry's flexi
 * field definition for the group. The id and entity reference fields are special-cased throughout:
 * they map to fixed database and display names and may take their values directly.
 */
using System;
using System.Linq;

using CALVAREN.Common.Context.FlexiField;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Resources;
using CALVAREN.Internal.Implementation.Base;

namespace CALVAREN.Internal.Implementation.FlexiField
{
    /// <summary>
    /// Class for a flexifield in a masterfile
    /// </summary>
    internal sealed class FlexiField : FieldBase, IFlexiField
    {
        #region Constructors

        public FlexiField()
        {
        }

        #endregion

        #region Properties

        public IFlexiGroup OwnerFlexiGroup { get; set; }

        public override string DatabaseName
        {
            // Maps the two special flexi names to fixed database columns; any other field uses its
            // own FieldName, and assignments are ignored.
            get =>
                FieldName == FlexiFieldHeaders.FlexiIEntityReference ? CommonConstants.EntityReference :
                    FieldName == FlexiFieldHeaders.FlexiIID ? FlexiFieldHeaders.EntityId : FieldName;
            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Single throws unless the group's definition list holds exactly one field with this name.
        /// </summary>
        private FlexiFieldContextDefinition FieldDefinition =>
            AttributeRegistry.GetFlexiFields()[OwnerFlexiGroup.FlexiGroupName].Fields
                    .Single(ff => ff.FieldName == FieldName);

        protected internal override IMasterFileBase OwnerMasterFile
        {
            get => OwnerFlexiGroup.OwnerMasterFile;
            // The owner always follows OwnerFlexiGroup, so it cannot be set separately.
            set => throw new Exception("Setting of the property is not supported at this point");
        }

        protected internal override string DisplayName =>
            FieldName == FlexiFieldHeaders.FlexiIID ?
                FlexiFieldHeaders.EntityId :
                FieldName == FlexiFieldHeaders.FlexiIEntityReference ? CommonConstants.EntityReference :
                FieldDefinition.DisplayName;

        protected internal override int Length
        {
            get
            {
                // Date-typed fields report 6 whatever the definition says; numeric ones get three
                // more, e.g. a definition length of 8 gives 11.
                if (FieldDefinition.Type == FlexiFieldHeaders.DateTimeString)
                {
                    return 6; // Date
                }

                if (FieldType == typeof(Int64) || FieldType == typeof(Double))
                {
                    return FieldDefinition.Length + 3;
                }

                return FieldDefinition.Length;
            }
            set => throw new Exception("Language dependant Columns do not support width settings");
        }

        public override string Id => OwnerMasterFile.Id;

        public override string SheetName => OwnerFlexiGroup.DisplayName;

        #endregion Properties

        #region Methods

        public override bool IsRelatedIdOrMainIdField()
        {
            return KeyField && FieldName == FlexiFieldHeaders.FlexiIID;
        }

        public override void SetValue(string value)
        {
            // && binds tighter than ||, so the id field is always stored as given, while the
            // entity reference is stored directly only when non-empty; an empty entity reference
            // goes through base.SetValue.
            if (FieldName == FlexiFieldHeaders.FlexiIID || FieldName == FlexiFieldHeaders.FlexiIEntityReference && !string.IsNullOrEmpty(value))
            {
                Value = value;
            }
            else
            {
                base.SetValue(value);
            }
        }

        public override IField ShallowClone()
        {
            return (IFlexiField)MemberwiseClone();
        }

        #endregion
    }
}
