/*
 * Reports missing or mismatched mandatory relations for an id. The three constructors cover one
 * missing relation by name, one relation whose date to differs from the master file's, and a list
 * of required relations.
 */
using CALVAREN.Common.Exceptions.Base;
using CALVAREN.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class MandatoryRelationException : CalvarenExceptionBase
    {
        public MandatoryRelationException(string id, string relationName)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", must have a relation with \"" + relationName + "\".";
        }

        public MandatoryRelationException(string id, string relationName, DateTime masterFileDateTo)
        {
            SetIdNumber(ref id);
            // The date uses the configured format with the invariant culture, so the text does not
            // depend on the machine's regional settings.
            ExcMessage = "Id: " + id + ", has a relation with \"" + relationName + "\" where their \"date to\" not match the masterfile \"date to\" (" + masterFileDateTo.ToString(CommonHelper.GetConfigurationDateFormat(), CultureInfo.InvariantCulture) + ").";
        }

        public MandatoryRelationException(string id, IEnumerable<string> mandatoryRelationsList)
        {
            // The list is turned into one string by the inherited ParseValuesIntoString. It is
            // then placed in the same quotes that a single relation name would use.
            var rels = ParseValuesIntoString(mandatoryRelationsList);

            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", must have a relation with \"" + rels + "\".";
        }
    }
}
