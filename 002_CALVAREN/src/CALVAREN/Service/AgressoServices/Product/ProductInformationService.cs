/*
 * Maps the Information entries of a product master file onto article description entities. A row
 * is identified by client, current article id, Language, TextType and LineNo. MapToRelatedEntity
 * writes those key fields with the primary key check on algartdescr switched off. It also copies
 * LineNo into original_line_no and then leaves the other fields to the base class.
 */
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.AgressoServices.Base;

namespace CALVAREN.Service.AgressoServices.Product
{
    internal sealed class ProductInformationService : BaseMultipleRelationService<IProductMasterfile, ArtdescrEntity>
    {
        internal ProductInformationService(CALVAREN.Service.Base.CalvarenServiceContext ctx, Agresso.Meta.DataCarrier dataCarrier) : base(ctx, dataCarrier) { }

        #region Overrides of BaseMultipleRelationService<IProductMasterfile,ArtdescrEntity>

        protected override string RelatedMasterFileName { get { return "Information"; } }

        /// <summary>
        /// The filter has five parts and LineNo is read as an int. An entry with Language EN,
        /// TextType T and LineNo 2 matches only rows of this client and article with all three of
        /// those values.
        /// </summary>
        protected override TempTableQuery GetFilterQuery(IRelatedMasterFile relatedMasterFile)
        {
            return new TempTableQuery()
                .AppendExpression("client", TempTableOperator.Equal, Ctx.Client).And()
                .AppendExpression("article_id", TempTableOperator.Equal, ProductService.ArticleId).And()
                .AppendExpression("language", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("Language")).And()
                .AppendExpression("text_type", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<string>("TextType")).And()
                .AppendExpression("line_no", TempTableOperator.Equal, relatedMasterFile.GetFieldValue<int>("LineNo"));
        }

        protected override void BeforeEntityAction(ArtdescrEntity entity) { }

        protected override void MapToRelatedEntity(IRelatedMasterFile relatedMasterFile, ArtdescrEntity entity)
        {
            // Turn off Primary Key-Check, because contracted DLL's contain a wrong Primary Key and it can not be changed.
            CalvarenDataCarrier.PrimaryKeyOff("algartdescr");

            entity.LineNo = relatedMasterFile.GetFieldValue<int>("LineNo");
            // original_line_no gets the same number as LineNo, so LineNo 3 puts 3 in both columns.
            entity.SetInt("original_line_no", entity.LineNo);
            entity.Language = relatedMasterFile.GetFieldValue<string>("Language");
            entity.TextType = relatedMasterFile.GetFieldValue<string>("TextType");

            // Switched back on before the base mapping, so the check is skipped only for these key
            // assignments.
            CalvarenDataCarrier.PrimaryKeyOn("algartdescr");
            
            base.MapToRelatedEntity(relatedMasterFile, entity);
        }

        #endregion
    }
}
