/*
 * Extends a master file manager from the Fundamentals module, named through the Dll and Instance
 * overrides, so that new attribute values can be numbered from a series. CreateStructure and
 * OnGetNew add the number-series structure and an id header row when the attribute has a series.
 * OnSave locks the header's series around the base save and unlocks it on an exception or a failed
 * save. BeforeSave gives each added value a generated id, copies that id into the flexi field,
 * address and relation rows, and keeps the original values of self-referencing relations. The
 * attribute id and the concurrency flag are read from and written to the wrapped manager by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base;

using Agresso.Foundation;
using Agresso.Interface.CoreServices;
using Agresso.Interface.Fundamentals;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.Fundamentals.FlexiFields;
using Agresso.Meta;
using Agresso.Types;

namespace CALVAREN.Service.AgressoServices.Attribute.Custom
{
/// <summary>
/// The class attribute names the relation value handler interface and its assembly.
/// </summary>
[Agresso.Module.Fundamentals.Attributes.RelValueHandlerAttribute("Agresso.Interface.Fundamentals.Attributes.IRelationValueHandler", "Agresso.Interface.Fundamentals")]
internal sealed class CustomAttributeManager : CALVAREN.Service.AgressoServices.Base.CustomMasterFileManagerBase
{
    /// <summary>
    /// The lazy delegate runs on first use, so the managed entity's table name and the current
    /// request's menu id are read then, not when the object is built.
    /// </summary>
    private readonly System.Lazy<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator> _autoNumGen;
    /// <summary>
    /// The generator is set up with "dim_value", the managed table name and the menu id. The
    /// constructor chains to the string constructor with the attribute id "AS".
    /// </summary>
    public CustomAttributeManager()
      : this("AS")
    {
       this._autoNumGen = new System.Lazy<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>((System.Func<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>) (() =>
        {
          Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator service = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>();
          service.Init("dim_value", this.ManagedEntity.TableName, Agresso.Foundation.AppContext.Request.MenuId);
          return service;
        }));
    }
    /// <summary>
    /// A field initializer, so it runs before either constructor body; the flexi field service is
    /// created with no constructor arguments.
    /// </summary>
    private readonly System.Lazy<Agresso.Interface.Fundamentals.FlexiFields.IFlexiFieldGeneric> _flexiFieldGeneric = Agresso.Foundation.ObjectFactory.CreateInstanceLazy<Agresso.Interface.Fundamentals.FlexiFields.IFlexiFieldGeneric>((object[]) Array.Empty<object>());

    /// <summary>
    /// Writes the id by reflection into the wrapped manager's private "_attributeId" field instead
    /// of keeping a copy in this class.
    /// </summary>
    public CustomAttributeManager(string attributeId)
    {
        this.GetOriginalManagerField("_attributeId").SetValue((object)this.OriginalManager, (object)attributeId);
        this._autoNumGen = new System.Lazy<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>((System.Func<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>) (() =>
        {
          Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator service = Agresso.Foundation.ObjectFactory.CreateInstance<Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator>();
          service.Init("dim_value", this.ManagedEntity.TableName, Agresso.Foundation.AppContext.Request.MenuId);
          return service;
        }));
    }

    /// <summary>
    /// The first read runs the lazy factory, which creates the generator and calls its Init.
    /// </summary>
    private Agresso.Interface.Fundamentals.Attributes.IAutoNumberGenerator AutoNumGenerator
    {
      get
      {
        return this._autoNumGen.Value;
      }
    }

    private Agresso.Interface.Fundamentals.FlexiFields.IFlexiFieldGeneric FlexiFieldGeneric
    {
      get
      {
        return this._flexiFieldGeneric.Value;
      }
    }

    internal override string Dll
    {
      get
      {
        return "Agresso.Module.Fundamentals.dll";
      }
    }

    internal override string Instance
    {
      get
      {
        return "Agresso.Module.Fundamentals.Attributes.AttributeValueMasterFileManager";
      }
    }

    /// <summary>
    /// Builds a new TAttId from the context client and the attribute id on every read, so a later
    /// SetAttributeId is picked up.
    /// </summary>
    private Agresso.Types.TAttId AttrId
    {
      get
      {
        return new Agresso.Types.TAttId(this.Ctx.Client, this.AttributeId);
      }
    }

    /// <summary>
    /// Takes the flexi groups of every master file in the context and groups them by name, so each
    /// name is mapped to its flexi table only once. For example, two master files that both have
    /// group "ADDR" give one table name. ToArray evaluates the mapping when the property is read.
    /// </summary>
    private IEnumerable<string> TableNames
    {
      get
      {
        return Enumerable.Select<IGrouping<string, IFlexiGroup>, string>(Enumerable.GroupBy<IFlexiGroup, string>(Enumerable.SelectMany<IMasterFile, IFlexiGroup>((IEnumerable<IMasterFile>) this.Ctx.MasterFiles, (Func<IMasterFile, IEnumerable<IFlexiGroup>>) (mf => (IEnumerable<IFlexiGroup>) mf.FlexiGroups)), (Func<IFlexiGroup, string>) (fg => fg.FlexiGroupName)), (Func<IGrouping<string, IFlexiGroup>, string>) (g => this.FlexiFieldGeneric.GetFlexiTableName(g.Key))).ToArray<string>();
      }
    }

    /// <summary>
    /// Uses the same reflection write as the constructor, so one instance can be moved to another
    /// attribute after it is built.
    /// </summary>
    public void SetAttributeId(string attributeId)
    {
      this.GetOriginalManagerField("_attributeId").SetValue((object)this.OriginalManager, (object)attributeId);
    }

    /// <summary>
    /// The cast throws if the wrapped property returns null or a value that is not a bool.
    /// </summary>
    internal bool GetUseOptimisticConcurrency()
    {
      return (bool) this.GetOriginalManagerPropertyValue("UseOptimisticConcurrency");
    }

    /// <summary>
    /// Writes the backing field directly rather than going through the property setter.
    /// </summary>
    internal void SetUseOptimisticConcurrency(bool value)
    {
      this.GetOriginalManagerField("_useOptimisticConcurrency").SetValue((object) this.OriginalManager, (object) value);
    }

    /// <summary>
    /// Series structure is added to the carrier before the base structure, and only when the
    /// attribute has a number series.
    /// </summary>
    public override DataCarrier CreateStructure(DataCarrier dc, IEntityDefinition definition)
    {
      if (this.IsAutoNumbering())
        this.AutoNumGenerator.CreateStructure(dc);
      return base.CreateStructure(dc, definition);
    }

    /// <summary>
    /// The Count check keeps repeated calls from adding a second "aagidheader" row.
    /// </summary>
    protected override DataCarrier OnGetNew(ClientContext client, DataCarrier dc)
    {
      if (this.IsAutoNumbering() && dc.Count("aagidheader") < 1)
        ((RowBase) dc.CreateTable<Agresso.Interface.Fundamentals.Attributes.IdHeaderEntity>().CreateEntity<Agresso.Interface.Fundamentals.Attributes.IdHeaderEntity>(true)).Attach();
      return base.OnGetNew(client, dc);
    }

    /// <summary>
    /// hasNewRows is worked out before the base save, so the unlock decision below depends on the
    /// rows as they were before saving.
    /// </summary>
    protected override bool OnSave(ClientContext client, DataCarrier dc)
    {
        bool hasNewRows = Enumerable.Any<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>((IEnumerable<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>)dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(), (Func<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity, bool>)(r => ((RowBase)r).RowState == RowStateType.Added));
        if (hasNewRows && this.IsAutoNumbering())
        {
            // Every row, not only added ones, gets its current DimValue copied into the newId
            // column before the series is chosen and locked.
            dc.GetTable<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>().AddColumn("newId", typeof(string));
            foreach (Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity entity in (IEnumerable<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>)dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>())
                ((RowBase)entity).SetString("newId", ((AttributeValueEntityBase)entity).DimValue);
            this.AutoNumGenerator.GetListServiceAndSetFirstItemAsDefaultSerie(this.AttrId, dc);
            // Locks the series id on the header row; OnGetNew is where that header is created for
            // auto-numbered attributes.
            SeriesLockHelper.LockSeries(((IdHeaderEntityBase)dc.Get<Agresso.Interface.Fundamentals.Attributes.IdHeaderEntity>()).NoSeriesId, AttributeId, Ctx.Client);
        }

        bool saved;
        // Any exception from the base save releases the lock, and a bare throw keeps the original
        // stack trace.
        try
        {
            saved = base.OnSave(client, dc);
        }
        catch (Exception)
        {
            SeriesLockHelper.UnlockSeries(Ctx.Client);
            throw;
        }

        // A save that returns false releases the lock here, while a successful save leaves the
        // lock held.
        if (hasNewRows && this.IsAutoNumbering() && !saved)
            SeriesLockHelper.UnlockSeries(Ctx.Client);

        return saved;
    }

    /// <summary>
    /// When no rows are added or there is no series, nothing is numbered and the method goes
    /// straight to the recursive-relation check.
    /// </summary>
    protected override bool BeforeSave(ClientContext client, DataCarrier dc)
    {
      if (Enumerable.Any<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>((IEnumerable<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>) dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(), (Func<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity, bool>) (r => ((RowBase) r).RowState == RowStateType.Added)) && this.IsAutoNumbering())
      {
        // ToList takes a fixed set of the added rows, so changing DimValue inside the loop does
        // not change the sequence being enumerated.
        foreach (Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity currentAttribute in Enumerable.ToList<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(Enumerable.Where<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(), (Func<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity, bool>) (r => ((RowBase) r).RowState == RowStateType.Added)))) 
        {
          // The relation carrier is built before DimValue is replaced, because it matches
          // relations on the value the row had before numbering.
          DataCarrier relValueCarrier = GetRelationValueCarrier(dc, currentAttribute);
          currentAttribute.DimValue = this.GetNewId(dc, relValueCarrier, currentAttribute);
        }
        // Renumbering has to finish before the copy steps below, since those steps look up
        // agldimvalue rows by originalId.
        this.AutoNumGenerator.UpdateIdOnAllRows(this.AttrId, dc, new System.Action<IRow, DataCarrier, System.String, System.String>(this.UpdateKeyValue));
        this.CopyNewIdToFlexiFieldRows(dc);
        this.CopyNewIdToAddressRows(dc);
        this.CopyNewIdToRelationRows(dc);
        return this.CheckRecursiveRelationsAndSave(client, dc);
      }
      return this.CheckRecursiveRelationsAndSave(client, dc);
    }

    /// <summary>
    /// Looks for relation rows whose attribute_id equals rel_attr_id, meaning the attribute relates
    /// to itself, and only when some relation rows are newly added. When there are none, the base
    /// BeforeSave runs unchanged.
    /// </summary>
    private bool CheckRecursiveRelationsAndSave(ClientContext client, DataCarrier dc)
    {
      if (Enumerable.Any<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>((IEnumerable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>) dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>(), (Func<Agresso.Interface.Fundamentals.Attributes.RelValueEntity, bool>) (r => ((RowBase) r).RowState == RowStateType.Added)))
      {
        Agresso.Meta.IEntityCollection<Agresso.Interface.Fundamentals.Attributes.RelValueEntity> entities = dc.SelectEntities<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>("attribute_id = rel_attr_id");
        if (Enumerable.Any<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>((IEnumerable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>) entities))
          return this.KeepOriginalRelValueInRecursiveRelation(client, dc, entities);
      }
      return base.BeforeSave(client, dc);
    }

    /// <summary>
    /// Stores each recursive relation's RelValue in a temporary "original_value" column and runs
    /// the base BeforeSave. If that returns true, it selects the rows again and puts back every
    /// non-empty stored value. The column is removed whether the result is true or false.
    /// </summary>
    private bool KeepOriginalRelValueInRecursiveRelation(ClientContext client, DataCarrier dc, Agresso.Meta.IEntityCollection<Agresso.Interface.Fundamentals.Attributes.RelValueEntity> recursiveRelations)
    {
      dc.GetTable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>().AddColumn("original_value", typeof (string));
      foreach (Agresso.Interface.Fundamentals.Attributes.RelValueEntity entity in (IEnumerable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>) recursiveRelations)
        ((RowBase) entity).SetString("original_value", ((Agresso.Interface.Fundamentals.Attributes.RelValueEntityBase) entity).RelValue);
      bool saved = base.BeforeSave(client, dc);
      if (saved)
      {
        recursiveRelations = dc.SelectEntities<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>("attribute_id = rel_attr_id");
        foreach (Agresso.Interface.Fundamentals.Attributes.RelValueEntity relValueEntity in (IEnumerable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>) recursiveRelations)
        {
          string originalValue = ((RowBase) relValueEntity).GetString("original_value");
          if (!string.IsNullOrEmpty(originalValue))
            ((Agresso.Interface.Fundamentals.Attributes.RelValueEntityBase) relValueEntity).RelValue = originalValue;
        }
      }
      dc.GetTable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>().GetColumn("original_value").Delete();
      return saved;
    }

    /// <summary>
    /// Draws an id, then checks it against the added rows up to and including the current one. It
    /// takes the first index+1 added rows, where index is the row's position among all entities.
    /// The check covers earlier rows that are already renumbered and any later added rows inside
    /// that window. Example: added row B already holds "1001"; if the generator returns "1001" for
    /// row C, it draws again. The loop also ends when the current row already holds the drawn id.
    /// </summary>
    private string GetNewId(DataCarrier dc, DataCarrier relValueCarrier, Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity currentAttribute)
    {
      string newId = this.AutoNumGenerator.GetNewId(this.AttrId, dc.Get<Agresso.Interface.Fundamentals.Attributes.IdHeaderEntity>(), relValueCarrier);
      int index = ((IList<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>) dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>()).IndexOf(currentAttribute);
      Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity[] array = Enumerable.ToArray<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(Enumerable.Take<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(Enumerable.Where<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>(), (Func<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity, bool>) (r => ((RowBase) r).RowState == RowStateType.Added)), index + 1));
      while (Enumerable.Any<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>((IEnumerable<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity>) array, (Func<Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity, bool>) (r => ((AttributeValueEntityBase) r).DimValue == newId)) && ((AttributeValueEntityBase) currentAttribute).DimValue != newId)
        newId = this.AutoNumGenerator.GetNewId(this.AttrId, dc.Get<Agresso.Interface.Fundamentals.Attributes.IdHeaderEntity>(), relValueCarrier);
      return newId;
    }

    /// <summary>
    /// Collects the relation rows whose AttValue equals the attribute's DimValue into a separate
    /// carrier, which the generator receives when it draws an id.
    /// </summary>
    private static DataCarrier GetRelationValueCarrier(DataCarrier dc, Agresso.Interface.Fundamentals.Attributes.AttributeValueMasterFileEntity attribute)
    {
      DataCarrier dataCarrier = new DataCarrier();
      dataCarrier.Merge((IRow[]) Enumerable.ToArray<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>(Enumerable.Where<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>((IEnumerable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>) dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>(false), (Func<Agresso.Interface.Fundamentals.Attributes.RelValueEntity, bool>) (r => ((Agresso.Interface.Fundamentals.Attributes.RelValueEntityBase) r).AttValue == ((AttributeValueEntityBase) attribute).DimValue))));
        return dataCarrier;
    }

    /// <summary>
    /// Each dim_value in a flexi table row is replaced by the dim_value of the agldimvalue row
    /// whose originalId matches it. Every such value must have a matching originalId row.
    /// </summary>
    private void CopyNewIdToFlexiFieldRows(DataCarrier dc)
    {
      foreach (string tableName in this.TableNames)
      {
        foreach (IRow row1 in (IEnumerable<IRow>) dc.GetRows(tableName))
        {
          IRow row2 = dc.SelectOne("agldimvalue", "originalId = '" + row1["dim_value"]?.ToString() + "'");
          row1.SetString("dim_value", ((IReadOnlyRow) row2).GetString("dim_value"));
        }
      }
    }

    /// <summary>
    /// Address rows are remapped the same way, from originalId in agldimvalue to the new dim_value.
    /// </summary>
    private void CopyNewIdToAddressRows(DataCarrier dc)
    {
      foreach (Agresso.Interface.Fundamentals.Attributes.AddressEntity addressEntity1 in (IEnumerable<Agresso.Interface.Fundamentals.Attributes.AddressEntity>) dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.AddressEntity>())
      {
        Agresso.Interface.Fundamentals.Attributes.AddressEntity dimValueEntity = addressEntity1;
        IRow row1 = dc.SelectOne("agldimvalue", "originalId = '" + ((object) dimValueEntity["dim_value"])?.ToString() + "'");
        IReadOnlyRow row2 = (IReadOnlyRow) row1;
        ((Agresso.Interface.Fundamentals.Attributes.AddressEntityBase) dimValueEntity).DimValue = row2.GetString("dim_value");
      }
    }

    /// <summary>
    /// The att_value of each relation row is looked up by originalId, and the new id is written to
    /// AttValFrom, AttValTo and AttValue alike.
    /// </summary>
    private void CopyNewIdToRelationRows(DataCarrier dc)
    {
      foreach (Agresso.Interface.Fundamentals.Attributes.RelValueEntity relValueEntity1 in 
               (IEnumerable<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>)
               dc.GetEntities<Agresso.Interface.Fundamentals.Attributes.RelValueEntity>())
      {
        Agresso.Interface.Fundamentals.Attributes.RelValueEntity relValueEntity =
          relValueEntity1;
        IRow row1 = dc.SelectOne("agldimvalue", "originalId = '" +
                                   ((object)relValueEntity["att_value"])?.ToString() + "'");
        IReadOnlyRow row2 = (IReadOnlyRow)row1;
        relValueEntity.AttValFrom = row2.GetString("dim_value");
        relValueEntity.AttValTo = row2.GetString("dim_value");
        relValueEntity.AttValue = row2.GetString("dim_value");
      }
    }

    /// <summary>
    /// Builds the same TAttId as AttrId and asks the generator on each call, so every call site
    /// runs a fresh series check.
    /// </summary>
    private bool IsAutoNumbering()
    {
      return this.AutoNumGenerator.HasAutonumberSerie(new Agresso.Types.TAttId(this.Ctx.Client, this.AttributeId));
    }
}
}
