/*
 * Imports employment rows from master files and attaches them to personnel records that are
 * already loaded. Before parsing, every master file is set to Update. The select query then loads
 * the persons whose resource ids appear in the batch. GetRow stores the matching person, which
 * GetNewRow and MapToEntity both read. When SuppressSetModified is set, as GetNewRow does, mapping
 * also applies default relations, tags rows with the source sequence ref and renumbers the
 * relation details.
 */
using System;
using System.Linq;
using Agresso.Foundation;

internal sealed class EmploymentSyncMapper : MasterFileImporter<Agresso.Interface.HRMS.Personnel.IPersonnel, Agresso.Interface.HRMS.Personnel.EmploymentEntity>
  {
  
  #region ProcessClassDeclarations0
   /// <summary>
   /// Person found by GetRow for the current master file, so GetRow must run before GetNewRow and
   /// MapToEntity use it.
   /// </summary>
   private Agresso.Interface.HRMS.Personnel.PersonnelEntity m_personEntity;
   /// <summary>
   /// Lazy, so the handler is created only on first use in MapToEntity.
   /// </summary>
   private readonly Lazy<Agresso.Interface.HRMS.Personnel.IEmploymentRelValueHandler> m_employmentRelValueHandler = ObjectFactory.CreateInstanceLazy<Agresso.Interface.HRMS.Personnel.IEmploymentRelValueHandler>();
  #endregion
  public EmploymentSyncMapper(CALVAREN.Service.Base.CalvarenServiceContext serviceContext) : base(serviceContext) {}
  private Agresso.Interface.HRMS.Personnel.IEmploymentRelValueHandler GetEmploymentRelValueHandler () {return m_employmentRelValueHandler.Value;}
  private Agresso.Interface.HRMS.Personnel.PersonnelEntity GetPersonEntity () {return m_personEntity;}
  private void SetPersonEntity (Agresso.Interface.HRMS.Personnel.PersonnelEntity personEntity) {m_personEntity = personEntity;}
  /// <summary>
  /// Doubles single quotes so the value fits inside a quoted filter literal, e.g. O'Neil becomes
  /// O''Neil; null stays null.
  /// </summary>
  private static string EscapeQuotes (string value) {return value == null ? null : value.Replace("'", "''");}
  protected internal override AssetBookSaverBase CreateAttachmentHandler()
  {return new EmploymentRelValueHandler(GetServiceContext(), GetDataSet());}
  protected override bool IsEnabledByDefault() {return false;}
  protected internal override bool BeforeStartParsing()
    {
    // Forces each incoming master file to Update, whatever operation it arrived with.
    foreach (var masterFile in GetServiceContext().MasterFiles)
      {
      masterFile.Operation = CALVAREN.Common.Operation.Update;
      }
    return base.BeforeStartParsing();
    }
  protected internal override Agresso.Foundation.EntityQuery GetSelectQuery()
    {
    // Builds the IN list as text from each file's ResourceId, e.g. ids A1 and B'2 give
    // ('A1','B''2').
    var resourceIds = "('" + string.Join("','", GetServiceContext().MasterFiles.Select(masterFile => EscapeQuotes(masterFile.GetFieldValue<string>("ResourceId")))) + "')";
    var query = new Agresso.Foundation.EntityQuery(typeof(Agresso.Interface.HRMS.Personnel.PersonnelEntity));
    query.AddFilter("client", GetServiceContext().Client);
    query.AddFilter("resource_id", Agresso.Foundation.BinOpType.In, (object)resourceIds);
    return query;
    }
  protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(CALVAREN.Definition.Structures.IMasterFile masterFile)
  {
  // An existing employment row is matched by client and sequence_ref.
  return new Agresso.Meta.TempTableQuery()
  .AppendExpression("client", Agresso.Meta.TempTableOperator.Equals, GetServiceContext().Client).And()
  .AppendExpression("sequence_ref", Agresso.Meta.TempTableOperator.Equals, masterFile.GetFieldValue<string>("SequenceRef"));
  }
  protected internal override Agresso.Types.IRow GetRow(CALVAREN.Definition.Structures.IMasterFile masterFile)
    {
    // Looks up the person for this resource id in the loaded data set before the base row lookup
    // runs.
    SetPersonEntity(GetDataSet().SelectOne<Agresso.Interface.HRMS.Personnel.PersonnelEntity>("resource_id = '" + EscapeQuotes(GetMasterFile().GetFieldValue<string>("ResourceId")) + "'"));
    return base.GetRow(masterFile);
    }
  protected internal override Agresso.Types.IRow GetNewRow()
    {
    // Flags new-row creation; MapToEntity reads this flag to run its extra steps.
    SuppressSetModified = true;
    // The new row is added under the person stored by GetRow.
    return GetUseCase().AddRow(GetClient(), GetDataSet(), GetEntityDefinition().TableName, GetPersonEntity());
    }
  protected internal override void MapToEntity(CALVAREN.Definition.Structures.IMasterFile masterFile, Agresso.Interface.HRMS.Personnel.EmploymentEntity employment)

    {
    
    employment.ResourceId = masterFile.GetFieldValue<string>("ResourceId");
    SetAndValidateIfValueIsDifferent(employment, masterFile, "PostId", "post_id");
    // SequenceRef and BflagExclude are left out of generic mapping; BflagExclude is set below only
    // when the field exists.
    MapEntityFromMasterFile(employment, masterFile, new []{"SequenceRef", "BflagExclude"});
    if (masterFile.FieldExists("BflagExclude", true))
      {
      employment.BflagExclude = masterFile.GetFieldValue<bool>("BflagExclude");
      }
		SetAndValidateIfValueIsDifferent(employment, masterFile, "DateFrom", "date_from");
    SetAndValidateIfValueIsDifferent(employment, masterFile, "DateFrom", "date_from");
    SetAndValidateIfValueIsDifferent(employment, masterFile, "DateTo", "date_to");
    if (SuppressSetModified)
      {
      var sequenceRef = masterFile.GetFieldValue<string>("SequenceRef");
      GetEmploymentRelValueHandler().ApplyDefaultRelations(employment);
     // Adds the column only when it is missing, so later rows in the same data set do not add it
     // again.
     if (GetDataSet().ContainsColumn("aprresourcepost", "original_sequence_ref") == false)
        {
        GetDataSet().GetTable<Agresso.Interface.HRMS.Personnel.EmploymentEntity>().AddColumn("original_sequence_ref", typeof(string));
        }
      if (GetDataSet().ContainsColumn("aprposrelvalue", "original_sequence_ref") == false)
        {
        GetDataSet().GetTable<Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity>().AddColumn("original_sequence_ref", typeof(string));
        }
      employment["original_sequence_ref"] = sequenceRef;
      // Each relation detail takes the employment's dates, a sequence number by list position
      // (three details get 1, 2, 3) and the same sequence ref.
      for (int i = 0; i  < employment.Details<Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity>().Count; i ++)
        {
        employment.Details<Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity>()[i].DateTo = employment.DateTo;
        employment.Details<Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity>()[i].DateFrom = employment.DateFrom;
        employment.Details<Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity>()[i].SequenceNo = i + 1;
        employment.Details<Agresso.Interface.HRMS.Personnel.EmploymentRelValueEntity>()[i]["original_sequence_ref"] = sequenceRef;
        }
      }
    // Runs for every mapped row, recalculating part-time percentage on the stored person as of
    // today.
    GetUseCase().SyncParttimePctFromEmployments(GetPersonEntity(), Agresso.Types.TDate.Today);
    }
  }
