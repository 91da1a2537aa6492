/*
 * Produces the PDF layout document for the generate screen's selection. It copies the client's
 * master file, related master files, flexi groups and fields into the server's UI structures and
 * hands them to a factory-created server PdfWriter. The returned bytes are written to the chosen
 * path. The copy links each related file and flexi group back to the server master file and each
 * flexi field to its group, and it maps the client's mandatory modes to the server's.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALVAREN.Common.Interface.Structures.UI;
using ServerUi = CALVAREN.Definition.Structures.UI;

namespace CALVAREN.Writer.Implementation
{
    using IPdfWriter = CALVAREN.Common.Interface.IPdfWriter;

    /// <summary>
    /// The PDF layout document of a master file: the screen's selection is handed to the server's
    /// PdfWriter (the same document the plug-in offers), and its bytes are written to the path.
    /// </summary>
    internal sealed class PdfWriter : IPdfWriter
    {
        /// <summary>
        /// The conversion, the PDF generation and the file write all run on the thread pool, so an
        /// exception in any step faults the returned task instead of being thrown to the caller.
        /// </summary>
        public Task GeneratePdf(IUiMasterFile masterFile, string path)
        {
            return Task.Run(() =>
            {
                var writer = CALVAREN.Common.Factory.CreateObject<CALVAREN.Writer.IPdfWriter>();
                // WriteAllBytes creates the file at path or overwrites an existing one.
                File.WriteAllBytes(path, writer.GeneratePdf(ToServer(masterFile)));
            });
        }

        /// <summary>
        /// Only the values copied here are passed to the server writer; a client property not
        /// listed is not carried over.
        /// </summary>
        private static ServerUi.IUiMasterFile ToServer(IUiMasterFile masterFile)
        {
            var server = CALVAREN.Common.Factory.CreateObject<ServerUi.IUiMasterFile>();
            server.MasterFileName = masterFile.MasterFileName;
            server.DisplayName = masterFile.DisplayName;
            server.Attribute = masterFile.Attribute;
            server.AllowRetrieve = masterFile.AllowRetrieve;
            server.Fields = ToServer<ServerUi.IUiField>(masterFile.Fields);
            server.RelatedMasterFiles = masterFile.RelatedMasterFiles.Select(related =>
            {
                var serverRelated = CALVAREN.Common.Factory.CreateObject<ServerUi.IUiRelatedMasterFile>();
                serverRelated.MasterFileName = related.MasterFileName;
                serverRelated.DisplayName = related.DisplayName;
                serverRelated.Mandatory = related.Mandatory;
                serverRelated.IsSelected = related.IsSelected;
                serverRelated.Fields = ToServer<ServerUi.IUiField>(related.Fields);
                // Each related copy points back to the server master file being built, not to the
                // client object.
                serverRelated.ParentMasterFile = server;
                return serverRelated;
            }).ToList();
            server.FlexiGroups = masterFile.FlexiGroups.Select(group =>
            {
                var serverGroup = CALVAREN.Common.Factory.CreateObject<ServerUi.IUiFlexiGroup>();
                serverGroup.MasterFileName = group.MasterFileName;
                serverGroup.DisplayName = group.DisplayName;
                serverGroup.FlexiGroupName = group.FlexiGroupName;
                serverGroup.IsSelected = group.IsSelected;
                // The server's group keeps its fields as FlexiFields and computes Mandatory and Fields from them.
                serverGroup.FlexiFields = ToServer<ServerUi.IUiFlexiField>(group.Fields);
                // Each copied flexi field is tied to its new server group, so the link between
                // group and field runs both ways.
                serverGroup.FlexiFields.ForEach(field => field.OwnerFlexiGroup = serverGroup);
                serverGroup.OwnerMasterFile = server;
                return serverGroup;
            }).ToList();
            return server;
        }

        /// <summary>
        /// One copy serves both plain and flexi fields: T decides which server field type the
        /// factory creates, and every field property is copied the same way, including the hidden
        /// and selected flags.
        /// </summary>
        private static List<T> ToServer<T>(IEnumerable<IUiField> fields) where T : ServerUi.IUiField
        {
            return fields.Select(field =>
            {
                var serverField = CALVAREN.Common.Factory.CreateObject<T>();
                serverField.FieldName = field.FieldName;
                serverField.DisplayName = field.DisplayName;
                serverField.DatabaseName = field.DatabaseName;
                serverField.Type = field.Type;
                serverField.Description = field.Description;
                serverField.Hidden = field.Hidden;
                serverField.IsSelected = field.IsSelected;
                serverField.Length = field.Length;
                // Mandatory is translated rather than assigned, because the client and the server
                // use different enums.
                serverField.Mandatory = ToServer(field.Mandatory);
                return serverField;
            }).ToList();
        }

        /// <summary>The server knows never, always, on insertion only and yes (a standard entry); a read-only field is never entered.</summary>
        private static CALVAREN.Common.Mandatory ToServer(MandatoryMode mode)
        {
            // Example: StandardEntry becomes Yes, while Never and any mode not named in a case
            // become Never.
            switch (mode)
            {
                case MandatoryMode.Always:
                    return CALVAREN.Common.Mandatory.Always;
                case MandatoryMode.InsertionOnly:
                    return CALVAREN.Common.Mandatory.InsertionOnly;
                case MandatoryMode.StandardEntry:
                    return CALVAREN.Common.Mandatory.Yes;
                default:
                    return CALVAREN.Common.Mandatory.Never;
            }
        }
    }
}
