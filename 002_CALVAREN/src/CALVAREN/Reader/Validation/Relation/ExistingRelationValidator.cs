/*
 * Checks a master file's active attribute value by passing each set of relations that share a
 * related attribute to RelationValidator, logging a report entry for each rejected set instead of
 * throwing.
 */
using System;
using System.Linq;

using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Helpers;
using CALVAREN.Common.Log;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader.Validation.Relation
{
    public class ExistingRelationValidator
    {
        public static void ValidateExistingRelationsAreNotOverlapped(IMasterFile masterfile)
        {
            if (SettingsManager.GetSettings().SkipAttributeValidation)
                return;

            // Any exception not caught per group ends the whole check with no report entry.
            try
            {
                var attributeValue = AttributeHelper.GetActiveAttributeValue(masterfile.Attribute, masterfile.Id);
                if (attributeValue is null)
                    return;

                // Relations are sorted by LineNumber before grouping, so each group reaches the
                // validator in file order.
                var existingRelations = attributeValue.Relations
                    .OrderBy(r => r.LineNumber).ToList()
                    .GroupBy(r => r.RelatedAttribute);
                // A single relation has nothing to compare against, so only groups of two or more
                // are checked.
                foreach (var attributeRelations in
                            existingRelations.Where(relations => relations.Count() > 1))
                {
                    try
                    {
                        // The validator reads its parent from this static property, so it is set
                        // before every call.
                        RelationValidator.ParentMasterFile = masterfile;
                        RelationValidator.ValidateRelationValues(attributeRelations.Key,
                                                                 attributeRelations);
                    }
                    catch (CALVAREN.Common.Exceptions.Base.CalvarenExceptionBase)
                    {
                        Logger.Instance.LogToReport(new InvalidExistingRelDatesException(
                                                    masterfile.Id,
                                                    masterfile.DisplayName,
                                                    attributeRelations.Key
                                                   ));
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
