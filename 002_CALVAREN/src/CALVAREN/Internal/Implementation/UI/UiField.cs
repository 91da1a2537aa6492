/*
 * Holds one field's display, type and default settings for the UI, and works out whether it is
 * selected from the stored choice together with Mandatory and Hidden.
 */
using Newtonsoft.Json;
using CALVAREN.Common;
using CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Internal.Implementation.UI
{
    internal class UiField : IUiField
    {
        /// <summary>
        /// Private, but marked for Json.NET, so the user's raw choice survives a round trip even
        /// though IsSelected is ignored.
        /// </summary>
        [JsonProperty]
        private bool _selected;

        public bool RelatedIdOrMainIdField { get; set; }
        public string FieldName { get; set; }
        public string DisplayName { get; set; }
        public string DefaultValue { get; set; }
        public bool AcceptDefault { get; set; }
        public bool Hidden { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public int Length { get; set; }
        public bool ShowInDataRetrieve { get; set; }
        /// <summary>
        /// Left out of JSON because its value depends on Mandatory and Hidden; the assigned choice goes into the JSON as _selected.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                // A mandatory field counts as selected whatever was stored; otherwise a hidden
                // field is never selected, so Hidden true with _selected true gives false.
                if (Mandatory == Mandatory.Yes)
                {
                    return true;
                }

                return (Hidden == false && _selected);
            }
            set { _selected = value; }
        }
        public virtual string DatabaseName { get; set; }
        public Mandatory Mandatory { get; set; }
        public bool DefaultChecked { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
