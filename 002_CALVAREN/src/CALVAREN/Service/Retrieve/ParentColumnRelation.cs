/*
 * Pairs a key column with the child column it matches.
 */
namespace CALVAREN.Service.Retrieve
{
    public class ParentColumnRelation
    {
        public string KeyColumn { get; set; }
        public string ChildColumn { get; set; }
    }
}
