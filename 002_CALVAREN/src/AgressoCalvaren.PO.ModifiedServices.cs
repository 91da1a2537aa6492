/// <summary>
/// Loads articles matching a filter into a data carrier through OrderQueries, and ProcessCarrier
/// later calls Delete with "algarticle" on a given carrier.
/// </summary>
internal sealed class ArticleCarrierProvider : 
	DataCarrierProvider
{
    internal override Agresso.Meta.DataCarrier CreateCarrier(string articleFilter)
    {
		var algarticle = OrderQueries.LoadArticles(articleFilter);
        return algarticle;
    }

    internal override void ProcessCarrier(Agresso.Meta.DataCarrier dataCarrier)
    {
        dataCarrier.Delete("algarticle");
    }
}
