/*
 * Describes one child table retrieval: its names, filtered and unfiltered SQL, and the
 * key-to-child column pairs.
 */
using System.Collections.Generic;

namespace CALVAREN.Service.Retrieve
{
    public class ChildSelect
    {
        public string DataSetTableName { get; set; }
        public string TableName { get; set; }
        public string SqlWithFilter { get; set; }
        public string SqlNoFilter { get; set; }
        public List<ParentColumnRelation> KeyParentColumns { get; set; }
        public bool HasFilter
        {
            // True only when SqlWithFilter is neither null nor empty.
            get { return (!string.IsNullOrEmpty(SqlWithFilter)); }
        }
    }
}
