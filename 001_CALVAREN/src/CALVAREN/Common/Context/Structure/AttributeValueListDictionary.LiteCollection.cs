using LiteDB;

namespace CALVAREN.Common.Context.Structure
{
    public partial class AttributeValueListDictionary
    {
        /// <summary>The collection of the temporary database that holds the values of large attributes.</summary>
        private static ILiteCollection<AttributeValueStructure> GetCollection(LiteDatabase db)
        {
            return db.GetCollection<AttributeValueStructure>(STATIC.LITE_DB_TABLE);
        }
    }
}
