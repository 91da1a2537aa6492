/*
 * Imports PD register master files into PDRegisterEntity rows and runs three relation services for
 * each record, with special handling for aprpdrel rows. Records are matched by client and pd, and
 * MapToEntity copies fields into the entity through validated setters. BeforeSave moves the
 * aprpdrel rows out of the shared data carrier into a private carrier. After a successful save,
 * PostSave inserts the rows that are in insert state with direct SQL. BeforeSave must run before
 * PostSave in the same save, because the private carrier is the only state passed between them.
 */
using System.Linq;
using Agresso.Meta;
using Agresso.Foundation;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using CALVAREN.Service.Extensibility.Relationship;
using CALVAREN.Common;
using CALVAREN.Service.AgressoServices.PDRegister.Relation;
using Agresso.Interface.HRMS.Payroll;
using System.Runtime.InteropServices;


namespace CALVAREN.Service.AgressoServices.PDRegister
{
    /// <summary>
    /// The concrete service class for PDRegister.
    /// </summary>
#pragma warning disable AGRC028
    internal sealed class PdRegisterService : MasterFileImporter<IPDRegister, PDRegisterEntity>
#pragma warning restore AGRC028
    {
        /// <summary>
        /// Holds the aprpdrel rows taken from the shared data carrier in BeforeSave until PostSave
        /// inserts them; because it is cleared at the start of each save, rows from a failed save
        /// stay here only until the next one.
        /// </summary>
        private readonly DataCarrier pdRelCarrier = new DataCarrier();

        /// <summary>
        /// Initializes a new instance of the <see cref="PdRegisterService"/> class.
        /// </summary>
        /// <param name="context">The <see cref="CalvarenServiceContext"/> instance.</param>
        public PdRegisterService(CalvarenServiceContext context)
            : base(context)
        {
        }
        
        /// <summary>
        /// Creates the limit mapping relation service.
        /// </summary>
        private PdRegisterLimitMapping CreateLimitMapping()
        {
            // Each factory builds a new relation service over this service's context and the same
            // shared data carrier.
            return new PdRegisterLimitMapping(GetServiceContext(), GetDataCarrier());
        }

        /// <summary>
        /// Creates the PD rel. relation service.
        /// </summary>
        private PdRelSync CreatePdRelSync()
        {
            return new PdRelSync(GetServiceContext(), GetDataCarrier());
        }

        /// <summary>
        /// Creates the rule relation service.
        /// </summary>
        private PdRegisterRuleRelation CreateRuleRelation()
        {
            return new PdRegisterRuleRelation(GetServiceContext(), GetDataCarrier());
        }

        /// <inheritdoc />
        protected internal override bool BeforeSave()
        {
            // Clearing first drops rows left from an earlier save; the aprpdrel table is then
            // copied here and removed from the shared carrier, so the base save goes ahead without
            // those rows.
            pdRelCarrier.Clear();
            pdRelCarrier.Merge(GetDataCarrier(), "aprpdrel");
            GetDataCarrier().Clear("aprpdrel");

            return base.BeforeSave();
        }

        /// <inheritdoc />
        protected internal override bool PostSave(bool saveSucceeded)
        {
            // Row state for PD rel. entity are insert and the master file unlock event is raised after save procedure on the client.
            // In order to be able to work with data outside the transaction we need to execute the insert manually.
            if (saveSucceeded)
            {
                InsertPdRelRows(pdRelCarrier.GetEntities<PdrelEntity>().ToArray());
            }

            return base.PostSave(saveSucceeded);
        }

        #region Data processing

        /// <summary>
        /// Inserts PD rel. rows
        /// </summary>
        /// <param name="pdRelEntities">collection of PD rel. rows</param>
        private void InsertPdRelRows(PdrelEntity[] pdRelEntities)
        {
            // Only rows in insert state are written and rows in other states are skipped; an empty
            // array inserts nothing.
            var pdRelWithoutAccountEntities = from pdRelEntity in pdRelEntities
                                              where pdRelEntity.RowState == RowStateType.Insert
                                              select pdRelEntity;

            foreach (var pdRelEntity in pdRelWithoutAccountEntities)
            {
                // One parameterised INSERT is run per row through the current database context,
                // using the entity's values as they are.
                Sql sql = new Sql("INSERT INTO aprpdrel ");
                sql.Append(" (client, last_update, pd, pd_rel, user_id) ");
                sql.Append(" VALUES ");
                sql.Append(" (@client, @last_update, @pd, @pd_rel, @user_id)");
                sql["client"] = pdRelEntity.Client;
                sql["last_update"] = pdRelEntity.LastUpdate;
                sql["pd"] = pdRelEntity.Pd;
                sql["pd_rel"] = pdRelEntity.PdRel;
                sql["user_id"] = pdRelEntity.UserId;

                DatabaseContext.Current.Execute(sql);
            }
        }

        #endregion

        /// <inheritdoc />
        protected internal override void CallCustomRelationServices(IMasterFile masterFile, PDRegisterEntity pdRegisterEntity)
        {
            // The relation services run in this fixed order for each record, each on a newly
            // created instance.
            CreateLimitMapping().SetRelations(masterFile, pdRegisterEntity);
            CreatePdRelSync().SetRelations(masterFile, pdRegisterEntity);
            CreateRuleRelation().SetRelations(masterFile, pdRegisterEntity);
        }

        /// <inheritdoc />
        protected internal override EntityQuery GetSelectQuery()
        {
            EntityQuery query = new EntityQuery(typeof(PDRegisterEntity));
            query.AddFilter("client", GetClient());
            // Restricts the select to rows of the current client whose pd equals the id filter.
            query.AddFilter("pd", BinOpType.Equal, GetIdFilter());

            return query;
        }

        /// <inheritdoc />
        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, GetClient())
                .And()
                .AppendExpression("pd", TempTableOperator.Equal, masterFile.Id);
        }

        /// <inheritdoc />
        protected internal override void MapToEntity(IMasterFile masterFile, PDRegisterEntity entity)
        {
            base.MapToEntity(masterFile, entity);

            entity.Pd = masterFile.GetFieldValue<string>("Pd");
            // The pd key is validated only when the record is inserted; for other operations it is
            // assigned without validation.
            if (masterFile.Operation == Operation.Insert)
            {
                ValidateField(entity, masterFile, "pd", masterFile.GetFieldDisplayName("Pd"));
            }
            SetAndValidateIfValueIsDifferent(entity, masterFile, "PdType", "pd_type");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "Account", "account");

            // Maps four dimension fields for each index from 1 to 7, 28 calls in all; for i = 3
            // the pairs are Dim3Flag/dim_3_flag, Dim3/dim_3, Dim3Flag2/dim_3_flag2 and
            // Dim32/dim_32.
            for (int i = 1; i <= 7; i++)
            {
                SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}Flag", $"dim_{i}_flag");
                SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}", $"dim_{i}");
                SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}Flag2", $"dim_{i}_flag2");
                SetAndValidateIfValueIsDifferent(entity, masterFile, $"Dim{i}2", $"dim_{i}2");
            }

            SetAndValidateIfValueIsDifferent(entity, masterFile, "TaxCode", "tax_code");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "TaxSystem", "tax_system");
            SetAndValidateIfValueIsDifferent(entity, masterFile, "SupplierId", "supplier_id");

            // Runs only after all the explicitly mapped fields have been set.
            MapEntityFromMasterFile(entity, masterFile);
        }
    }
}
