using System;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Attributes;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

/// <summary>
/// A product MasterFile
/// </summary>
internal sealed class ProductArticleImporter : MasterFileImporter<IProductMasterfile, ProductEntity>
{
	/// <summary>
	/// Connects an alias to a table alias
	/// </summary>
	/// <returns>the alias of the alias</returns>
	protected override string GetArticleTableAlias() => "algarticle";

	/// <summary>
	/// The main entitiy table name
	/// </summary>
	/// <returns>Name of the main EntityTable</returns>
	protected override string GetMainEntityTableName() => "article";

	/// <summary>
	/// Returns the relation value entity type for this importer.
	/// </summary>
	/// <returns></returns>
	protected override Type RelatedEntityType() => typeof(ArticleRelValueEntity);

	/// <summary>
	/// Autonumbering is enabled for articles.
	/// </summary>
	/// <returns>Always true</returns>
	protected internal override bool IsAutonumberEnabled() => true;

	/// <summary>
	/// The product charges relation
	/// </summary>
	private ProductChargesRelation CreateProductChargesRelation() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// The EAN code relation
	/// </summary>
	private EanCodeRelationLoader CreateEanCodeRelationLoader() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// The kit component relation
	/// </summary>
	private KitComponentSync CreateKitComponentSync() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// The article description relation
	/// </summary>
	private ArtdescrInformationRelation CreateArtdescrInformationRelation() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// The article stock relation
	/// </summary>
	private ArticleStockRelation CreateArticleStockRelation() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// The unit relation
	/// </summary>
	private UnitMapper CreateUnitMapper() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// The sales price relation
	/// </summary>
	private SalesPriceSync CreateSalesPriceSync() => new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// Called before the import starts
	/// </summary>
	/// <returns>true when the import of masterfiles can start</returns>
	/// <remarks>
	/// The reason for checking this is because the original Article Algorithm was single threaded.
	/// We must check this to avoid a breaking change in the Mapping definition.
	/// </remarks>
	protected internal override bool BeforeStartParsing()
	{
		// Articles are imported one masterfile per batch; the current article is kept in static
		// fields that each record overwrites, so larger batches are refused before parsing starts.
		if (GetBatchSize() > 1)
		{
			// The error is recorded on the service context and false is returned, so no masterfile
			// is parsed and the base preparation does not run.
			GetServiceContext().AddError(new Exception("Batch size must be set to 1"));
			return false;
		}

		// Only reached for a batch size of 1 or less, including zero or negative values.
		return base.BeforeStartParsing();
	}

	/// <summary>
	/// The start of the service
	/// </summary>
	protected internal override void GetEmptyDataCarrier()
	{
		// If the operation is an update operation, then skip the default creation of an empty data carrier, as it will be retrieving by the client after the retrieve
		if (GetServiceContext().MasterFiles.First().Operation == Operation.Update) return;

		// Only insert operations get here; for an update the carrier comes from the later
		// retrieve, so creating one now would be replaced anyway.
		base.GetEmptyDataCarrier();

		// Sales price setup runs after the base creates the carrier, because it initializes that
		// carrier.
		CreateSalesPriceSync().InitializeDataCarrier(GetDataCarrier());
	}

	/// <summary>
	/// Called after deserializing the LimpXml document. The services are in a preparation mode before merging.
	/// </summary>
	/// <param name="retrievedDataCarrier">the parsed retrieved data carrier</param>
	protected internal override void MergeRetrievedDataCarrier(DataCarrier retrievedDataCarrier)
	{
		// If the operation is an insert operation, then skip the default merge of a retrieved data carrier
		if (GetServiceContext().MasterFiles.First().Operation == Operation.Insert) return;

		// Use the retrieved data carrier
		SetDataCarrier(retrievedDataCarrier);

		// The sales price setup is repeated here because the carrier was just replaced, and tables
		// prepared on the empty carrier are not on the retrieved one.
		CreateSalesPriceSync().InitializeDataCarrier(GetDataCarrier());

		// The id header is only added with a single masterfile (or none), and only when the
		// carrier does not already hold one, so a retrieve never gets a second header.
		if (IsEnabledByDefault())
		{
			// Add an id header when a single masterfile has none
			if (GetServiceContext().MasterFiles.Count <= 1 && GetDataCarrier().Count("aagidheader") < 1)
			{
				// The header entity is created as new and attached, so it is saved with the rest
				// of the carrier.
				GetDataCarrier().CreateTable<IdHeaderEntity>().CreateEntity<IdHeaderEntity>(true).Attach();
			}
		}
	}

	/// <summary>
	/// Creates the factory for the <see cref="IProductMasterfile"/> entities
	/// </summary>
	/// <returns>a <see cref="FlexiFieldManager{TMasterFile, TEntity}"/></returns>
	protected internal override FlexiFieldManager<IProductMasterfile, ProductEntity> CreateEntityFactory()
		=> new(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// Creates the handler for the <see cref="ArticleRelValueEntity"/> relations
	/// </summary>
	/// <returns>an <see cref="ArticleRelValueRelation"/></returns>
	protected internal override AssetBookSaverBase CreateAttachmentHandler()
		=> new ArticleRelValueRelation(GetServiceContext(), GetDataCarrier());

	/// <summary>
	/// Gets the relation value carrier.
	/// </summary>
	/// <param name="retrievedDataCarrier">The parsed retrieved datacarrier.</param>
	/// <param name="rule">The mapping rule parameter.</param>
	/// <returns>
	/// A datacarrier containing <see cref="ArticleRelValueEntity" />
	/// </returns>
	protected internal override DataCarrier GetRelationValueCarrier(DataCarrier retrievedDataCarrier, string rule)
	{
		// A fresh carrier holds only the relation value entities; the rule argument plays no part
		// in which entities are copied.
		var dataCarrier = new DataCarrier();
		dataCarrier.Merge(retrievedDataCarrier.GetEntities(RelatedEntityType(), false).ToArray());
		return dataCarrier;
	}

	/// <summary>
	/// Sets the relations of the article
	/// </summary>
	/// <param name="masterfile">A masterfile</param>
	/// <param name="e">An entity</param>
	protected internal override void CallCustomRelationServices(IMasterFile masterfile, ProductEntity e)
	{
		// The current article and id must be set before the relation services run, because they
		// are read through the static getters while each record is processed.
		SetCurrentArticle(e.Article);
		SetCurrentArticleId(e.ArticleId);
		// All seven relations are set from the same masterfile and entity, one after another, for
		// each record.
		CreateKitComponentSync().SetRelations(masterfile, e);
		CreateProductChargesRelation().SetRelations(masterfile, e);
		CreateEanCodeRelationLoader().SetRelations(masterfile, e);
		CreateArtdescrInformationRelation().SetRelations(masterfile, e);
		CreateArticleStockRelation().SetRelations(masterfile, e);
		CreateUnitMapper().SetRelations(masterfile, e);
		CreateSalesPriceSync().SetRelations(masterfile, e);
	}

	/// <summary>
	/// Creates a new query for selecting data
	/// </summary>
	/// <returns>A query</returns>
	protected internal override EntityQuery GetSelectQuery()
	{
		var query = new EntityQuery(typeof(ProductEntity));
		query.AddFilter("client", GetClient());
		// A Like filter, so the id filter may match several articles, unlike the exact match in
		// GetFilterQuery.
		query.AddFilter("article", BinOpType.Like, GetIdFilter());

		return query;
	}

	/// <summary>
	/// The article that is currently processed
	/// </summary>
	private static string LocalArticle;

	/// <summary>
	/// The id of the article that is currently processed
	/// </summary>
	private static TCounter LocalArticleId;

	/// <summary>
	/// Static state is shared by every importer instance in the process; it holds only the last
	/// article set, which is why the batch size is limited to 1.
	/// </summary>
	internal static string GetCurrentArticle() => LocalArticle;

	internal static void SetCurrentArticle(string value) => LocalArticle = value;

	internal static TCounter GetCurrentArticleId() => LocalArticleId;

	internal static void SetCurrentArticleId(TCounter value) => LocalArticleId = value;

	/// <summary>
	/// Creates a filter query. For example: SAM_COMPANY for the CompanyMasterFile
	/// </summary>
	/// <param name="masterfile">A masterfile</param>
	/// <returns>A <see cref="TempTableQuery"/> based on the <see cref="IMasterFile"/></returns>
	protected internal override TempTableQuery GetFilterQuery(IMasterFile masterfile)
		=> new TempTableQuery()
			.AppendExpression("client", TempTableOperator.Equal, GetClient()).And()
			.AppendExpression("article", TempTableOperator.Equal, masterfile.Id);

	/// <summary>
	/// Maps an <see cref="IMasterFile"/> to an <see cref="ProductEntity"/>
	/// </summary>
	/// <param name="masterfile">A masterfile</param>
	/// <param name="e">An entity</param>
	protected internal override void MapToEntity(IMasterFile masterfile, ProductEntity e)
	{
		base.MapToEntity(masterfile, e);

		// Article and unit code are set after the base mapping, so these two columns keep the
		// masterfile values.
		SetAndValidateIfValueIsDifferent(e, masterfile, "Article", "article");
		SetAndValidateIfValueIsDifferent(e, masterfile, "UnitCode", "unit_code");

		// Runs last, after the explicit article and unit mappings.
		MapEntityFromMasterFile(e, masterfile);
	}

	/// <summary>
	/// Sets the autonumber to the main entity and its related entities
	/// </summary>
	/// <param name="entity">main entity</param>
	/// <param name="autoNumberId">Autonumber id</param>
	/// <param name="masterFile">master file</param>
	protected override void SetAutonumberIdOnMainAndRelatedEntities(ProductEntity entity, string autoNumberId, IMasterFile masterFile)
		=> entity.Article = autoNumberId;
}
