using Agresso.Foundation;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using System;


namespace CALVAREN.Service.AgressoServices.Personnel
{
    /// <summary>
    /// This class handles the Master Knowledge for Personnel Contacts, <see cref="IRelatives"/>.
    /// It exposes entry points to implement PopulateMasterKnowledgeCollection and MapSingleRelationToRow in other Services for the Master Knowlege Framework.
    /// It also exposes entry points to make Personnel Contact comment on Inserted and Updated.
    /// </summary>
    internal sealed class PersonnelContactService : BaseMultipleRelationService<IRelatives, RelativesEntity>
    {
        internal PersonnelContactService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region Properties and variables

        /// <summary>
        /// The related master file name. 
        /// Defines the master file of the related Service.
        /// </summary>
        protected override string RelatedMasterFileName => "Contact";

        /// <summary>
        /// The currentContactId. This variable is used to store the last number from autonumber in aagiddetail.
        /// This value is used to find the <c>"Related To id"</c> to new <c>"Contacts"</c> on new and existing <c>"Setup Related To Id"</c> that doesn't actually have an existing Contact.
        /// </summary>
        internal int NextNo
        {
            get
            {
                if (currentContactId < 0)
                {
                    // The counter is loaded from the autonumber table only on first use, while the
                    // field is still negative, and the result is cached for later reads.
                    currentContactId = GetLatestContactId();
                }
                return currentContactId;
            }
            set => currentContactId = value;
        }
        /// <summary>
        /// The field is static, so every instance of this service shares one counter; -1 marks it
        /// as not yet loaded.
        /// </summary>
        private static int currentContactId = -1;
        #endregion

        #region Methods

        /// <summary>
        /// Assebling a query that retrieves Contacts under the parent Personnel.
        /// </summary>
        /// <param name="masterFile">Current master file in the generic master knowledge.</param>
        /// <returns>a <see cref="TempTableQuery"/> object in which its values determine the top of the query.</returns>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client).And()
                .AppendExpression("resource_id", TempTableOperator.Equals, masterFile.ParentMasterFile.Id).And()
                .AppendExpression("name", TempTableOperator.Equals, masterFile.GetFieldValue<string>("Name"));
        }

        /// <summary>
        /// This method retrieves the latest number used to create a contact in Personnel->Contacts.
        /// </summary>
        /// <returns>a integer value of the latest contact id.</returns>
        internal int GetLatestContactId()
        {
            string autoNumberValue = "";
            Sql sql = new Sql("  SELECT next_no FROM aagiddetail");
            sql.Append(" WHERE");
            sql.Append("        attribute_id = 'C21' AND ");
            sql.Append("        client = @client");
            sql["client"] = Ctx.Client;
            // If the query returns no row, autoNumberValue stays empty and the method returns 0.
            DatabaseContext.Current.ReadValue(sql, ref autoNumberValue);
            if (!string.IsNullOrEmpty(autoNumberValue))
            {
                // A non-numeric next_no makes int.Parse throw, which stops the mapping.
                return int.Parse(autoNumberValue);
            }

            return 0;
        }

        /// <summary>
        /// This method updates the <c>"aagiddetail"</c> table, where autonumbering is stored.
        /// <c>"UpdateLastContactIdAutonumber"</c>Sets <c>"next_no"</c> to the latest contact id. 
        /// </summary>
        internal void UpdateLastContactIdAutonumber()
        {
            Sql sql = new Sql(@"  UPDATE aagiddetail SET");
            sql.Append("        next_no = @next_no");
            sql.Append(" WHERE");
            sql.Append("        attribute_id = 'C21' AND ");
            sql.Append("        client = @client");
            sql["client"] = Ctx.Client;
            // Reading NextNo here loads the counter first if nothing has read it yet, so the
            // stored value is never the -1 marker.
            sql["next_no"] = NextNo;
            DatabaseContext.Current.Execute(sql);
        }

        /// <summary>
        /// This method is used to map <see cref="IRelatives"/> from the CALVAREN framework's current master file
        /// to the Agresso entity <see cref="RelativesEntity"/>.
        /// </summary>
        /// <param name="masterFile">The CALVAREN framework's current master file <see cref="IRelatives"/></param>
        /// <param name="entity">The Agresso entity <see cref="RelativesEntity"/> to map to mapped to.</param>
        protected override void MapToRelatedEntity(IRelatedMasterFile masterFile, RelativesEntity entity)
        {
            int contactId = default;
            entity.ResourceId = masterFile.ParentMasterFile.Id;
            entity.Name = masterFile.GetFieldValue<string>("Name");

            // Only new rows take a number. An existing contact keeps its res_contact, and the
            // counter is left unchanged.
            if (RowAdded)
            {
                // The current counter value becomes the contact number and the counter moves on by
                // one. For example, with a counter of 57 the contact gets "57" and the next new
                // contact gets 58.
                entity.ResContact = (contactId = NextNo).ToString();
                // The counter is only advanced in memory; the new value reaches aagiddetail only
                // when UpdateLastContactIdAutonumber runs.
                NextNo = contactId + 1;
            }

            base.MapToRelatedEntity(masterFile, entity);

            // This step runs after the base mapping so that it sees the imported flags. A contact
            // with none of the three roles is stored as a relative.
            if (!entity.IsRelative && !entity.IsEmergencyContact && !entity.IsBeneficiary)
                entity.IsRelative = true;

            // The combined flag is derived from the checkboxes, so it must run after every flag,
            // including the default above, is set.
            entity.SetBFlagFromCheckBoxes();
        }

        private string GetNextContactIdFromRelatives()
        {
            var sql = new Sql("SELECT MAX(res_contact) FROM apsrelatives WHERE client = @client");
            sql["client"] = Ctx.Client;
            // The result is the highest existing res_contact plus one. It throws if the value
            // cannot be parsed as an integer.
            return (int.Parse(DatabaseContext.Current.ReadValue(sql).GetString()) + 1).ToString();
        }

        /// <summary>
        /// This method creates a new row in the CALVAREN datacarrier using <b>UseCase</b>.
        /// </summary>
        /// <param name="entity">a new <see cref="RelativesEntity"/> object if the entity being created doesn't exist.</param>
        /// <returns>An <see cref="IRow"/> object.</returns>
        protected override IRow UseCaseAddRow(EntityBase entity)
        {
            return UseCase.AddRow(Ctx.Client, CalvarenDataCarrier, Definition.TableName);
        }
        #endregion
    }
}
