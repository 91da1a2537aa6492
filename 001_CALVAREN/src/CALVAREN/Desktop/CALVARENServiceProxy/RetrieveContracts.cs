using System.Collections.Generic;
using System.Runtime.Serialization;

// The retrieve request's data contracts of the proxy (the same shape as the server's
// CALVAREN.Service.Retrieve classes); the contract and its other data classes are in
// CALVARENServiceContract.cs and Reference.cs.
namespace CALVAREN.Desktop.CALVARENServiceProxy
{
    [DataContract(Name = "MainSelect", Namespace = "http://services.agresso.com/CALVARENService/CALVARENService")]
    public class MainSelect
    {
        [DataMember]
        public string Sql { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string DataSetTableName { get; set; }
    }

    [DataContract(Name = "ChildSelect", Namespace = "http://services.agresso.com/CALVARENService/CALVARENService")]
    public class ChildSelect
    {
        [DataMember]
        public string SqlWithFilter { get; set; }

        [DataMember]
        public string SqlNoFilter { get; set; }

        [DataMember]
        public List<ParentColumnRelation> KeyParentColumns { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string DataSetTableName { get; set; }
    }

    [DataContract(Name = "ParentColumnRelation", Namespace = "http://services.agresso.com/CALVARENService/CALVARENService")]
    public class ParentColumnRelation
    {
        [DataMember]
        public string KeyColumn { get; set; }

        [DataMember]
        public string ChildColumn { get; set; }
    }
}
