using CALVAREN.Service.Base;

#region Batch Input

/// <summary>
/// Migration Batch Input logic
/// </summary>
internal sealed class AlgBatchInputProcessor : ReportOrderBase
{
	public AlgBatchInputProcessor(CalvarenServiceContext serviceContext) : base(serviceContext)
	{
		// The service context is handed to the use case right away so later report calls can run
		// with it.
		GetUseCase().Ctx = serviceContext;
	}

	#region Batch Input-specific Details

	/// <summary>
	/// Report name
	/// </summary>
	/// <returns></returns>
	internal override string GetReportName()
	{
		return "LG04";
	}

	/// <summary>
	/// Batch input table name
	/// </summary>
	/// <returns></returns>
	internal override string GetTableName()
	{
		return "algbatchinput";
	}

	#endregion

	#region Customer-Specific Details

	/// <summary>
	/// Journal code type
	/// </summary>
	/// <returns></returns>
	internal override string GetOutputKind()
	{
		return "ST";
	}

	/// <summary>
	/// Journal code
	/// </summary>
	/// <returns></returns>
	internal override string GetTemplateName()
	{
		return "ST48";
	}

	/// <summary>
	/// Module identifier
	/// </summary>
	/// <returns></returns>
	internal override string GetCulture()
	{
		return "48";
	}

	#endregion

	#region Replaceable Business Logic

	/// <summary>
	/// These getters return the instances created in the field initialisers, so every call gives
	/// back the same objects for the life of the processor.
	/// </summary>
	internal override ReportJobBase GetRecordSet()
	{
		return _recordSet;
	}

	internal override BatchRecordBase GetResultTable()
	{
		return _resultTable;
	}

	internal override BatchDataCarrier GetDataCarrier()
	{
		return _dataCarrier;
	}

	#endregion

	private readonly ReportJobBase _recordSet = new AglBatchInputService();
	private readonly BatchRecordBase _resultTable = new AlgbatchinputBuildEntityData();
	private readonly BatchDataCarrier _dataCarrier = new BatchDataCarrier();
}
#endregion
