/*
 * Loads data for an article ID through OrderQueries into a carrier, and processing that carrier
 * deletes its algarticle table.
 */
using Agresso.Meta;

using CALVAREN.Common;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Definition.Structures;
using CALVAREN.EntityDefinition.Structures;

namespace CALVAREN.Updater.Updaters
{
    internal sealed class ArticleCarrierMapper : DataCarrierMapper
    {
		internal override DataCarrier CreateCarrier(string articleId)
		{
			return OrderQueries.LoadArticles(articleId);
		}

		internal override void ProcessCarrier(DataCarrier carrier)
		{
			carrier.Delete("algarticle");
		}
    }
}
