using System;
using System.Linq;

using Agresso.Meta;
using Agresso.Foundation;

using Agresso.Interface.HRMS.Training;
using Agresso.Interface.DocArchive;

using CALVAREN.Definition.Structures;
using Agresso.Interface.Fundamentals.Attributes;


internal sealed class CourseMasterFileHandler : MasterFileImporter<ICourse, CourseEntity>
{
    protected override string Name { get { return "atacourse"; } }
    protected override string _EntityName { get { return "course"; } }

    private bool? _isAutoNumberIdManuallyAllowed;

    /// <summary>
    /// The manual-numbering setting is read once per handler instance and cached, since it depends
    /// only on the entity, menu and client.
    /// </summary>
    private bool AutoNumberIdManuallyAllowed()
    {
        if (!_isAutoNumberIdManuallyAllowed.HasValue)
        {
            var autoNumberGenerator = Agresso.Foundation.ObjectFactory.CreateInstance<IAutoNumberGenerator>();
            autoNumberGenerator.Init(_EntityName, Name, Agresso.Foundation.AppContext.Request.MenuId);
            _isAutoNumberIdManuallyAllowed = autoNumberGenerator.ManualAllowed(ClientId);
        }
        return _isAutoNumberIdManuallyAllowed.Value;
    }

    protected internal override FlexiFieldManager<ICourse, CourseEntity> CreateEntityFactory()
    {
        return new FlexiFieldManager<ICourse, CourseEntity>(GetServiceContext(), MainDataCarrier);
    }

    protected internal override AssetBookSaverBase CreateAttachmentHandler()
    {
        return new RelValueRelationLoader(GetServiceContext(), MainDataCarrier);
    }

    private DataCarrier _relatedDataCarrier;
    private string _newId;

    private DocumentRelationSet GetCourseCompetenceInsertHelper()
    {
        return new DocumentRelationSet(GetServiceContext(), MainDataCarrier);
    }

    private CourseEquipmentSync GetEquipmentInsertHelper()
    {
        return new CourseEquipmentSync(GetServiceContext(), MainDataCarrier);
    }

    private CourseOutlineInfoMapper GetOutlineInfoInsertHelper()
    {
        return new CourseOutlineInfoMapper(GetServiceContext(), MainDataCarrier);
    }

    private RelatedCourseRepository GetRelatedCourseInsertHelper()
    {
        return new RelatedCourseRepository(GetServiceContext(), MainDataCarrier);
    }

    private DataCarrier GetRelatedDataCarrier()
    {
        return _relatedDataCarrier;
    }

    private void SetRelatedDataCarrier(DataCarrier carrier)
    {
        _relatedDataCarrier = carrier;
    }

    private string GetNewId()
    {
        return _newId;
    }

    private void SetNewId(string newId)
    {
        _newId = newId;
    }

    protected internal override bool PostSave(bool saveSucceeded)
    {
        if (saveSucceeded)
        {
            // Related courses are saved only after a successful course save, so they never point
            // at a course that failed to insert.
            var helper = GetRelatedCourseInsertHelper();
            // Relies on BeforeSave having created the related carrier; if BeforeSave returned
            // early, the carrier may still be null here.
            helper.SaveRelatedCourses(GetRelatedDataCarrier().GetEntities<RelatedCourseEntity>().ToArray());
        }

        return base.PostSave(saveSucceeded);
    }

    protected internal override bool BeforeStartParsing()
    {
        // Archive imports need the incoming id to stay fixed, so automatic numbering without a
        // manual override stops the import before any row is parsed.
        if (IsEnabledByDefault() && !AutoNumberIdManuallyAllowed() && IsDocumentArchive() && IsAutoGenerateIdSet())
        {
            GetServiceContext().AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
            return false;
        }

        return base.BeforeStartParsing();
    }

    protected internal override bool BeforeSave()
    {
        // Checked again before saving as well as before parsing, so an archive import cannot reach
        // the save step while ids are numbered automatically.
        if (IsEnabledByDefault() && !AutoNumberIdManuallyAllowed() && IsDocumentArchive() && IsAutoGenerateIdSet())
        {
            GetServiceContext().AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
            return false;
        }

        var helper = GetCourseCompetenceInsertHelper();
        // Existing course competences are removed first, so the imported competences replace them
        // instead of adding to them.
        helper.DeleteCourseCompetences();

        // Related-course rows are moved out of the main carrier before the base save so they are
        // not saved with the course; PostSave writes them afterwards, once the course row exists.
        SetRelatedDataCarrier(new DataCarrier());
        GetRelatedDataCarrier().Merge(MainDataCarrier, "atarelcourse");
        MainDataCarrier.Clear("atarelcourse");

        return base.BeforeSave();
    }

    protected internal override void CallCustomRelationServices(IMasterFile mf, CourseEntity entity)
    {
        // Each call builds a fresh helper over the shared main carrier, so relations from all
        // helpers end up in the same carrier.
        GetCourseCompetenceInsertHelper().SetRelations(mf, entity);
        GetEquipmentInsertHelper().SetRelations(mf, entity);
        GetOutlineInfoInsertHelper().SetRelations(mf, entity);
        GetRelatedCourseInsertHelper().SetRelations(mf, entity);
    }
    #region Bo methods

    /// <summary>
    /// Returns an EntityQuery instance used by the BO to filter out the desired ApplicationServices entity representation.
    /// </summary>
    protected internal override Agresso.Foundation.EntityQuery GetSelectQuery()
    {
        var query = new Agresso.Foundation.EntityQuery(typeof(CourseEntity));
        query.AddFilter("client", GetClient());
        // Filters on the id returned by GetIdFilter, so the select returns at most the matching
        // course for this client.
        query.AddFilter("course", BinOpType.Equal, GetIdFilter());
        return query;
    }
    /// <summary>
    /// Create a TempTable query to be used with stdalleinserttemptable SP.
    /// The query should point to the CourseEntity.
    /// </summary>
    protected internal override Agresso.Meta.TempTableQuery GetFilterQuery(IMasterFile mf) { 
       return new Agresso.Meta.TempTableQuery()
           .AppendExpression("client", TempTableOperator.Equal, GetClient()).And()
           .AppendExpression("course", TempTableOperator.Equal, mf.Id);
    }
    /// <summary>
    /// Called before MapToEntity to be able to handle incoming master files before they are mapped to an entity, or not mapped at all.
    /// It's possible to handle Update/Delete requests here or clear the currently mapped Id from a MasterFile to make it an Insert instead of an Update.
    /// </summary>
    protected internal override void BeforeHandleMasterfile(IMasterFile mf, CourseEntity entity)
    {
        base.BeforeHandleMasterfile(mf, entity);

        // Sets Id at insertion. Grid can run more than one master file, so we need to be sure the insert is success
        if (GridRowCount == 1)
        {
            if (IsEnabledByDefault())
            {
                if (mf.Operation == CALVAREN.Common.Operation.Insert)
                {
                    //When auto generated id and insert, remember the id in file and set empty id for now.
                    SetNewId(HandleAutonumberingId(mf));
                }
                
            }
        }
    }

    protected internal override void AfterHandleMasterfile(IMasterFile mf, CourseEntity entity)
    {
        base.AfterHandleMasterfile(mf, entity);
        // Must use the same conditions as BeforeHandleMasterfile, so the id is restored only when
        // it was replaced there.
        if (GridRowCount == 1)
        {
            if (IsEnabledByDefault())
            {
                if (mf.Operation == CALVAREN.Common.Operation.Insert)
                {
                    // Puts back the id from the file that BeforeHandleMasterfile saved, after
                    // handling is done.
                    RestoreIdBeforeAutonumbering(mf, GetNewId());
                }
            }
        }
    }

    /// <summary>
    /// Processes incoming mf information and adds it to the DataCarrier - doesn't save data.
    /// This is a hook method for service specific processing and mapping, or if some extra processing needs to be
    /// done after the mapping of the Bo.
    /// </summary>
    protected internal override void MapToEntity(IMasterFile mf, CourseEntity entity)
    {
        base.MapToEntity(mf, entity);

        MapEntityFromMasterFile(entity, mf);
    }

    protected override void SetAutonumberIdOnMainAndRelatedEntities(CourseEntity entity, string newCourse, IMasterFile mf)
    {
        foreach (var relValueEntity in entity.Details<RelValueEntity>())
        {
            // Only the relation value that points back at this course under the master file's
            // attribute is renumbered; relations to other values keep theirs, while the AttVal
            // fields are always set to the new course.
            if (relValueEntity.RelAttrId == mf.AttributeId && relValueEntity.RelValue == mf.Id)
            {
                relValueEntity.RelValue = newCourse;
            }

            relValueEntity.AttValFrom = newCourse;
            relValueEntity.AttValTo = newCourse;
            relValueEntity.AttValue = newCourse;
        }

        foreach (var x in entity.Details<CourseCompetenceEntity>())
        {
            // A competence whose RelValue equals its DimValue refers to the course itself, so it
            // follows the new number; other RelValues are left as they are.
            if (x.RelValue == x.DimValue)
            {
                x.RelValue = newCourse;
            }
            x.DimValue = newCourse;
        }

        foreach (var x in entity.Details<EquipmentEntity>()) x.DimValue = newCourse;
        foreach (var x in entity.Details<OutlineInfoEntity>()) x.DimValue = newCourse;
        foreach (var x in entity.Details<RelatedCourseEntity>()) x.DimValue = newCourse;
        // Document index values are matched against entity.Course before it is overwritten below,
        // so this line must run before the course id is replaced or no index row would match.
        foreach (var docIndexValue in entity.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where(x => x.IndexValue == entity.Course)) docIndexValue.IndexValue = newCourse;
        entity.Course = newCourse;
    }
    #endregion
}
