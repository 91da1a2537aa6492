/*
 * Saves relation values for attribute master files. Existing rows are loaded once into a
 * unit-of-work carrier. Each related line whose master-file name contains "_Relation" is matched
 * by position to an existing row or becomes a new row, and the whole carrier is saved in one call.
 * SaveRelations drives the flow, and SeedDatabase must run before CreateOrGetMatchingAttributeRel
 * because that method reads the carrier. The SuppressSetModified, SkipValidation and ValueChanged
 * flags are reset per line and then decide whether the row is saved as added or modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

/// <summary>
/// Business logic for RelationPerAttribute Act
/// </summary>
internal sealed class RelationValueSync
    : MasterFileEntityAdapter<IRelationPerAttribute, RelValueEntity>, AssetBookSaverBase
{
    private IAttributeValueMasterFile _attributeValueMasterFile;

    private DataCarrier _unitOfWorkData;

    private IRelationPerAttribute _relationMasterFile;

    /// <summary>
    /// Cache of matching relation rows per filter expression (client, attribute value and related
    /// attribute id), sorted by DateFrom then RelValue; it is filled on first lookup and reused for
    /// later lines with the same key.
    /// </summary>
    private readonly Dictionary<string, List<RelValueEntity>> _allRelWithSameValue
        = new Dictionary<string, List<RelValueEntity>>();

    public RelationValueSync(CalvarenServiceContext context)
        : base(context)
    {
    }

    #region AssetBookSaverBase member

    public void SetRelations(IMasterFile pMasterFileLines, EntityBase entityBase)
    {
    }

    public void RetrieveValues(IMasterFile pMasterFileLines)
    {
    }

    public void RetrieveValues(string[] keys)
    {
    }

    #endregion

    internal void SaveRelations(IMasterFile pMasterFileLine)
    {
        this.SetMasterFile(pMasterFileLine);

        // The attribute id is set before SeedDatabase, which filters the loaded rows on the same
        // id.
        this.RelationMasterFile.SetAttribute(this.GetMasterFileAttributeId());

        this.SeedDatabase();

        foreach (IRelatedMasterFile relLine in pMasterFileLine.RelatedMasterFiles.Where(
                     x => x.MasterFileName.Contains("_Relation")))

        {
            // Flags are cleared for each line because matching and mapping set them per row, and
            // the state choice below reads them.
            this.SuppressSetModified = false;
            this.ValueChanged = false;
            this.SkipValidation = false;

            try
            {
                var relEntity = this.CreateOrGetMatchingAttributeRel(relLine);

                this.MapAndAnalysis(relLine, relEntity);
                // Changes are accepted first, so the explicit state set below is the last one
                // applied: new rows become added, and reused rows become modified only when a
                // value changed.
                relEntity.AcceptChanges();

                if (this.SuppressSetModified)
                {
                    relEntity.Attach();
                    relEntity.SetAdded();
                }
                else if (this.SkipValidation && this.ValueChanged)
                {
                    relEntity.SetModified();
                    relEntity.IsPersisted = true;
                }
            }
            catch (Exception ex)
            {
                // The line id is attached to the error so it can be traced to the failing line;
                // processing stops at the first line that fails.
                throw new IdMessageException(relLine.Id, ex.Message);
            }
        }

        // If any error was recorded in the service context, nothing is saved.
        if (this.GetServiceContext().HasErrors())
        {
            return;
        }

        try
        {
            if (!this.RelationMasterFile.Save(this.GetServiceContext().Client, this._unitOfWorkData))
            {
                throw new Exception(this.GetServiceContext().ExtractErrors(this._unitOfWorkData));
            }
        }
        catch (Exception e)
        {
            // A false result from Save is turned into an exception carrying the extracted errors,
            // which is recorded in the context and rethrown.
            this.GetServiceContext().AddError(e);
            throw;
        }
    }

    /// <summary>
    /// Load the existing relation values of the master files into the unit of work data
    /// </summary>
    private void SeedDatabase()
    {
        var query = new EntityQuery(typeof(AttributeValueRelationEntity));
        query.AddFilter("client", this.GetServiceContext().Client);
        query.AddFilter("attribute_id", BinOpType.Equal, this.GetMasterFileAttributeId());
        query.AddFilter("dim_value", BinOpType.In, this.GetMasterValuesInList());

        this._unitOfWorkData = this.RelationMasterFile.GetEmpty(this.GetServiceContext().Client);
        // The primary key is switched off while loading so rows sharing a rel_id can be read in;
        // duplicates are removed before it is switched back on.
        this._unitOfWorkData.PrimaryKeyOff();
        this._unitOfWorkData =
            this.AttributeValueMasterFile.Select(this.GetServiceContext().Client, query, this._unitOfWorkData);

        foreach (var group in this._unitOfWorkData.GetRows("aglrelvalue")
                                                  .GroupBy(x => x.GetValue("rel_id")))
        {
            // Some old data contains multiple rows with same Id. Should be filtered out
            var duplicate = group.ToList();
            // Starting at index 1 keeps the first row of each rel_id group; for example, three
            // rows with the same rel_id lose the second and third.
            for (var i = 1; i < duplicate.Count; i++)
            {
                duplicate[i].Remove();
            }
        }

        this._unitOfWorkData.PrimaryKeyOn();
    }

    /// <summary>
    /// Keep rows that already exist in RelTable (valid for both primary key and no primary key)
    /// With no primary key we can make a entity row to act as primary for all existing values in the same
    /// dimension and attribute
    /// We avoid single query from DB because we need to create new row even if it doesn't exist in DB
    /// </summary>
    /// <param name="relationMasterFileLine"></param>
    /// <returns></returns>
    private RelValueEntity CreateOrGetMatchingAttributeRel(IRelatedMasterFile relationMasterFileLine)
    {
        // Relation row for the parent value, used as the template passed to AddRow when a new row
        // is created.
        var relRow = this._unitOfWorkData.SelectOne<AttributeValueRelationEntity>(
            new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, this.GetServiceContext().Client)
                .And()
                .AppendExpression("dim_value", TempTableOperator.Equal, relationMasterFileLine.ParentMasterFile.Id), false);

        // Filter on @AttValue + RelAttrId
        var unitOfWorkQuery =
            new TempTableQuery().AppendExpression("client", TempTableOperator.Equal, this.GetServiceContext().Client)
                                .And()
                                .AppendExpression("att_value", TempTableOperator.Equal,
                                                  relationMasterFileLine.ParentMasterFile.Id)
                                .And()
                                .AppendExpression("rel_attr_id", TempTableOperator.Equal, relationMasterFileLine.GetFieldValue<string>("RelAttrId"));

        if (!this._allRelWithSameValue.ContainsKey(unitOfWorkQuery.FilterExpression))
        {
            this._allRelWithSameValue.Add(unitOfWorkQuery.FilterExpression,
                                          this._unitOfWorkData.SelectEntities<RelValueEntity>(unitOfWorkQuery, false)
                                              .OrderBy(x => x.DateFrom).ThenBy(x => x.RelValue).ToList());
        }

        // LineNo is a zero-based position in the sorted cached list: with two cached rows, LineNo
        // 0 or 1 reuses an existing row, while LineNo 2 or more finds none and a new row is made.
        var lineNo = relationMasterFileLine.GetFieldValue<int>("LineNo");
        var entity =
            this._allRelWithSameValue[unitOfWorkQuery.FilterExpression].Count <= lineNo
                ? null
                : this._allRelWithSameValue[unitOfWorkQuery.FilterExpression][lineNo];

        // An Insert operation always creates a new row with a fresh RelId, even when a row exists
        // at that position; reusing a row sets SkipValidation instead.
        if (entity == null || relationMasterFileLine.Operation == Operation.Insert)
        {
            this.SuppressSetModified = true;

            entity = new RelValueEntity(this.RelationMasterFile.AddRow(this.GetServiceContext().Client, this._unitOfWorkData,
                                                                       "aglrelvalue", relRow))
            {
                RelId = Guid.NewGuid(),
            };
        }
        else
        {
            this.SkipValidation = true;
        }

        return entity;
    }

    /// <summary>
    /// Insert values into the attribute relation entity
    /// </summary>
    /// <param name="relationMasterFileLine">Masterfile line that contain new data</param>
    /// <param name="entity">Associated attribute relationentity</param>
    private void MapAndAnalysis(IRelatedMasterFile relationMasterFileLine, RelValueEntity entity)
    {
        // LineNo is only used to pick the row, so it is removed from the line before the generic
        // mapping runs.
        this.RemoveField(relationMasterFileLine, "LineNo", false);

        entity.Client = this.GetServiceContext().Client;
        entity.AttValue = relationMasterFileLine.ParentMasterFile.Id;
        entity.RelAttrId = relationMasterFileLine.GetFieldValue<string>("RelAttrId");
        entity.AttributeId = relationMasterFileLine.ParentMasterFile.AttributeId;
        entity.DateFrom = TDate.Min;
        entity.DateTo = TDate.Max;

        // Defaults apply only to new rows whose line lacks the field: Percentage becomes 100 and
        // Value1 becomes 0, while existing rows keep their stored values.
        if (!relationMasterFileLine.FieldExists("Percentage", true))
        {
            if (this.SuppressSetModified)
            {
                entity.Percentage = 100.0;
            }
        }

        if (!relationMasterFileLine.FieldExists("Value1", true))
        {
            if (this.SuppressSetModified)
            {
                entity.Value1 = 0.0;
            }
        }

        this.MapEntityFromMasterFile(entity, relationMasterFileLine);
    }

    /// <summary>
    /// Get or create a relationmasterfile
    /// </summary>
    /// <returns></returns>
    private IRelationPerAttribute RelationMasterFile
    {
        get
        {
            // Created on first access and reused afterwards; AttributeValueMasterFile below
            // follows the same pattern.
            if (ValueUtil.IsNull(this._relationMasterFile))
            {
                this._relationMasterFile = ObjectFactory.CreateInstance<IRelationPerAttribute>();
            }

            return this._relationMasterFile;
        }
    }

    /// <summary>
    /// Get or create an attributevaluemasterfile
    /// </summary>
    /// <returns></returns>
    private IAttributeValueMasterFile AttributeValueMasterFile
    {
        get { return this._attributeValueMasterFile ?? (this._attributeValueMasterFile = ObjectFactory.CreateInstance<IAttributeValueMasterFile>()); }
    }

    /// <summary>
    /// Create the filter to use in @Select from relationmetadata
    /// Concat the list of keys, delimiter with ','
    /// </summary>
    /// <returns>String with the keys delimited with ','</returns>
    private string GetMasterValuesInList()
    {
        // Builds an IN list with single quotes doubled: ids A and O'B give ('A','O''B'), and a
        // null id becomes an empty entry because string.Join writes null as empty.
        const string LEFT_PAREN = "('";
        const string DELIMITER = "','";
        const string RIGHT_PAREN = "')";

        return LEFT_PAREN +
               string.Join(DELIMITER, this.GetServiceContext().MasterFiles.Select(x => x.Id == null ? null : x.Id.Replace("'", "''"))) +
               RIGHT_PAREN;
    }
}
