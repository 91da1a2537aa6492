/*
 * Loads and maps employment rows for personnel resources. Before parsing, every master file is
 * forced to Update. The select query fetches personnel for all incoming ResourceIds at once.
 * GetRow then looks up the personnel entity for the current master file and caches it in
 * _personnel, and GetNewRow and MapToEntity read that cached entity, so GetRow has to run first.
 * For newly added rows, MapToEntity applies default relations and tags them with
 * original_sequence_ref so that PersonnelEmploymentRelationService can find them again. Every
 * mapped row then resynchronises the personnel's part-time percentage.
 */
using Agresso.Foundation.Queries;
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.HRMS.Payroll;
using Agresso.Interface.HRMS.Personnel;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using ObjectFactory = Agresso.Foundation.ObjectFactory;

namespace CALVAREN.Service.AgressoServices.PersonnelEmployment
{
    /*DocUid="bfe3b68e-9d3e-4323-8561-f552170aa622"*/
    internal sealed class PersonnelEmploymentService : BaseMasterFileService<IPersonnel, EmploymentEntity>
    {
        /// <summary>
        /// This holds the personnel entity for the current master file; it is overwritten on each
        /// GetRow call.
        /// </summary>
        private PersonnelEntity _personnel;
        /// <summary>
        /// The handler is created on first use, which happens only when MapToEntity processes an
        /// added row.
        /// </summary>
        private readonly Lazy<IEmploymentRelValueHandler> _employmentRelValueHandler =
            ObjectFactory.CreateInstanceLazy<IEmploymentRelValueHandler>();

        private IEmploymentRelValueHandler GetEmploymentRelValueHandler() => _employmentRelValueHandler.Value;
        private PersonnelEntity GetPersonnelEntity() => _personnel;
        private void SetPersonnelEntity(PersonnelEntity pepers) => _personnel = pepers;
        public PersonnelEmploymentService(CalvarenServiceContext ctx) : base(ctx)
        {
        }

        /// <summary>
        /// Because the property is expression-bodied, each read builds a new relation service over
        /// the same context and data carrier.
        /// </summary>
        protected internal override IRelationService RelationService => new PersonnelEmploymentRelationService(Ctx, CalvarenDataCarrier);

        protected override bool HasAutoNumbering => false; 

        protected internal override bool BeforeStartParsing()
        {

            foreach (IMasterFile masterFile in Ctx.MasterFiles)
            {
                // Set all MasterFiles as update no matter if it was selected on post or get (will always be updated because of relations stuff in Agresso)
                masterFile.Operation = Common.Operation.Update;
            }
            return base.BeforeStartParsing();
        }

        protected internal override EntityQuery GetSelectQuery()
        {
            // Single quotes inside an id are doubled, and a null id joins as an empty string; for
            // example, ids A1, O'B and null give ('A1','O''B','').
            string resourceIds = $"('" +
                string.Join("','", Ctx.MasterFiles.Select(x => x.GetFieldValue<string>("ResourceId")?.Replace("'", "''"))) + "')";
            var query = new EntityQuery(typeof(PersonnelEntity));
            query.AddFilter("client", Ctx.Client);
            query.AddFilter("resource_id", BinOpType.In, resourceIds);
            return query;
        }

        protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
        {
            // Rows are matched on client and the master file's SequenceRef, which is read as a
            // string.
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equals, Ctx.Client)
                .And().AppendExpression("sequence_ref", TempTableOperator.Equals, masterFile.GetFieldValue<string>("SequenceRef"));
        }

        protected internal override IRow GetRow(IMasterFile masterFile)
        {
            // The personnel entity found here is cached for GetNewRow, which passes it to AddRow,
            // and for the part-time sync at the end of MapToEntity.
            SetPersonnelEntity(CalvarenDataCarrier.SelectOne<PersonnelEntity>($"resource_id = '{CurrentMasterFile.GetFieldValue<string>("ResourceId")?.Replace("'", "''")}'"));
            return base.GetRow(masterFile);
        }

        protected internal override IRow GetNewRow()
        {
            // MapToEntity reads RowAdded to decide whether default relations should be applied.
            RowAdded = true;
            return UseCase.AddRow(this.Client, CalvarenDataCarrier, Definition.TableName, GetPersonnelEntity());
        }

        protected internal override void MapToEntity(IMasterFile masterFile, EmploymentEntity employmentEntity)
        {

            // Entity have to be set to maybe be able to set employment rel values 
            employmentEntity.ResourceId = masterFile.GetFieldValue<string>("ResourceId");

            SetAndValidateIfValueIsDifferent(employmentEntity, masterFile, "PostId", "post_id");

            // SequenceRef and BflagExclude are excluded from the generic mapping; BflagExclude is
            // assigned only when the field is present.
            MapEntityFromMasterFile(employmentEntity, masterFile, new[] { "SequenceRef", "BflagExclude" });
            if (masterFile.FieldExists("BflagExclude", true))
                employmentEntity.BflagExclude = masterFile.GetFieldValue<bool>("BflagExclude");

            SetAndValidateIfValueIsDifferent(employmentEntity, masterFile, "DateFrom", "date_from");
            SetAndValidateIfValueIsDifferent(employmentEntity, masterFile, "DateFrom", "date_from");
            SetAndValidateIfValueIsDifferent(employmentEntity, masterFile, "DateTo", "date_to");

            if (RowAdded) //New post, set defualt relations
            {
                string sequenceRef = masterFile.GetFieldValue<string>("SequenceRef");
                GetEmploymentRelValueHandler().ApplyDefaultRelations(employmentEntity);

                //Check and create temporary column used to update multiple sequence refs in the table aprposrelvalue for post. 
                if (!CalvarenDataCarrier.ContainsColumn("aprresourcepost", "original_sequence_ref"))
                {
                    CalvarenDataCarrier.GetTable<EmploymentEntity>().AddColumn("original_sequence_ref", typeof(string));
                }
                if (!CalvarenDataCarrier.ContainsColumn("aprposrelvalue", "original_sequence_ref"))
                {
                    CalvarenDataCarrier.GetTable<EmploymentRelValueEntity>().AddColumn("original_sequence_ref", typeof(string));
                }
                employmentEntity["original_sequence_ref"] = sequenceRef;

                // Each default relation gets the employment's dates and a SequenceNo that counts
                // up from 1; for example, three relations get 1, 2 and 3, along with the
                // original_sequence_ref tag that the relation service matches for created parents.
                for (int i = 0; i < employmentEntity.Details<EmploymentRelValueEntity>().Count; i++)
                {
                    employmentEntity.Details<EmploymentRelValueEntity>()[i].DateTo = employmentEntity.DateTo;
                    employmentEntity.Details<EmploymentRelValueEntity>()[i].DateFrom = employmentEntity.DateFrom;
                    employmentEntity.Details<EmploymentRelValueEntity>()[i].SequenceNo = i + 1;
                    employmentEntity.Details<EmploymentRelValueEntity>()[i]["original_sequence_ref"] = sequenceRef;
                }
            }
            // This runs for every mapped row, new or existing, and uses today's date.
            UseCase.SyncParttimePctFromEmployments(GetPersonnelEntity(), TDate.Today);
        }
    }
}
