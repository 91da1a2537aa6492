/*
 * Converts master files into the web-service proxy types (WebServiceMasterFile, WebServiceField,
 * WebServiceRelatedMasterFile, WebServiceFlexiGroup). ParseWebServiceMasterFiles is the only entry
 * point: it stores the encrypt flag and then walks each master file's fields, related master files
 * and flexi groups. Every string sent out passes through Crypter.Encrypt when the flag is set,
 * while booleans and the Operation value are copied as they are. Field names and values are
 * rewritten on the way, and a loaders-permit related file gets an extra field holding a file's
 * contents in Base64.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Common.Structures;
using CALVAREN.Desktop.CALVARENServiceProxy;
using CALVAREN.Internal.Implementation;

#endregion

namespace CALVAREN.Connection.Parser
{
    internal class WebServiceParser
    {
        /// <summary>
        /// Set only by ParseWebServiceMasterFiles and read by every helper, so the helpers produce
        /// the right output only after that entry call has set it.
        /// </summary>
        private bool _encrypt;
        /// <summary>
        /// Static, so one Crypter instance serves every parser instance.
        /// </summary>
        private static CALVAREN.Common.License.Crypter Crypter { get; } = new CALVAREN.Common.License.Crypter();

        private List<WebServiceFlexiGroup> ParseWebServiceFlexiGroups(IMasterFile m)
        {
            var flexiGroups = new List<WebServiceFlexiGroup>();
            // Each group name is encrypted like other strings, and its fields are built by
            // ParseWebServiceRelatedFlexiFields.
            m.FlexiGroups.ForEach(r =>
            {
                var flexiGroup = new WebServiceFlexiGroup
                {
                    GroupName = _encrypt ? Crypter.Encrypt((string) r.FlexiGroupName) : r.FlexiGroupName,
                    FlexiFields = ParseWebServiceRelatedFlexiFields(r)
                };
                flexiGroups.Add(flexiGroup);
            });
            return flexiGroups;
        }

        private List<WebServiceField> ParseWebServiceRelatedFlexiFields(IFlexiGroup fg)
        {
            var relatedFields = new List<WebServiceField>();
            fg.FlexiFields.ForEach(rf =>
            {
                var field = ParseWebServiceFlexiField(rf);
                relatedFields.Add(field);
            });
            return relatedFields;
        }

        private WebServiceField ParseWebServiceFlexiField(IFlexiField ff)
        {
            var field = new WebServiceField();
            field.FieldName = _encrypt ? Crypter.Encrypt(ff.FieldName) : ff.FieldName;
            field.TypeStr = _encrypt ? Crypter.Encrypt(ff.FieldType.FullName) : ff.FieldType.FullName;
            // The value is formatted by ParseWebServiceFieldValue first, and the encryption, if
            // on, is applied to that formatted string.
            field.ValueStr = _encrypt ? Crypter.Encrypt(ParseWebServiceFieldValue(ff.FieldType, ff.Value)) : ParseWebServiceFieldValue(ff.FieldType, ff.Value);
            field.DisplayName = _encrypt ? Crypter.Encrypt(ff.DisplayName) : ff.DisplayName;
            return field;
        }

        /// <summary>
        /// ToList forces the lazy Select to run now, while _encrypt holds this call's value. An
        /// empty sequence gives an empty list.
        /// </summary>
        internal List<WebServiceMasterFile> ParseWebServiceMasterFiles(IEnumerable<IMasterFile> masterFiles,
            bool encrypt)
        {
            _encrypt = encrypt;
            return masterFiles.Select(ParseWebServiceMasterFile).ToList();
        }

        private WebServiceMasterFile ParseWebServiceMasterFile(IMasterFile masterFile)
        {
            // Operation is cast by its numeric value into the proxy enum, so both enums must share
            // numbering.
            return new WebServiceMasterFile
            {
                Operation = (Operation) masterFile.Operation.Value,
                AttributeId = _encrypt
                    ? Crypter.Encrypt((string) AttributeHelper.GetAttributeId(masterFile.Attribute))
                    : AttributeHelper.GetAttributeId(masterFile.Attribute),
                Name = _encrypt ? Crypter.Encrypt((string) masterFile.MasterFileName) : masterFile.MasterFileName,
                DisplayName = _encrypt ? Crypter.Encrypt((string) masterFile.DisplayName) : masterFile.DisplayName,
                Fields = ParseWebServiceFields(masterFile),
                RelatedMasterFile = ParseWebServiceRelatedMasterFile(masterFile),
                FlexiGroups = ParseWebServiceFlexiGroups(masterFile)
            };
        }

        private List<WebServiceField> ParseWebServiceFields(IMasterFile m)
        {
            var fields = new List<WebServiceField>();
            m.Fields.ForEach(f =>
            {
                var field = ParseWebServiceField(f);
                fields.Add(field);
            });
            return fields;
        }

        private WebServiceField ParseWebServiceField(IField f)
        {
            // KeyField, AutonumberingKeyField and ForceEmpty are copied as booleans and are never
            // encrypted.
            return new WebServiceField
            {
                FieldName = _encrypt ? Crypter.Encrypt((string) GetFieldName(f)) : GetFieldName(f),
                ColumnName = _encrypt ? Crypter.Encrypt((string) f.DatabaseName) : f.DatabaseName,
                DisplayName = _encrypt ? Crypter.Encrypt((string) f.DisplayName) : f.DisplayName,
                KeyField = f.IsRelatedIdOrMainIdField(),
                AutonumberingKeyField = f.AutoNumberingKeyField,
                TypeStr = _encrypt ? Crypter.Encrypt(f.FieldType.FullName) : f.FieldType.FullName,
                ValueStr = _encrypt ? Crypter.Encrypt(GetFieldValue(f)) : GetFieldValue(f),
                ForceEmpty = f.ForceEmpty
            };
        }

        /// <summary>
        /// RelatedMainID is sent as MainID, and MasterMasterID is sent as MasterID only inside the
        /// logical master file. Any other name is returned unchanged.
        /// </summary>
        private static string GetFieldName(IField field)
        {
            if (field.FieldName == FieldName.RelatedMainID)
            {
                return FieldName.MainID;
            }
            return field.OwnerMasterFile.MasterFileName == MasterFileName.LogicalMasterFile &&
                   field.FieldName == FieldName.MasterMasterID
                ? FieldName.MasterID
                : field.FieldName;
        }

        private static string GetFieldValue(IField field)
        {
            // Because && binds tighter than ||, the test reads (logical master file and
            // MasterMasterID) or RelatedMainID, which matches the renames in GetFieldName. Only
            // those fields send the attribute ID instead of the raw value.
            var value =
                field.OwnerMasterFile.MasterFileName == MasterFileName.LogicalMasterFile &&
                field.FieldName == FieldName.MasterMasterID ||
                field.FieldName == FieldName.RelatedMainID
                    ? AttributeHelper.GetAttributeId(field.Value)
                    : field.Value;

            // Two resource-string substitutions are applied in order to the formatted value, so
            // the second Replace also sees the output of the first.
            return ParseWebServiceFieldValue(field.FieldType, value)
                .Replace(ResourceStrings.GetString(-994845722), ResourceStrings.GetString(-994845698))
                .Replace(ResourceStrings.GetString(-994845707), ResourceStrings.GetString(-994845811));
        }

        /// <summary>
        /// DateTime values become OLE Automation date numbers in the invariant culture, so a time
        /// of noon adds 0.5 to the day number. Null becomes an empty string for every type. Other
        /// values are bound at run time to ToString(IFormatProvider), so their type must have that
        /// overload.
        /// </summary>
        private static string ParseWebServiceFieldValue(Type fieldType, dynamic value)
        {
            if (fieldType == typeof(DateTime))
            {
                return value == null ? string.Empty : ((DateTime) value).ToOADate().ToString(CultureInfo.InvariantCulture);
            }
            return value != null ? value.ToString(CultureInfo.InvariantCulture) : string.Empty;
        }

        private List<WebServiceRelatedMasterFile> ParseWebServiceRelatedMasterFile(IMasterFile masterFile)
        {
            var relatedMasterFiles = new List<WebServiceRelatedMasterFile>();
            // A related file is skipped when its name is the parent's name plus the related
            // postfix and MasterFileRules reports a no-transaction attribute for its RelatedMainID
            // value.
            foreach (var rf in masterFile.RelatedMasterFiles)
            {
                if (rf.MasterFileName == rf.ParentMasterFile.MasterFileName + MasterFile.RelatedMasterFileNamePostfix &&
                    MasterFileRules.IsNoTransactionAttribute(rf.ParentMasterFile.Attribute, rf.GetFieldValue(FieldName.RelatedMainID))) continue;
                var relatedMasterFile = new WebServiceRelatedMasterFile
                {
                    Name = _encrypt ? Crypter.Encrypt((string) rf.MasterFileName) : rf.MasterFileName,
                    DisplayName = _encrypt ? Crypter.Encrypt((string) rf.DisplayName) : rf.DisplayName,
                    Fields = ParseWebServiceRelatedFields(rf)
                };
                // This compares the plain master file name, so it matches whether or not
                // encryption is on.
                if (rf.MasterFileName == RelatedMasterFileName.PermitToLoaders)
                {
                    // The value is read from the file whose path is in the RelatedMainID field.
                    // First throws if that field is absent, and reading throws if the path does
                    // not exist.
                    var field = new WebServiceField
                    {
                        FieldName = _encrypt ? Crypter.Encrypt(FieldCaption.LoadersPermit) : FieldCaption.LoadersPermit,
                        DisplayName = _encrypt ? Crypter.Encrypt(FieldCaption.LoadersPermit) : FieldCaption.LoadersPermit,
                        KeyField = false,
                        TypeStr = _encrypt ? Crypter.Encrypt(TypeCaption.String) : TypeCaption.String,
                        ValueStr = _encrypt ? Crypter.Encrypt(GetFileContent(rf.Fields.First(x => x.FieldName == FieldName.RelatedMainID).Value)) : GetFileContent(rf.Fields.First(x => x.FieldName == FieldName.RelatedMainID).Value)
                    };
                    relatedMasterFile.Fields.Add(field);
                }
                relatedMasterFiles.Add(relatedMasterFile);
            }
            return relatedMasterFiles;
        }

        private List<WebServiceField> ParseWebServiceRelatedFields(IRelatedMasterFile r)
        {
            var relatedFields = new List<WebServiceField>();
            // Related fields go through ParseWebServiceField, so the same renaming and value rules
            // apply as for master file fields.
            r.Fields.ForEach(rf =>
            {
                var field = ParseWebServiceField(rf);
                relatedFields.Add(field);
            });
            return relatedFields;
        }

        /// <summary>
        /// The whole file is read into memory before it is Base64-encoded, so the output grows by
        /// about a third over the file size.
        /// </summary>
        private static string GetFileContent(string fullpath)
        {
            return Convert.ToBase64String(File.ReadAllBytes(fullpath));
        }
    }
}
