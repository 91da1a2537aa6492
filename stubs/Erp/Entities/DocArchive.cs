// Stand-in for the ERP SDK (see README): the DocArchive entities and use cases the
// plug-in's save services call, as thin declarations over the generic entity layer.
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Meta;
using Agresso.Types;

namespace Agresso.Interface.DocArchive
{
    [Table("adsdocument", "doc_guid")]
    public class DocumentEntity : EntityBase
    {
        public DocumentEntity(IRow row) : base(row) { }
        public string DocGuid { get => Get<string>(); set => Set(value); }
        public string Title { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public string DocLibrary { get => Get<string>(); set => Set(value); }
        public string DocSystemId { get => Get<string>(); set => Set(value); }
        public string DocType { get => Get<string>(); set => Set(value); }
        public string FreeText { get => Get<string>(); set => Set(value); }
        public string CoPath { get => Get<string>(); set => Set(value); }
        public int TotalPages { get => Get<int>(); set => Set(value); }
        public int LatestRevision { get => Get<int>(); set => Set(value); }
    }

    [Table("adsindexvalue", "doc_guid", "sequence_no")]
    public class DocIndexValueEntity : EntityBase
    {
        public DocIndexValueEntity(IRow row) : base(row) { }
        public string DocGuid { get => Get<string>(); set => Set(value); }
        public int SequenceNo { get => Get<int>(); set => Set(value); }
        public string IndexValue { get => Get<string>(); set => Set(value); }
    }

    [Table("adslibrary", "client", "doc_library")]
    public class LibraryEntity : EntityBase
    {
        public LibraryEntity(IRow row) : base(row) { }
        public string Client { get => Get<string>(); set => Set(value); }
        public string DocLibrary { get => Get<string>(); set => Set(value); }
    }

    [Table("adsdoctypehead", "doc_library", "doc_type")]
    public class DocTypeHeaderEntity : EntityBase
    {
        public DocTypeHeaderEntity(IRow row) : base(row) { }
        public string DocLibrary { get => Get<string>(); set => Set(value); }
        public string DocType { get => Get<string>(); set => Set(value); }
        public string DocSystemId { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
    }
}
