// Stand-in for the ERP SDK (see README): list services, which give the allowed values (value and
// description) of a field for a company, as the plug-in's data-list restrictions call them; the ERP's
// system-value list service reads the value list named by the field (asysvaluelist with its titles).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Agresso.Foundation;

namespace Agresso.Data
{
    /// <summary>The part of a list to read; AllRows reads the whole list.</summary>
    public sealed class BatchOffset
    {
        public static readonly BatchOffset AllRows = new BatchOffset(0, int.MaxValue);

        public BatchOffset(int first, int count)
        {
            First = first;
            Count = count;
        }

        public int First { get; }
        public int Count { get; }
    }

    /// <summary>The company, field and table a list is asked for.</summary>
    public sealed class DataListContext
    {
        public DataListContext(ClientContext client, string fieldName, string tableName)
        {
            Client = client;
            FieldName = fieldName;
            TableName = tableName;
        }

        public ClientContext Client { get; }
        public string FieldName { get; }
        public string TableName { get; }
    }

    public sealed class DataListItem
    {
        public object Value { get; set; }
        public string Description { get; set; }
    }

    public class DataList : List<DataListItem>
    {
    }

    public interface IListService
    {
        DataList GetList(DataListContext context, BatchOffset offset);
    }

    /// <summary>
    /// Names a list service by its type and assembly; the service is created with the arguments text
    /// when its constructor takes one, else without.
    /// </summary>
    public sealed class ListServiceDescriptor
    {
        private readonly string _type;
        private readonly string _assembly;
        private readonly string _arguments;

        public ListServiceDescriptor(string type, string assembly, string name, string arguments)
        {
            _type = type;
            _assembly = assembly;
            _arguments = arguments;
        }

        public IListService Service
        {
            get
            {
                var type = Assembly.Load(_assembly).GetType(_type, true);
                return (IListService)(type.GetConstructor(new[] { typeof(string) }) != null
                    ? Activator.CreateInstance(type, _arguments)
                    : Activator.CreateInstance(type));
            }
        }
    }

    /// <summary>The values of the system value list named by the field, in their order, with their titles.</summary>
    public sealed class SystemValueListService : IListService
    {
        public DataList GetList(DataListContext context, BatchOffset offset)
        {
            var sql = new Sql(@"SELECT v.description1 AS value, t.title AS description
                                FROM asysvaluelist v INNER JOIN asystitlesen t ON t.title_no = v.title_no
                                WHERE v.name = @name ORDER BY v.sequence_no");
            sql["name"] = context.FieldName;
            using (var table = new DataTable())
            {
                DatabaseContext.Current.Read(sql, table);
                var list = new DataList();
                list.AddRange(table.Rows.Cast<DataRow>().Skip(offset.First).Take(offset.Count)
                    .Select(row => new DataListItem { Value = row["value"], Description = row["description"].ToString() }));
                return list;
            }
        }
    }
}
