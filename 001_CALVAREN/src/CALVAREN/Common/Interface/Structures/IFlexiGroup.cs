/*
 * Describes a named group of flexi fields owned by a master file, with its own table, select
 * query, key columns, optional operation and error flag, plus checks on parent-child relations and
 * on related master files not being repeated.
 */
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.FlexiField.FlexiGroup", "CALVAREN.Internal")]
    public interface IFlexiGroup
    {
        string DisplayName { get; }
        string FlexiGroupName { get; set; }
        string TableName { get; }
        bool HasError { get; set; }
        bool AllowDuplicates { get; }
        List<IFlexiField> FlexiFields { get; set; }
        IMasterFile OwnerMasterFile { get; set; }
        string Id { get; }
        string SelectQuery { get; set; }
        OperationType? Operation { get; set; }
        bool CombinedMasterFile { get; set; }
        string Prefix { get; set; }
        IEnumerable<string> KeyColumns { get; set; }
        void ValidateRelatedMasterFileNotRepeated();
        IFlexiGroup ShallowClone();
        /// <summary>
        /// Returns a string for a field name, like IMasterFileBase.GetFieldValue does for master
        /// files.
        /// </summary>
        string GetFlexiFieldValue(string fieldName);
        void ValidateParentChildRelations();
    }
}
