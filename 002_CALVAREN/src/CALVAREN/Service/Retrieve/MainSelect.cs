/*
 * Names and SQL text for one main table retrieval.
 */
namespace CALVAREN.Service.Retrieve
{
    public class MainSelect
    {
        public string DataSetTableName { get; set; }
        public string TableName { get; set; }
        public string Sql { get; set; }
    }
}
