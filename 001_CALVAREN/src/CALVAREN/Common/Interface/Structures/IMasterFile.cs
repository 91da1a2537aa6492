/*
 * Describes a full master file: the base members plus related master files, flexi groups, a
 * relation table with its key columns, compatible versions, flags for address, document archive
 * and flexi group content, and validation of mandatory relations, flexi fields and the general
 * address.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.Interface.Structures
{
    [CALVARENComponent("CALVAREN.Internal.Implementation.MasterFile", "CALVAREN.Internal")]
    public interface IMasterFile : IMasterFileBase
    {
        string RelationTableName { get; set; }
        List<IRelatedMasterFile> RelatedMasterFiles { get; set; }
        List<IFlexiGroup> FlexiGroups { get; set; }

        IEnumerable<Version> CompatibleVersions { get; set; }

        IEnumerable<string> RelationKeyColumns { get; set; }

        bool ContainAddress { get; set; }

        bool ContainDocArchive { get; set; }
        bool ContainFlexiGroups { get; set; }

        string Description { get; }

        string DescriptionField { get; set; }

        bool MasterFileAcceptRelations();
        /// <summary>
        /// Takes a second IMasterFile as the definition to check the mandatory related master files
        /// against.
        /// </summary>
        void ValidateMandatoryRelatedMasterFilesExist(IMasterFile definition);
        void ValidateGeneralAddressIsSet();
        void ValidateMandatoryRelationsAreSet();
        void ValidateDirectMandatoryRelation();
        void ValidateMandatoryFlexiFieldsExist();
    }
}
