/*
 * Reads master files stored as .csv, taking the control values from the file name instead of from
 * a control sheet. GetControlValues splits the name into master file name, attribute id and
 * counter, and stores the counter in the static Counter. The base Read then calls one of the
 * SetAndValidateContextValues overloads, which throw ExcelWriteException on a failed check, and
 * finally ParseMasterFile, which sets the static ParserBase.Definition and hands parsing to a
 * CsvParser whose progress goes to ReaderBase.ProgressEventHandler.
 */
using MessageDialog = global::DialogService;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Interface;
using CALVAREN.Common.Interface.Structures;
using CALVAREN.Reader.Implementation.Base;
using CALVAREN.Reader.Reader.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CALVAREN.Reader.Implementation
{
    using ICsvReader = CALVAREN.Common.Interface.ICsvReader;

    internal sealed class CsvReader : ReaderBase, ICsvReader, IReader
    {
        /// <summary>
        /// Only the first three parts of the name are used: "A_B_C_D.csv" gives MasterFileName A,
        /// AttributeId B and Counter C, and D is ignored.
        /// </summary>
        internal const char FileNameSeparator = '_';
        private IDefinition _definition;

        public CsvReader()
        {
        }

        /// <summary>
        /// Static, so it is shared by all instances and holds the counter of whichever file
        /// GetControlValues read last.
        /// </summary>
        internal static string Counter { get; set; }

        /// <summary>
        /// Resolved from the ServiceLocator on first use and cached in _definition.
        /// </summary>
        private IDefinition Definition
        {
            get
            {
                if (_definition == null)
                    _definition = ServiceLocator.Resolve<IDefinition>();

                return _definition;
            }
        }

        public override ControlFileInfo GetControlValues(string path)
        {
            if (!File.Exists(path))
            {
                throw new ExcelWriteException(CalvarenFaultType.MasterFileDoesNotExits, false);
            }

            // The comparison is ordinal and case-sensitive, so a file ending in ".CSV" is rejected
            // as WrongMasterFile.
            if (Path.GetExtension(path) != ".csv")
            {
                throw new ExcelWriteException(CalvarenFaultType.WrongMasterFile, false);
            }

            var controlSheetValues = Path.GetFileNameWithoutExtension(path)?.Split(FileNameSeparator);

            // For example "A_B.csv" splits into two parts and fails here.
            if (controlSheetValues == null || controlSheetValues.Length < 3)
            {
                throw new ExcelWriteException(CalvarenFaultType.InvalidMasterFileFormat, false);
            }

            Counter = controlSheetValues[2];

            return new ControlFileInfo
            {
                FilePath = path,
                MasterFileName = controlSheetValues[0],
                AttributeId = controlSheetValues[1],
                Attribute = AttributeHelper.GetAttributeById(controlSheetValues[1])
            };
        }

        /// <summary>
        /// The attribute and the workflow/autonumbering checks are skipped under folder mapping;
        /// the workflow check can set the base class cancel flag through the dialog, which Read
        /// checks before parsing.
        /// </summary>
        protected override void SetAndValidateContextValues(ControlFileInfo fileInfo, IMasterFile masterFileDefinition, MessageDialog dialog)
        {
            ValidateMasterFileName(fileInfo);
            ValidateLicence(fileInfo.MasterFileName);

            if (!AttributeRegistry.IsFolderMapping)
            {
                // Validate control sheet.
                ValidateControlSheetAttribute(AttributeHelper.GetAttributeId(fileInfo.Attribute));

                // Validates that the attribute does not have autonumbering and is not in the WF
                ValidateAttributeIsOnWorkflowAndAutonumbering(masterFileDefinition, dialog);
            }
        }

        /// <summary>
        /// Every master file in the combined definition must be licensed; the workflow and
        /// autonumbering check is not run for combined files.
        /// </summary>
        protected override void SetAndValidateContextValues(ControlFileInfo fileInfo, ICombinedMasterFile combinedMasterFileDefinition, MessageDialog dialog)
        {
            ValidateMasterFileName(fileInfo);

            foreach (var masterFile in combinedMasterFileDefinition.MasterFiles)            
            {
                ValidateLicence(masterFile.MasterFileName);
            }

            if (!AttributeRegistry.IsFolderMapping)
            {
                // Validate control sheet.
                ValidateControlSheetAttribute(AttributeHelper.GetAttributeId(fileInfo.Attribute));
            }
        }

        /// <summary>
        /// Unlike the base version, an empty id is reported as InvalidControlSheetFile rather than
        /// InvalidControlSheetAttribute.
        /// </summary>
        protected override void ValidateControlSheetAttribute(string attributeId)
        {
            if (string.IsNullOrEmpty(attributeId))
            {
                throw new ExcelWriteException(CalvarenFaultType.InvalidControlSheetFile, false);
            }

            if (AttributeRegistry.AttributesByName.All(a => a.Value.AttributeId != attributeId))
            {
                throw new ExcelWriteException(CalvarenFaultType.InvalidControlSheetFile, false);
            }
        }

        protected override IDictionary<IEnumerable<string>, IMasterFile> ParseMasterFile(
            string path, IMasterFile masterFileDefinition)
        {
            // The parser reads the definition from this static property, so it has to be set
            // before the parser runs.
            ParserBase.Definition = masterFileDefinition;

            var parser = new CsvParser();
            parser.ProgressEvt += ProgressEventHandler;

            return parser.ParseCsvMasterFileLayout(path);
        }

        private void ValidateMasterFileName(ControlFileInfo fileInfo)
        {
            if (!Definition.MasterFileExists(fileInfo.MasterFileName))
            {
                throw new ExcelWriteException(CalvarenFaultType.MasterFileNameNotFound, false);
            }
        }
    }
}
