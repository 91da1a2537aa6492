/*
 * Imports course master files into the training tables, adding course-specific steps to the shared
 * master file service. Before saving, it rejects inserts that carry document archive data unless
 * autonumbering allows manual ids. It then creates default competences and moves related-course
 * rows into a separate carrier, and after a successful save those rows go to the related-course
 * service. For a single inserted course under autonumbering, the incoming id is remembered before
 * handling and restored after it. A new id is propagated to the course's detail rows and to
 * matching document index values.
 */
using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.DocArchive;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.HRMS.Training;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;
using CALVAREN.Service.AgressoServices.Base.Interface;
using CALVAREN.Service.AgressoServices.Shared;
using CALVAREN.Service.Base;

namespace CALVAREN.Service.AgressoServices.Course;
/// <summary>
/// Course service bean
/// </summary>
internal sealed class CourseService : BaseMasterFileService<ICourse, CourseEntity>
{
    internal CourseService(CalvarenServiceContext ctx) : base(ctx) { }

	/// <summary>
	/// Operator applied to the course id filter in GetSelectQuery.
	/// </summary>
	private const BinOpType IdFilterOperator = (BinOpType)8;

	private const TempTableOperator EqualsOperator = (TempTableOperator)5;

	/// <summary>
	/// Related-course rows that BeforeSave moves out of the shared carrier; PostSave reads them, so
	/// it relies on BeforeSave having run first.
	/// </summary>
	private DataCarrier relatedCourseCarrier;

	/// <summary>
	/// Id the master file had before autonumbering replaced it, kept from BeforeHandleMasterfile
	/// until AfterHandleMasterfile restores it.
	/// </summary>
	private string idBeforeAutonumbering;

	/// <summary>
	/// Cached answer of IsManualAutonumberAllowed; null means the generator has not been asked yet.
	/// </summary>
	private bool? manualAutonumberAllowed;

	protected override string AutoNumberEntityTable => "atacourse";

	protected override string AutoNumberField => "course";

	/// <summary>
	/// Each helper builds a fresh service over the same CalvarenDataCarrier, so any changes they
	/// make land in the shared carrier.
	/// </summary>
	private CourseCompetenceService GetCourseCompetenceService()
	{
		return new CourseCompetenceService(Ctx, CalvarenDataCarrier);
	}

	private CourseEquipmentService GetCourseEquipmentService()
	{
		return new CourseEquipmentService(Ctx, CalvarenDataCarrier);
	}

	private CourseInformationService GetCourseInformationService()
	{
		return new CourseInformationService(Ctx, CalvarenDataCarrier);
	}

	private CourseRelatedCourseService GetCourseRelatedCourseService()
	{
		return new CourseRelatedCourseService(Ctx, CalvarenDataCarrier);
	}

	private DataCarrier GetRelatedCourseCarrier()
	{
		return relatedCourseCarrier;
	}

	private void SetRelatedCourseCarrier(DataCarrier value)
	{
		relatedCourseCarrier = value;
	}

	private string GetIdBeforeAutonumbering()
	{
		return idBeforeAutonumbering;
	}

	private void SetIdBeforeAutonumbering(string value)
	{
		idBeforeAutonumbering = value;
	}

	private bool IsManualAutonumberAllowed()
	{
		// Asks the autonumber generator once per service instance; later calls reuse the cached
		// value.
		if (!manualAutonumberAllowed.HasValue)
		{
			IAutoNumberGenerator generator = ObjectFactory.CreateInstance<IAutoNumberGenerator>();
			generator.Init("course", "atacourse", Agresso.Foundation.AppContext.Request.MenuId);
			manualAutonumberAllowed = generator.ManualAllowed(AttrId);
		}
		return manualAutonumberAllowed.Value;
	}

	protected internal override FlexiFieldService<ICourse, CourseEntity> FlexiFieldService => new FlexiFieldService<ICourse, CourseEntity>(Ctx, CalvarenDataCarrier);

	protected internal override IRelationService RelationService => new RelationService(Ctx, CalvarenDataCarrier);

	protected internal override bool PostSave(bool success)
	{
		if (success)
		{
			// Related courses are handled only after the main save succeeded, using the rows
			// BeforeSave set aside.
			GetCourseRelatedCourseService().HandleRelatedCourses(GetRelatedCourseCarrier().GetEntities<RelatedCourseEntity>().ToArray());
		}
		return base.PostSave(success);
	}

	protected internal override bool BeforeStartParsing()
	{
		// Stops the run before parsing when autonumbered inserts would carry document archive data
		// and ids cannot be set manually; BeforeSave repeats the same check.
		if (HasAutoNumbering && !IsManualAutonumberAllowed() && HasDocumentArchive && HasInserts)
		{
			Ctx.AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
			return false;
		}
		return base.BeforeStartParsing();
	}

	protected internal override bool BeforeSave()
	{
		if (HasAutoNumbering && !IsManualAutonumberAllowed() && HasDocumentArchive && HasInserts)
		{
			Ctx.AddError(new Exception("Autonumber must be set to \"manual\" in order to insert data with document archive"));
			return false;
		}
		GetCourseCompetenceService().CreateDefaultCompetences();
		// Copies the atarelcourse rows into a new carrier and then clears them from the shared
		// one, so the base save does not write them and PostSave can process them separately.
		SetRelatedCourseCarrier(new DataCarrier());
		GetRelatedCourseCarrier().Merge((IDataCarrier)CalvarenDataCarrier, "atarelcourse");
		CalvarenDataCarrier.Clear("atarelcourse");
		return base.BeforeSave();
	}

	protected internal override void CallCustomRelationServices(IMasterFile masterFile, CourseEntity entity)
	{
		GetCourseCompetenceService().SetRelations(masterFile, entity);
		GetCourseEquipmentService().SetRelations(masterFile, entity);
		GetCourseInformationService().SetRelations(masterFile, entity);
		GetCourseRelatedCourseService().SetRelations(masterFile, entity);
	}

	protected internal override EntityQuery GetSelectQuery()
	{
		EntityQuery query = new EntityQuery(typeof(CourseEntity));
		query.AddFilter("client", (object)Client);
		// Restricts the query to this client and to the requested course ids.
		query.AddFilter("course", IdFilterOperator, (object)GetIdFilter());
		return query;
	}

	protected internal override TempTableQuery GetFilterQuery(IMasterFile masterFile)
	{
		TempTableQuery query = new TempTableQuery();
		// Finds an existing course by client and the master file's own id.
		return query.AppendExpression("client", EqualsOperator, (object)Client).And().AppendExpression("course", EqualsOperator, (object)masterFile.Id);
	}

	protected internal override void BeforeHandleMasterfile(IMasterFile masterFile, CourseEntity entity)
	{
		base.BeforeHandleMasterfile(masterFile, entity);
		// Only a lone inserted course has its id swapped; with two or more master files in the
		// run, the incoming ids are left untouched here.
		if (NumberOfMasterFiles == 1 && HasAutoNumbering && masterFile.Operation == Operation.Insert)
		{
			SetIdBeforeAutonumbering(HandleAutonumberingId(masterFile));
		}
	}

	protected internal override void AfterHandleMasterfile(IMasterFile masterFile, CourseEntity entity)
	{
		base.AfterHandleMasterfile(masterFile, entity);
		if (NumberOfMasterFiles == 1 && HasAutoNumbering && masterFile.Operation == Operation.Insert)
		{
			RestoreIdBeforeAutonumbering(masterFile, GetIdBeforeAutonumbering());
		}
	}

	protected internal override void MapToEntity(IMasterFile masterFile, CourseEntity entity)
	{
		base.MapToEntity(masterFile, entity);
		MapEntityFromMasterFile(entity, masterFile);
	}

	protected override void SetAutonumberIdOnMainAndRelatedEntities(CourseEntity course, string newId, IMasterFile masterFile)
	{
		// The relation value is replaced only when it points back at this master file's attribute
		// and id, while the attribute value fields always take the new id.
		foreach (RelValueEntity relValue in course.Details<RelValueEntity>())
		{
			if (relValue.RelAttrId == masterFile.AttributeId && relValue.RelValue == masterFile.Id)
			{
				relValue.RelValue = newId;
			}
			relValue.AttValFrom = newId;
			relValue.AttValTo = newId;
			relValue.AttValue = newId;
		}
		foreach (CourseCompetenceEntity competence in course.Details<CourseCompetenceEntity>())
		{
			// A competence whose relation value equals its dimension value refers to the course
			// itself; for example, DimValue and RelValue both "A" both become the new id, whereas
			// RelValue "B" stays "B".
			if (competence.RelValue == competence.DimValue)
			{
				competence.RelValue = newId;
			}
			competence.DimValue = newId;
		}
		foreach (EquipmentEntity equipment in course.Details<EquipmentEntity>())
		{
			equipment.DimValue = newId;
		}
		foreach (OutlineInfoEntity information in course.Details<OutlineInfoEntity>())
		{
			information.DimValue = newId;
		}
		foreach (RelatedCourseEntity relatedCourse in course.Details<RelatedCourseEntity>())
		{
			relatedCourse.DimValue = newId;
		}
		// Document index values are matched against course.Course, which still holds the old id
		// here; that is why course.Course is assigned last.
		foreach (DocIndexValueEntity indexValue in course.GetDataCarrier().GetEntities<DocIndexValueEntity>().Where((DocIndexValueEntity docIndexValue) => docIndexValue.IndexValue == course.Course))
		{
			indexValue.IndexValue = newId;
		}
		course.Course = newId;
	}
}
