/*
 * A master-file record: the shared fields and keys of IMasterFileBase plus its related master
 * files, flexi groups, relation table and keys. Flags mark address, document archive and
 * flexi-group content. The Validate methods check mandatory relations, related files, the general
 * address and mandatory flexi fields.
 */
using System.Collections.Generic;
using CALVAREN.Common;

namespace CALVAREN.Definition.Structures
{
    [Implement("CALVAREN.Internal.Implementation.MasterFile", "CALVAREN.Internal")]
    public interface IMasterFile : IMasterFileBase
    {
        string RelationTableName { get; set; }
        List<IRelatedMasterFile> RelatedMasterFiles { get; set; }
        List<IFlexiGroup> FlexiGroups { get; set; }
        IEnumerable<string> RelationKeyColumns { get; set; }
        bool ContainAddress { get; set; }
        bool ContainDocArchive { get; set; }
        bool ContainFlexiGroups { get; set; }
        string Description { get; }
        string DescriptionField { get; set; }

        bool MasterFileAcceptRelations();
        /// <summary>
        /// Writes a new id (from autonumbering) to the key fields of the record and its related rows.
        /// </summary>
        void SetNewId(string newId);
        /// <summary>
        /// Takes the definition to compare this record against.
        /// </summary>
        void ValidateMandatoryRelatedMasterFilesExist(IMasterFile definition);
        void ValidateGeneralAddressIsSet();
        void ValidateMandatoryRelationsAreSet();
        void ValidateDirectMandatoryRelation();
        void ValidateMandatoryFlexiFieldsExist();
    }
}
