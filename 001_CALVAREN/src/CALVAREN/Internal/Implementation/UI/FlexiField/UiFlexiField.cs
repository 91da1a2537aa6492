/*
 * A UI field in a flexi group that accepts its default from construction and reports an empty
 * DatabaseName for the client and status fields.
 */
namespace CALVAREN.Internal.Implementation.UI.FlexiField
{
    using Common.Interface.Structures.UI;
    using Common.Structures;

    internal sealed class UiFlexiField : UiField, IUiFlexiField
    {
        public UiFlexiField()
        {
            AcceptDefault = true;
        }

        #region Implementation of IUiFlexiField

        /// <summary>
        /// Gets or sets the owner flexi group.
        /// </summary>
        /// <value>
        /// The owner flexi group.
        /// </value>
        public IUiFlexiGroup OwnerFlexiGroup { get; set; }

        public int Order { get; set; }

        public override string DatabaseName
        {
            get
            {
                // An empty name means the field is left out of query creation, as UiField's
                // DatabaseName comment states.
                return FieldName != FlexiField.ClientString && FieldName != FlexiField.StatusString ? FieldName : string.Empty;
            }
        }

        #endregion

        
    }
}
