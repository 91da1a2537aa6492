/*
 * Presents a group of flexi fields as a master file, so code written against the master file base
 * can read its name and fields. The group adds its own table flag, owner and selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN.Common;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Internal.Implementation.UI.Base; 
using Newtonsoft.Json;

namespace CALVAREN.Internal.Implementation.UI.FlexiField
{
    internal sealed class UiFlexiGroup : UiMasterFileBase, IUiFlexiGroup
    {
        public string FlexiGroupName { get; set; }
        public bool IsTable { get; set; }
        public IUiMasterFile OwnerMasterFile { get; set; }
        public List<IUiFlexiField> FlexiFields { get; set; } = new List<IUiFlexiField>();

        [JsonIgnore]
        public bool Mandatory
        {
            get
            {
                // True when any field other than the two reserved marker fields is mandatory, so
                // those marker fields alone never make the group mandatory.
                return FlexiFields.Any(x => x.Mandatory.IsMandatory() && x.FieldName != "@$$##RelatedId##$$@" && x.FieldName != "@$$##LineNumber##$$@");
            }
            set { throw new Exception("Can't set mandatory to a FF Group"); }
        }

        public bool IsSelected { get; set; }

        public override string MasterFileName
        {
            get { return FlexiGroupName; }
            set { FlexiGroupName = value; }
        }
        
        [JsonIgnore]
        public override List<IUiField> Fields
        {
            get { return FlexiFields.Cast<IUiField>().ToList(); }
            set { throw new NotSupportedException(); }
        }
    }
}
