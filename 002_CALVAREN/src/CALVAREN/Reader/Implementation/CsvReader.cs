using CALVAREN.Reader.Reader.Csv;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAREN.Common.Context;
using CALVAREN.Common;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition;
using CALVAREN.Definition.Structures;
using CALVAREN.License;
using System.Collections.Concurrent;

namespace CALVAREN.Reader.Implementation
{
    /// <summary>
    /// A class that reads an ICSV file and tries
    /// to create a list of Excel Structures from its contents
    /// </summary>
    internal sealed class CsvReader : ICsvReader
    {
        /// <summary>
        /// Character used to separate the name of a file
        /// into its different parts
        /// </summary>
        internal const char FileNameSeparator = '_';

        readonly IDefinition _definition = Factory.CreateObject<IDefinition>();

        /// <summary>
        /// Reads and creates a list of Excel Structures from an csv file
        /// </summary>
        /// <param name="fileNameAndContent">File name and content of the file to be read</param>
        /// <returns>The excel structures</returns>
        public List<IMasterFile> Read(KeyValuePair<string, string>[] fileNameAndContent)
        {
            // The file name without extension is split on underscores, so "Supplier_A1.csv" gives
            // master file "Supplier" and attribute "A1"; parts after the second are ignored.
            string[] fileNameParts =
                Path.GetFileNameWithoutExtension(fileNameAndContent[0].Key)?.Split(FileNameSeparator);

            // A null name or one without an underscore cannot yield both parts.
            if (fileNameParts == null || fileNameParts.Length < 2)
            {
                throw new PopupException($"Invalid CSV filename {fileNameAndContent[0].Key}");
            }

            string masterFile = fileNameParts[0];
            // A name like "Supplier_.csv" splits into two parts but leaves the attribute empty,
            // hence the separate check below.
            var attributeId = fileNameParts[1];

            if (string.IsNullOrEmpty(attributeId))
            {
                throw new PopupException("The CSV filename does not contain the attribute id");
            }

            // Check that the attribute id exists and is active
            if (CalvarenContext.AttributeDefinitions.All(r => r.Value.AttributeId != attributeId))
            {
                // ReSharper disable once NotResolvedInText
                throw new PopupException("The attribute '" + attributeId + "' that this CSV was created for does not exist or it is not active");
            }

            // The definition depends on both the master file and the attribute, so the same master
            // file can resolve differently per attribute.
            var definition = _definition.GetMasterFileDefinition(masterFile, AttributeHelper.GetAttributeById(attributeId));

            if (definition == null)
            {
                throw new PopupException("The CSV filename is invalid. Could not find the masterfile: " + masterFile);
            }

            try
            {
                var def = definition;

                // Only the parsed values are kept, in the order the parser returns them.
                return
                    (from d in
                        new CsvParser(def, new CsvDataFiller()).ParseMasterFiles(fileNameAndContent)
                    select d.Value).ToList();
            }
            catch (Exception ex)
            {
                // The original exception is only logged; the popup carries a generic message, so
                // details must be read from the log.
                Logger.Instance.LogError(ex);

                throw new PopupException("Error reading the file (InvalidOperationException). " + Environment.NewLine +
                                         "Regenerate the file as the structure could have changed. " + Environment.NewLine);
            }
        }
    }
}
