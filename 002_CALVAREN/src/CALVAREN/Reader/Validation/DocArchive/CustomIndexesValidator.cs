/*
 * Checks the CustomIndexN fields of one related master file against the index definitions of the
 * document archive named in its DocType field, looked up in CalvarenContext.DocumentArchive. The
 * archive's indexes, minus any bound to the record's own attribute and sorted by SequenceNo,
 * decide by position which CustomIndexN fields may hold a value, which are mandatory, how long
 * each may be and which attribute values it accepts. The checks run in a fixed order and the first
 * failure throws. The catch sets HasError and logs to the report, so callers read HasError
 * afterwards instead of getting a result.
 */
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Types.DocArchive;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Common.Settings;
using CALVAREN.Definition.Structures;
using System.Linq;
using CALVAREN.Common.Exceptions.Base;

namespace CALVAREN.Reader.Validation.DocArchive
{
    #region CustomIndexesValidator (Class)
    /// <summary>
    /// Includes indexes in file archive proccess validation.
    /// </summary>
    internal sealed class CustomIndexesValidator
    {
        #region Methods (1) 

        /// <summary>
        /// Validates the indexes of the file.
        /// </summary>
        /// <param name="relatedMasterfile">The related masterfile.</param>
        public static void ValidateIndexes(IRelatedMasterFile relatedMasterfile)
        {
            // Declared outside the try only to hold the filtered, ordered index list used by all
            // later checks.
            DocArchiveIndexStructure[] indexes = null;

            // Only CalvarenExceptionBase is caught; the first failing rule stops the remaining checks
            // and marks just this record as in error, while other exceptions propagate.
            try
            {
                // A null or empty DocType skips every check, so such a record passes untouched.
                string documentArchive = relatedMasterfile.GetFieldValue("DocType");

                if (!string.IsNullOrEmpty(documentArchive))
                {
                    // Array position maps to field name: position 0 is CustomIndex1. Example:
                    // indexes with SequenceNo 1, 2, 3, where SequenceNo 2 has the record's own
                    // attribute, leave two entries, so SequenceNo 1 maps to CustomIndex1 and
                    // SequenceNo 3 maps to CustomIndex2.
                    indexes = CalvarenContext.DocumentArchive[documentArchive]
                    .Indexes.Where(index => index.Attribute != relatedMasterfile.Attribute).OrderBy(index => index.SequenceNo).ToArray();

                    // At most 11 indexes can map onto CustomIndex fields; 12 or more rejects the
                    // record before any field is read.
                    if (indexes.Length > 11)
                    {
                        throw new TooManyCustomIndexesException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive);
                    }

                    // Each CustomIndexN must be empty when the archive defines fewer than N
                    // indexes.
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex1")) && indexes.Length < 1)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex1");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex2")) && indexes.Length < 2)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex2");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex3")) && indexes.Length < 3)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex3");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex4")) && indexes.Length < 4)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex4");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex5")) && indexes.Length < 5)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex5");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex6")) && indexes.Length < 6)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex6");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex7")) && indexes.Length < 7)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex7");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex8")) && indexes.Length < 8)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex8");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex9")) && indexes.Length < 9)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex9");
                    }
                    if (!string.IsNullOrEmpty(relatedMasterfile.GetFieldValue("CustomIndex10")) && indexes.Length < 10)
                    {
                        throw new CustomIndexMustBeEmptyException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex10");
                    }

                    // Pairs each index with its zero-based position i, so "CustomIndex" + (i + 1)
                    // gives the field this index governs.
                    using (var enumerator =
                        indexes.Select((value, i) =>
                                new { i, value }).GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var index = enumerator.Current;

                            // Indexes without an Attribute get no checks at all, not even the
                            // mandatory one. The same holds for every index while the
                            // SkipAttributeValidation setting is on.
                            if (!string.IsNullOrEmpty(index.value.Attribute) && !SettingsManager.GetSettings().SkipAttributeValidation)
                            {
                                string value_fieldValue = relatedMasterfile.GetFieldValue("CustomIndex" + (index.i + 1));

                                // A mandatory index with an empty value fails. The next check
                                // picks the exception: CustomIndexNotIncludedException when the
                                // field is absent, MandatoryException when it is present but
                                // empty.
                                if (string.IsNullOrEmpty(value_fieldValue) && enumerator.Current.value.Flag == DocArchiveFlag.Mandatory)
                                {
                                    if (!relatedMasterfile.FieldExists("CustomIndex" + (index.i + 1), false))
                                    {
                                        throw new CustomIndexNotIncludedException(relatedMasterfile.Id, relatedMasterfile.DisplayName, documentArchive, "CustomIndex" + (index.i + 1));
                                    }

                                    throw new MandatoryException(relatedMasterfile.Id, relatedMasterfile.DisplayName, "CustomIndex" + (index.i + 1));
                                }

                                // Empty optional values end the checks for this index.
                                if (!string.IsNullOrEmpty(value_fieldValue))
                                {
                                    // Length is checked before the attribute lookup. Example: a
                                    // 12-character value against an index Length of 10 throws
                                    // InvalidLengthException carrying 12 and 10.
                                    if (value_fieldValue.Length > index.value.Length)
                                    {
                                        throw new InvalidLengthException(relatedMasterfile.Id, relatedMasterfile.DisplayName, "CustomIndex" + (index.i + 1), value_fieldValue.Length, index.value.Length);
                                    }
                                    else
                                    {
                                        // The lookup ignores status, so the value is found even
                                        // when its status is "C" or "P", and the status test below
                                        // decides.
                                        AttributeValueStructure attributeValue = AttributeHelper.GetStatusIndependentAttributeValue(index.value.Attribute, value_fieldValue);

                                        // An unknown value (null) always fails. Status "C" passes
                                        // only with AllowClosed and status "P" only with
                                        // AllowParked. Any other status passes.
                                        if (attributeValue == null
                                            || (attributeValue.Status == "C" && !index.value.AllowClosed)
                                            || (attributeValue.Status == "P" && !index.value.AllowParked))
                                        {
                                            throw new InvalidValueException(relatedMasterfile.Id, relatedMasterfile.DisplayName, "CustomIndex" + (index.i + 1), value_fieldValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (CalvarenExceptionBase ex)
            {
                //Set error
                relatedMasterfile.HasError = true;

                //Log the exception
                Logger.Instance.LogToReport(ex);
            }
        }
        #endregion Methods 
    }
    #endregion CustomIndexesValidator (Class)
}
