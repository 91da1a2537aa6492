namespace CALVAREN.Internal.Implementation.UI
{
    using Common.CommonStructures;
    using Common.Interface.Structures.UI;
    
    /// <summary>
    /// Screen model of a single field, holding selection, default value and mandatory state.
    /// </summary>
    internal class UiField : IUiField
    {
        private bool _selected;

        #region Implementation of IUiField

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the field id or main id field in the <see cref="IUiMasterFile" /> or <see cref="IUiRelatedMasterFile" />.
        /// Only one field is allowed in a <see cref="IUiMasterFile" /> or <see cref="IUiRelatedMasterFile" /> having this flag.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is master field]; otherwise, <c>false</c>.
        /// </value>
        public bool RelatedIdOrMainIdField { get; set; }

        /// <summary>
        /// Gets the field tag.
        /// </summary>
        /// <value>
        /// The field tag.
        /// </value>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets the field caption.
        /// </summary>
        /// <value>
        /// The field caption.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether accept default value or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [accept default]; otherwise, <c>false</c>.
        /// </value>
        public bool AcceptDefault { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hidden; otherwise, <c>false</c>.
        /// </value>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets the field description.
        /// </summary>
        /// <value>
        /// The field description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public int Length { get; set; }

        /// <summary>
        /// Gets a value indicating whether [show in data retrieve].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show in data retrieve]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowInDataRetrieve { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IUiField" /> is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                // Fields in ReadOnly mode always count as selected, whatever the hidden or
                // selected flags say.
                if (Mandatory == MandatoryMode.ReadOnly)
                {
                    // Because we want to show mandatory fields so the user knows about them
                    return true;
                }
                // A hidden field is never selected, even when _selected is set.
                return !Hidden && _selected;
            }
            set { _selected = value; }
        }

        /// <summary>
        /// Gets or sets the name which is used to saved the data in the database. For example in INC -> ASMT, attributeid,
        ///  should be used as a fixed field. The <see cref="DatabaseName" /> will be 'AttributeValueId' while the <see cref="FieldName" /> is 'AttributeId'.
        ///  Will be ignored during query creation if begin set to <see cref="string.Empty" />.
        /// </summary>
        public virtual string DatabaseName { get; set; }

        /// <summary>
        /// Gets the mandatory status the field has. Can only be set in <see cref="DataCreatePrerequisite"/>s.
        /// </summary>
        /// <remarks>Default is <see cref="MandatoryMode.ReadOnly"/>.</remarks>
        public MandatoryMode Mandatory { get; set; }

        /// <summary>
        /// Gets a value indicating whether this field has a <see cref="DefaultValue"/> and when set to <c>true</c>
        /// that gets set to the putval template in <see cref="CreationTemplateCreator"/>.
        /// </summary>
        public bool DefaultChecked { get; set; }

        #endregion

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
