/*
 * Reports duplicates in a sheet. The first constructor covers repeated sequence numbers. The
 * second names the key fields and values that must be distinct, with wording that depends on how
 * many fields there are.
 */
using CALVAREN.Common.Exceptions.Base;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Common.Exceptions.Types
{
    public sealed class RepeatedRelationException : CalvarenExceptionBase
    {
        public RepeatedRelationException(string id, string mfName)
        {
            SetIdNumber(ref id);
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Repeated SequenceNo found. The SequenceNo fields must be correlative and cannot be repeated";
        }

        public RepeatedRelationException(string id, string mfName, IEnumerable<string> fieldDisplayNames, IEnumerable<string> values)
        {
            SetIdNumber(ref id);
            // The display names are materialised once, so their count can drive the switch and the
            // first one can be read by index.
            var rels = fieldDisplayNames.ToArray();
            ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Repeated SequenceNo found. The SequenceNo fields must be correlative and cannot be repeated";

            // One field name stands alone, two are joined by " and ", and three or more by ", ".
            // For example, fields Code and Date with values A and B give Fields "Code" and "Date"
            // (A, B).
            switch (rels.Length)
            {
                case 1:
                    {
                        ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Has a repeated relation in given sheet. Field \"" + rels[0] + "\" (" + string.Join(", ", values) + ") must be distinct";
                        break;
                    }
                case 2:
                    {
                        ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Has a repeated relation in given sheet. Fields \"" + string.Join("\" and \"", rels) + "\" (" + string.Join(", ", values) + ") must be distinct";
                        break;
                    }
                case 0:
                    // An empty field list makes the constructor throw a plain System.Exception, so
                    // no RepeatedRelationException is created at all.
                    throw new System.Exception("Error getting the secondary key fields. Contact with support: support@vendor.example");
                default:
                    ExcMessage = "Id: " + id + ", Sheet: " + mfName + ". Has a repeated relation in given sheet. Fields \"" + string.Join("\", \"", rels) + "\" (" + string.Join(", ", values) + ") must be distinct";
                    break;
            }
        }
    }
}
