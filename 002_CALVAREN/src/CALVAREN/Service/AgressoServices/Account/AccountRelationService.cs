/*
 * Writes relation rows (aglrelvalue) for attribute values. The internal SetRelations first loads
 * the existing relations of every master file ID into one shared data carrier and drops rows with
 * a repeated rel_id. For each related file whose name contains "_Relation", it then reuses the
 * existing row at the record's LineNo or adds a new one, maps the values, and marks the row's
 * state. At the end it saves the carrier in one call if the context has no errors. The carrier,
 * the per-filter relation cache and the three Row flags are instance state shared by these steps,
 * so LoadAccountRelation must run before any record is processed.
 */
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.Base;
using CALVAREN.Service.Base.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Service.AgressoServices.Account
{
    internal sealed class AccountRelationService : BaseService<IRelationPerAttribute, RelValueEntity>, IRelationService
    {
        public AccountRelationService(CalvarenServiceContext serviceContext) : base(serviceContext)
        {
        }

        public void SetRelations(IMasterFile masterFile, EntityBase entity)
        {
        }

        public void RetrieveValues(IMasterFile masterFile)
        {
            
        }

        public void RetrieveValues(string[] ids)
        {
        }

        /// <summary>
        /// Any failure while processing a record is rethrown wrapped with that record's Id, which
        /// stops processing of the remaining records.
        /// </summary>
        internal void SetRelations(IMasterFile masterFile)
        {
            CurrentMasterFile = masterFile;
            NewUseCase.SetAttribute(AttributeId);

            // load existing relations for client+account
            LoadAccountRelation();

            // process records & map Entity values
            foreach (var fileDetail in masterFile.RelatedMasterFiles
                .Where(x => x.MasterFileName.Contains("_Relation")))
            {
                // reset flags
                RowAdded = false;
                RowModified = false;
                RowExists = false;
                
                try
                {
                    // retrieve or create new row if not exists
                    var relation = RetrieveOrCreateNewRelation(fileDetail);

                    // map Entity from IMasterFile
                    MapValues(fileDetail, relation);

                    // accept changes
                    relation.AcceptChanges();

                    // set row meta to new or modified
                    if (RowAdded)
                    {
                        relation.Attach();
                        relation.SetAdded();
                    }
                    else if (RowExists && RowModified)
                    {
                        relation.SetModified();
                        relation.IsPersisted = true;
                    }
                }
                catch (Exception ex)
                {
                    throw new CalvarenServiceException(fileDetail.Id, ex.Message);
                }
            }

            // save changes
            if (!Ctx.HasErrors())
            {
                try
                {
                    if (!NewUseCase.Save(Ctx.Client, _dataCarrier))
                    {
                        throw new Exception(Ctx.ExtractErrors(_dataCarrier));
                    }
                }
                catch (Exception ex)
                {
                    Ctx.AddError(ex);
                    throw;
                }
            }
        }

        // attribute dim only
        private void LoadAccountRelation()
        {
            // Loads the relations of the current client and attribute for all master file IDs in
            // one query.
            var query = new EntityQuery(typeof(AttributeValueRelationEntity));
            query.AddFilter("client", Ctx.Client);
            
            // filter by attribute
            query.AddFilter("attribute_id", BinOpType.EQUAL, AttributeId);
            
            query.AddFilter("dim_value", BinOpType.IN, GetMasterFileIDs());

            _dataCarrier = NewUseCase.GetEmpty(Ctx.Client);
            // Primary keys are off during the select so rows with repeated keys can load.
            // Afterwards, only the first row of each rel_id is kept: with three rows sharing a
            // rel_id, rows 1 and 2 are removed.
            _dataCarrier.PrimaryKeyOff();
            _dataCarrier = NewEntityUseCase.Select(Ctx.Client, query, _dataCarrier);

            // since non primary key is removed of rows
            // search for any duplicated rows and remove
            foreach (var rows in _dataCarrier.GetRows("aglrelvalue").GroupBy(x => x.GetValue("rel_id")))
            {
                // must remove any duplicate incase
                var rowList = rows.ToList();

                for (var i = 1; i < rowList.Count; i++)
                    rowList[i].Remove();
            }

            // turn primary key back on
            _dataCarrier.PrimaryKeyOn();
        }

        /// <summary>
        /// latestRow, the first relation found for the parent ID, is the template passed to AddRow
        /// for new rows. Existing rows for the parent and RelAttrId are sorted by DateFrom, then
        /// RelValue, and cached under the filter text, so later records with the same pair reuse
        /// the same list.
        /// </summary>
        private RelValueEntity RetrieveOrCreateNewRelation(IRelatedMasterFile fileDetail)
        {
            // retrieve latest row
            var filter = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.EQUAL, Ctx.Client)
                .And()
                .AppendExpression("dim_value", TempTableOperator.EQUAL,
                    fileDetail.ParentMasterFile.Id);
            
            var latestRow = _dataCarrier.SelectOne<AttributeValueRelationEntity>(filter);

            // retrieve existing in agresso database
            filter = new TempTableQuery()
                .AppendExpression("client", TempTableOperator.EQUAL, Ctx.Client)
                .And()
                .AppendExpression("att_value", TempTableOperator.EQUAL,
                    fileDetail.ParentMasterFile.Id)
                .And()
                .AppendExpression("rel_attr_id", TempTableOperator.EQUAL, 
                    fileDetail.GetFieldValue<string>("RelAttrId"));

            if (!_relations.ContainsKey(filter.FilterExpression))
            {
                _relations.Add(filter.FilterExpression, _dataCarrier.SelectEntities<RelValueEntity>(filter).OrderBy(x => x.DateFrom)
                    .ThenBy(x => x.RelValue).ToList());
            }
            //Take only as many rows as lines in file
            var lineNo = fileDetail.GetFieldValue<int>("LineNo");
            var relValue = _relations[filter.FilterExpression].Count > lineNo ? _relations[filter.FilterExpression][lineNo] : null;

            // check if row not exists or delta load
            if (relValue == null || fileDetail.Operation == Operation.Insert)
            {
                // new record
                RowAdded = true;
                // Each new row gets a fresh Guid as RelId.
                relValue = new RelValueEntity(
                    NewUseCase.AddRow(
                        Ctx.Client, 
                        _dataCarrier,
                        "aglrelvalue",
                        latestRow))
                {
                    RelId = Guid.NewGuid()
                };
            }
            else
            {
                // row exists in database
                RowExists = true;
            }

            return relValue;
        }

        /// <summary>
        /// LineNo is removed before the generic mapping runs. Dates are set to the full TDate
        /// range.
        /// </summary>
        private void MapValues(IRelatedMasterFile fileDetail, RelValueEntity relation)
        {
            // map only required
            RemoveField(fileDetail, "LineNo");
            relation.Client = Ctx.Client;
            relation.AttValue = fileDetail.ParentMasterFile.Id;
            relation.RelAttrId = fileDetail.GetFieldValue<string>("RelAttrId");
            relation.AttributeId = fileDetail.ParentMasterFile.AttributeId;
            relation.DateFrom = TDate.Min;
            relation.DateTo = TDate.Max;

            // if file does not contain percentage, set to 100% by default
            if (!fileDetail.FieldExists("Percentage"))
            {
                // Defaults apply only to new rows, so existing rows keep their stored Percentage
                // and Value1 when the file omits those fields.
                if (RowAdded)
                    relation.Percentage = 100;
            }

            // if file does not contain Value1, set to 0 by default
            if (!fileDetail.FieldExists("Value1"))
            {
                if (RowAdded)
                    relation.Value1 = 0;
            }

            // map values
            MapEntityFromMasterFile(relation, fileDetail);
        }

        /// <summary>
        /// Created through ObjectFactory on first access and reused after that; NewEntityUseCase
        /// works the same way.
        /// </summary>
        private IRelationPerAttribute NewUseCase =>
            (_newUseCase ?? (_newUseCase = ValueUtil.IsNull(_newUseCase)
                ? ObjectFactory.CreateInstance<IRelationPerAttribute>()
                : _newUseCase));
        private IAttributeValueMasterFile NewEntityUseCase =>
            (_newEntityUseCase ?? (_newEntityUseCase = ValueUtil.IsNull(_newEntityUseCase)
                ? ObjectFactory.CreateInstance<IAttributeValueMasterFile>()
                : _newEntityUseCase));

        private IAttributeValueMasterFile _newEntityUseCase;
        private DataCarrier _dataCarrier;
        private IRelationPerAttribute _newUseCase;
        /// <summary>
        /// Keyed by the filter expression text. It is kept for the lifetime of this service
        /// instance, so entries are never reloaded.
        /// </summary>
        private readonly Dictionary<string, List<RelValueEntity>> _relations = new Dictionary<string, List<RelValueEntity>>();

        /// <summary>
        /// Builds the text of an SQL IN list and doubles any single quote inside an ID. For
        /// example, IDs A1 and O'K become ('A1','O''K').
        /// </summary>
        private string GetMasterFileIDs()
        {
            const string quotationStart = "('";
            const string delimiter = "','"; // this will be constructed as 'quotationStart + (delimiter + record_attributeValueFilter)(loops) + quotationStart'
            return quotationStart + string.Join(delimiter, Ctx.MasterFiles.Select(x => x.Id?.Replace("'", "''"))) + "')";
        }
    }
}
