/*
 * Builds SQL text for reading master files, related master files, flexi groups and transactions by
 * joining strings onto a base select query. Each public method starts from the SelectQuery of the
 * object being read, adds key and client conditions, then passes the text to an AddFilters
 * overload. That overload appends one AND condition per matching filter, built by
 * BuildQueryParameter with ToSqlLiteral and SetListFilterValue. Related master file and flexi
 * group reads return a RetrieveQuery holding an unfiltered and a filtered variant. Relation tables
 * are first wrapped in a SELECT ... INTO ##TEMPTABLE## statement that numbers rows per key as
 * rel_index. Client values come from Session.Client or CalvarenContextAlternativeClient, chosen by
 * master file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context;
using CALVAREN.Common.Helpers;
using CALVAREN.Definition.Structures;
using static Agresso.Foundation.AppContext;
using SqlOperator = CALVAREN.Common.SqlOperator;

namespace CALVAREN.DataRetriever.Handlers
{
    internal static partial class QueryHandler
    {
        /// <summary>
        /// Works in a fixed order: key condition by file name, then client condition, then filters,
        /// then ordering. The key condition comes first so that AddFixedClient finds a WHERE and
        /// appends with AND. Filters follow so their AND conditions attach to an existing WHERE.
        /// ORDER BY must be last because every step before it appends to the end of the text.
        /// </summary>
        public static string GetMasterFileQuery(IMasterFile masterFile, IEnumerable<Filter> filters)
        {
            var selectQuery = masterFile.SelectQuery;
            switch (masterFile.MasterFileName)
            {
                case "Attribute":
                case "PayScale":
                    {
            // Attribute and PayScale rows are limited to the id of the master file's attribute, as
            // resolved by AttributeHelper.
            selectQuery += " WHERE attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) +
                           "'";
                    }
                    break;

                case "Asset":
                    {
                        char comma = ',';
                        // Every asset group whose BaseAttribute equals this master file's
                        // attribute is collected. For example, groups A1 and B2 give " WHERE
                        // asset_group IN ('A1','B2')".
                        var assetGroup = CalvarenContext
                            .AssetGroupDefinitions
                            .Where(x => x.BaseAttribute == masterFile.Attribute)
                            .ToList();
                        var groupIds = string.Join(comma.ToString(), assetGroup.Select(g => "'" + g.AssetGroup + "'"));
                        selectQuery += " WHERE asset_group IN (" + groupIds + ")";
                    }
                    break;
                default:
                    break;
            }

            // Chooses the client condition. Supplier, customer and exchange rate files use their
            // alternative clients, and Role and User get no client condition at all.
            switch (masterFile.MasterFileName)
            {
                case "Supplier":
                case "SupplierGroup":
                case "SupplierFactor":
                    {
                        selectQuery = AddFixedClient(selectQuery, CalvarenContextAlternativeClient.SupplierClient);
                    }
                    break;
                case "Customer":
                case "CustomerGroup":
                case "CustomerFactor":
                    {
                        selectQuery = AddFixedClient(selectQuery, CalvarenContextAlternativeClient.CustomerClient);
                    }
                    break;
                case "ExchangeRate":
                    {
                        selectQuery = AddFixedClient(selectQuery, CalvarenContextAlternativeClient.ExchangeRateClient);
                    }
                    break;
                case "Role":
                case "User":
                    break;

                default:
                    {
                        // Every other master file name is limited to the session's client.
                        selectQuery = AddFixedClient(selectQuery, Session.Client);
                    }
                    break;
            }

            selectQuery = AddFilters(filters, masterFile, selectQuery);

            // AddOrderByKey returns an empty string for most names, so those queries have no ORDER
            // BY.
            selectQuery += AddOrderByKey(masterFile);
            return selectQuery;
        }

        /// <summary>
        /// Picks one of three routes by the related file name. Names containing "_Relation" go
        /// through the temp-table query, "Address" has its own query, and all others use the simple
        /// relation query. On the first and last routes, the query without filters and the one with
        /// filters get the same ORDER BY.
        /// </summary>
        public static RetrieveQuery GetRelatedMasterFileQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile,
            Filter[] filters)
        {
            if (relatedMasterFile.MasterFileName.Contains("_Relation"))
            {
                var temp = GetTempTableQuery(masterFile, relatedMasterFile, filters);
                var tempQuery = temp;
                var tempWebQuery = temp;

                // Filters go in before the ORDER BY because AddFilters appends its AND conditions
                // to the end of the text.
                tempWebQuery = AddFilters(filters, relatedMasterFile, tempWebQuery);
                tempWebQuery += AddRelationOrderBy(relatedMasterFile);
                tempQuery += AddRelationOrderBy(relatedMasterFile);

                return new RetrieveQuery(tempQuery, tempWebQuery);
            }

            if (relatedMasterFile.MasterFileName == "Address")
            {
                // The client here comes from the owning master file's name, not the related file's
                // name. GetAddressQuery then overrides it for User.
                return new RetrieveQuery(GetAddressQuery(masterFile, relatedMasterFile, filters, GetClientId(masterFile.MasterFileName)));
            }
            else
            {
                // The client condition is added before the filters are appended.
                var query = GetSimpleRelationMasterFileQuery(masterFile, relatedMasterFile, filters);
                var webQuery = query;

                webQuery = AddFilters(filters, relatedMasterFile, webQuery);
                webQuery += AddOrderBy(relatedMasterFile);
                query += AddOrderBy(relatedMasterFile);

                return new RetrieveQuery(query, webQuery);
            }
        }

        /// <summary>
        /// The owner master file is assigned to the flexi group before its SelectQuery is read.
        /// Only the second query of the pair carries the filters.
        /// </summary>
        public static RetrieveQuery GetFlexiGroupQuery(IMasterFile masterFile, IFlexiGroup flexiGroup, Filter[] filters)
        {
            flexiGroup.OwnerMasterFile = masterFile;

            var tempQuery = flexiGroup.SelectQuery;
            var webTempQuery = tempQuery;

            // This overload matches filters by the flexi group's DisplayName and appends AND
            // conditions without first adding WHERE 1 = 1. The select query it builds on therefore
            // needs its own WHERE clause for the result to be valid SQL.
            webTempQuery = AddFilters(filters, flexiGroup, webTempQuery);

            // Rows are ordered by line_no only when duplicates are allowed; otherwise neither
            // query has an ORDER BY.
            if (flexiGroup.AllowDuplicates)
            {
                webTempQuery += " ORDER BY line_no";
                tempQuery += " ORDER BY line_no";
            }

            return new RetrieveQuery(tempQuery, webTempQuery);
        }

        /// <summary>
        /// Uses the same base as the simple relation route, with filters applied but no ORDER BY,
        /// and returns a single string.
        /// </summary>
        public static string GetTransactionsQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, Filter[] filters)
        {
            var query = GetSimpleRelationMasterFileQuery(masterFile, relatedMasterFile, filters);

            query = AddFilters(filters, relatedMasterFile, query);

            return query;
        }

        /// <summary>
        /// A User owner forces the client to "*" whatever value is passed. The returned tuple holds
        /// the filtered query as Item1 and the unfiltered query as Item2. This is the reverse of
        /// the argument order used in the other RetrieveQuery constructions in this file.
        /// </summary>
        private static Tuple<string, string> GetAddressQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, Filter[] filters, string client)
        {
            if (masterFile.MasterFileName == "User")
            {
                client = "*";
            }

            var query = relatedMasterFile.SelectQuery + " WHERE attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "' AND client = '" + client + "'";

            var webQuery = AddFilters(filters, relatedMasterFile, query);

            return new Tuple<string, string>(webQuery, query);
        }

        /// <summary>
        /// Makes sure a WHERE exists (the check is case-sensitive) so each filter can start with
        /// AND. It then decides which table name qualifies the filter columns.
        /// </summary>
        private static string AddFilters(IEnumerable<Filter> filters, IMasterFileBase masterFile, string query)
        {
            if (!query.Contains("WHERE"))
            {
                query += " WHERE 1 = 1";
            }
            // Captures the token after each FROM or JOIN, ignoring case. For "SELECT * FROM
            // agldimvalue WHERE ..." the single match is agldimvalue. Temp-table and joined
            // queries produce several matches.
            var results = from Match match in Regex.Matches(query, @"(from|join)\s+(?<table>\S+)",
                                          RegexOptions.IgnoreCase | RegexOptions.Compiled)
                          select match.Groups["table"].Value;

            var dbTableNames = results as string[] ?? results.ToArray();

            // The table is taken from the query text only when exactly one FROM or JOIN match
            // exists. Otherwise the master file's TableName is used, which is also the alias the
            // temp-table wrappers give their outer select.
            var tableName = dbTableNames.Length == 1 ? dbTableNames[0] : masterFile.TableName;

            if (filters != null)
            {
                // Only filters whose MasterFileName equals this file's name are applied. First
                // throws InvalidOperationException when no field has the filter's FieldName. A '*'
                // in the value becomes the SQL wildcard '%'. For example, "AB*" with Like on
                // dim_value appends " AND agldimvalue.dim_value LIKE 'AB%'".
                filters.Where(filter => filter.MasterFileName == masterFile.MasterFileName)
                .ToList()
                    .ForEach(filter =>
                  {
                      var field = masterFile.Fields.First(f => f.FieldName == filter.FieldName);
                      query += " AND " + tableName + "." + field.DatabaseName + " " + BuildQueryParameter(field.FieldType, filter.Operator, filter.Value?.Replace('*', '%'));
                  });
            }

            return query;
        }

        /// <summary>
        /// For each relation table, produces "SELECT t.* INTO ##TEMPTABLE## FROM (inner select) AS
        /// t WHERE t.client = session client". The inner select adds rel_index as row_number()
        /// minus one, which makes it zero-based within each partition. Three rows with the same key
        /// and rel_attr_id therefore get 0, 1 and 2 in the partition's ORDER BY sequence.
        /// </summary>
        private static string GetTempTableQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, IEnumerable<Filter> filters)
        {
            string tempQuery;
            switch (relatedMasterFile.TableName)
            {
                case "algrelvalue":
                    {
                        // Joins the article table to bring its article column into each row. Rows
                        // are kept only where the relation belongs to the master file's attribute,
                        // and they are partitioned per article_id and rel_attr_id.
                        tempQuery = "SELECT algrelvalue.* INTO ##TEMPTABLE## FROM (";
                        tempQuery += "SELECT a.article, algrelvalue.*, row_number() OVER " +
                                     "(PARTITION BY algrelvalue.article_id, algrelvalue.rel_attr_id ORDER BY r.sort_order, r.rel_attr_id, algrelvalue.rel_value)-1" +
                                     " AS rel_index FROM algrelvalue " +
                                     "INNER JOIN algarticle a ON a.client = algrelvalue.client" +
                                     " AND a.article_id = algrelvalue.article_id " +
                                     " INNER JOIN aglrelation r ON r.client = algrelvalue.client" +
                                     " AND r.attribute_id = '" +
                                     AttributeHelper.GetAttributeId(masterFile.Attribute) +
                                     "'" +
                                     "AND r.rel_attr_id = algrelvalue.rel_attr_id " +
                                     "WHERE algrelvalue.client = '" + Session.Client + "'";
                        tempQuery += ") AS algrelvalue WHERE algrelvalue.client = '" + Session.Client + "'";
                    }
                    break;
                case "aprposrelvalue":
                    {
                        tempQuery = "SELECT aprposrelvalue.* INTO ##TEMPTABLE## FROM (";
                        tempQuery += "SELECT aprposrelvalue.*, ";
                        // For a PersonnelEmployment parent, resource_id is added to the partition
                        // and rows are numbered by sequence, not by date_from.
                        if (relatedMasterFile.ParentMasterFile.MasterFileName == "PersonnelEmployment") // in this case ignore dates
                        {
                            tempQuery += "row_number() OVER " +
                                         "(PARTITION BY aprposrelvalue.post_id, aprposrelvalue.resource_id, aprposrelvalue.rel_attr_id ORDER BY aprposrelvalue.resource_id,aprposrelvalue.sequence_ref,aprposrelvalue.sequence_no)-1 AS rel_index, ";
                        }
                        else
                        {
                            tempQuery += "row_number() OVER " +
                                         "(PARTITION BY aprposrelvalue.post_id, aprposrelvalue.rel_attr_id ORDER BY aprposrelvalue.date_from)-1 AS rel_index, ";
                        }

                        // Extract bflags from binary value
                        switch (CalvarenContext.DataBaseProvider)
                        {
                            // SQL Server has no bitwise AND here, so each bit is tested by integer
                            // division followed by MOD 2. For bflag 9: 9/1 mod 2 = 1, 9/2 = 4 mod
                            // 2 = 0, 9/4 = 2 mod 2 = 0, 9/8 = 1 mod 2 = 1. That sets bflag_1 and
                            // bflag_4. default_relation reads the 128 bit.
                            case DbProvider.MsSqlServer:
                                tempQuery += "case when ({fn MOD(aprposrelvalue.bflag/1, 2)} > 0) then 1 else 0 end AS bflag_1, " +
                                             "case when ({fn MOD(aprposrelvalue.bflag/2, 2)} > 0) then 1 else 0 end AS bflag_2, " +
                                             "case when ({fn MOD(aprposrelvalue.bflag/4, 2)} > 0) then 1 else 0 end AS bflag_3, " +
                                             "case when ({fn MOD(aprposrelvalue.bflag/8, 2)} > 0) then 1 else 0 end AS bflag_4, " +
                                             "case when ({fn MOD(aprposrelvalue.bflag/128, 2)} > 0) then 1 else 0 end AS default_relation ";
                                break;
                            case DbProvider.Oracle:
                                // Oracle tests the same bits directly with BITAND, giving the same
                                // five 0/1 columns as the SQL Server branch.
                                tempQuery += "case when (BITAND(aprposrelvalue.bflag,1) > 0) then 1 else 0 end AS bflag_1, " +
                                             "case when (BITAND(aprposrelvalue.bflag,2) > 0) then 1 else 0 end AS bflag_2, " +
                                             "case when (BITAND(aprposrelvalue.bflag,4) > 0) then 1 else 0 end AS bflag_3, " +
                                             "case when (BITAND(aprposrelvalue.bflag,8) > 0) then 1 else 0 end AS bflag_4, " +
                                             "case when (BITAND(aprposrelvalue.bflag, 128) > 0) then 1 else 0 end AS default_relation ";
                                break;
                        }

                        tempQuery += " FROM aprposrelvalue " +
                                     " INNER JOIN aglrelation r ON r.client = aprposrelvalue.client" +
                                     " AND r.attribute_id = '" +
                                     AttributeHelper.GetAttributeId(masterFile.Attribute) +
                                     "' AND r.rel_attr_id = aprposrelvalue.rel_attr_id";
                        tempQuery += " WHERE r.client = '" + Session.Client + "'";
                        // For a Position parent, only rows with an empty resource_id are kept.
                        if (relatedMasterFile.ParentMasterFile.MasterFileName == "Position")
                        {
                            tempQuery += " AND aprposrelvalue.resource_id = ''";
                        }
                        tempQuery += ") AS aprposrelvalue WHERE aprposrelvalue.client = '" + Session.Client + "'";
                    }
                    break;
                case "aglrelvalue":
                    // Three variants share one join to the relation rows for this attribute.
                    // Attribute also joins agldimvalue and Account also joins aglaccounts, each to
                    // bring in period_from. The row_number column is added afterwards by string
                    // insertion, not written into each variant.
                    if (masterFile.MasterFileName == "Attribute")
                    {
                        tempQuery = "SELECT aglrelvalue.*, d.period_from INTO ##TEMPTABLE## FROM " +
                                    "aglrelvalue " +
                                    " INNER JOIN agldimvalue d ON d.client = aglrelvalue.client AND d.dim_value = aglrelvalue.att_value AND d.attribute_id = aglrelvalue.attribute_id" +
                                    " INNER JOIN aglrelation r ON r.client = aglrelvalue.client AND r.attribute_id = aglrelvalue.attribute_id AND r.rel_attr_id = aglrelvalue.rel_attr_id " +
                                    "WHERE r.client = '" + Session.Client + "' AND r.attribute_id = '" +
                                    AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                    }
                    else if (masterFile.MasterFileName == "Account")
                    {
                        tempQuery = "SELECT aglrelvalue.*, a.period_from INTO ##TEMPTABLE## FROM " +
                                    "aglrelvalue " +
                                    " INNER JOIN aglaccounts a ON a.client = aglrelvalue.client AND a.account = aglrelvalue.att_value" +
                                    " INNER JOIN aglrelation r ON r.client = aglrelvalue.client AND r.attribute_id = aglrelvalue.attribute_id AND r.rel_attr_id = aglrelvalue.rel_attr_id " +
                                    "WHERE r.client = '" + Session.Client + "' AND r.attribute_id = '" +
                                    AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                    }
                    else
                    {
                        tempQuery = "SELECT aglrelvalue.* INTO ##TEMPTABLE## FROM " +
                                    "aglrelvalue " +
                                    " INNER JOIN aglrelation r ON r.client = aglrelvalue.client AND r.attribute_id = aglrelvalue.attribute_id AND r.rel_attr_id = aglrelvalue.rel_attr_id " +
                                    "WHERE r.client = '" + Session.Client + "' AND r.attribute_id = '" +
                                    AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                    }
                    // rel_index is partitioned per att_value and rel_attr_id and ordered by
                    // relation sort order, then date_from, then rel_value.
                    var newString = ", row_number() OVER " +
                                    "(PARTITION BY " + // insert row_number window functions
                                    " aglrelvalue.att_value, aglrelvalue.rel_attr_id ORDER BY r.sort_order,r.rel_attr_id,aglrelvalue.date_from,aglrelvalue.rel_value)-1 AS rel_index ";
                    // The column is inserted just before the first "INTO", which in every variant
                    // follows the select list. The INTO clause is then removed, and the whole
                    // statement becomes the inner select of the wrapper. The result has the same
                    // shape as the other cases, e.g. "SELECT aglrelvalue.* INTO ##TEMPTABLE## FROM
                    // (SELECT aglrelvalue.* , row_number() ... FROM aglrelvalue ...) AS
                    // aglrelvalue WHERE ...".
                    var insertPos = tempQuery.IndexOf("INTO", StringComparison.Ordinal);
                    tempQuery = tempQuery.Substring(0, insertPos) + newString + tempQuery.Substring(insertPos);
                    tempQuery = tempQuery.Replace("INTO ##TEMPTABLE## ", "");
                    tempQuery = "SELECT aglrelvalue.* INTO ##TEMPTABLE## FROM (" + tempQuery;
                    tempQuery += ") AS aglrelvalue WHERE aglrelvalue.client = '" + Session.Client + "'";
                    break;
                case "ahsrelvalue":
                    {
                        // Partitions per resource_id and rel_attr_id. The relation join uses the
                        // attribute id written in the text rather than the master file's
                        // attribute.
                        tempQuery = "SELECT ahsrelvalue.* INTO ##TEMPTABLE## FROM (";
                        tempQuery += "SELECT ahsrelvalue.*, " +
                                     "row_number() OVER " +
                                     "(PARTITION BY ahsrelvalue.resource_id, ahsrelvalue.rel_attr_id ORDER BY r.sort_order, r.rel_attr_id, ahsrelvalue.date_from, ahsrelvalue.rel_value)-1" +
                                     " AS rel_index FROM ahsrelvalue " +
                                     "INNER JOIN aglrelation r ON r.client = ahsrelvalue.client" +
                                     "            AND r.attribute_id = 'C0' AND r.rel_attr_id = ahsrelvalue.rel_attr_id " +
                                     "WHERE r.client = '" +
                                     Session.Client + "' ";
                        tempQuery += ") AS ahsrelvalue " +
                                     "WHERE ahsrelvalue.client = '" + Session.Client + "'";
                    }
                    break;
                case "aatrelvalue":
                    {
                        // Joins the relation rows on the value row's own attribute_id, so no
                        // attribute id from the master file is used. Rows are partitioned per
                        // asset_id and rel_attr_id.
                        tempQuery = "SELECT aatrelvalue.* INTO ##TEMPTABLE## FROM (";
                        tempQuery += "SELECT aatrelvalue.*, " +
                                     "row_number() OVER " +
                                     "(PARTITION BY aatrelvalue.asset_id, aatrelvalue.rel_attr_id ORDER BY r.sort_order, r.rel_attr_id, aatrelvalue.date_from, aatrelvalue.rel_value)-1" +
                                     " AS rel_index FROM aatrelvalue " +
                                     "INNER JOIN aglrelation r ON r.client = aatrelvalue.client" +
                                     "            AND r.rel_attr_id = aatrelvalue.rel_attr_id" +
                                     "            AND r.attribute_id = aatrelvalue.attribute_id " +
                                     "WHERE r.client = '" + Session.Client + "' ";
                        tempQuery += ") AS aatrelvalue "+
                                     "WHERE aatrelvalue.client = '" + Session.Client + "'";
                    }
                    break;
                default:
                    // Any other table name is used as given and is assumed to have att_value,
                    // rel_attr_id and rel_value columns. These are partitioned and ordered like
                    // aglrelvalue but without date_from.
                    tempQuery = "SELECT " + relatedMasterFile.TableName + ".* INTO ##TEMPTABLE## FROM (";
                    tempQuery += "SELECT " + relatedMasterFile.TableName + ".*, " +
                    "row_number() OVER " +
                    "(PARTITION BY " + relatedMasterFile.TableName + ".att_value, " + relatedMasterFile.TableName + ".rel_attr_id ORDER BY r.sort_order,r.rel_attr_id," +
                    relatedMasterFile.TableName + ".rel_value)-1" +
                    " AS rel_index " +
                    " FROM " +
                    relatedMasterFile.TableName + " " +
                        " INNER JOIN aglrelation r ON r.client = " + relatedMasterFile.TableName + ".client AND r.attribute_id = '" +
                        AttributeHelper.GetAttributeId(masterFile.Attribute) +
                        "' AND r.rel_attr_id = " + relatedMasterFile.TableName + ".rel_attr_id " +
                        "WHERE r.client = '" + Session.Client + "'";
                    tempQuery += ") AS " + relatedMasterFile.TableName + " WHERE " + relatedMasterFile.TableName + ".client = '" + Session.Client + "'";
                    break;
            }

            return tempQuery;
        }

        /// <summary>
        /// Supplies the ordering applied when reading the temp table. It is separate from the ORDER
        /// BY inside row_number, which only decides the rel_index values.
        /// </summary>
        private static string AddRelationOrderBy(IRelatedMasterFile relatedMasterFile)
        {
            switch (relatedMasterFile.TableName)
            {
                case "aglrelvalue":
                case "ahsrelvalue":
                case "aatrelvalue":
                    return " ORDER BY " + relatedMasterFile.TableName + ".date_from," + relatedMasterFile.TableName + ".rel_value";

                case "algrelvalue":
                    return " ORDER BY " + relatedMasterFile.TableName + ".rel_value";

                case "aprposrelvalue":
                    // Matches the PersonnelEmployment branch of GetTempTableQuery, which orders by
                    // resource and sequence instead of by date.
                    if (relatedMasterFile.ParentMasterFile.MasterFileName == "PersonnelEmployment") // in this case ignore dates
                    {
                        return " ORDER BY " + relatedMasterFile.TableName + ".resource_id, " + relatedMasterFile.TableName + ".sequence_ref," + relatedMasterFile.TableName + ".sequence_no";
                    }
                    else
                    {
                        return " ORDER BY " + relatedMasterFile.TableName + ".rel_attr_id, " + relatedMasterFile.TableName + ".rel_value," + relatedMasterFile.TableName + ".date_from";
                    }

                default:
                    return " ORDER BY " + relatedMasterFile.TableName + ".rel_value";
            }
        }

        /// <summary>
        /// Any name containing "User" gets no client condition. Others get the client chosen by
        /// GetClientId for the related file's own name. Attribute_Language is also limited to the
        /// owner's attribute id, appended with AND after the client condition.
        /// </summary>
        private static string GetSimpleRelationMasterFileQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, IEnumerable<Filter> filters)
        {
            var query = relatedMasterFile.SelectQuery;
            if (!relatedMasterFile.MasterFileName.Contains("User"))
            {
                query = AddFixedClient(query, GetClientId(relatedMasterFile.MasterFileName));
            }

            if (relatedMasterFile.MasterFileName == "Attribute_Language")
            {
                query += " AND attribute_id = '" +
                         AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
            }
            return query;
        }

        /// <summary>
        /// Only four master file names get an ORDER BY, each on its key columns. Every other name
        /// gets an empty string.
        /// </summary>
        private static string AddOrderByKey(IMasterFile masterFile)
        {
            var file = masterFile;
            if (file.MasterFileName == "TransactionDocumentArchive") return " ORDER BY " + masterFile.TableName + ".voucher_no, " + masterFile.TableName + ".sequence_no";
            if (masterFile.MasterFileName == "PersonnelEmployment") return " ORDER BY " + masterFile.TableName + ".resource_id";
            if (masterFile.MasterFileName == "PurchaseOrderAmendment") return " ORDER BY " + masterFile.TableName + ".order_id";
            if (masterFile.MasterFileName == "Requisition") return " ORDER BY " + masterFile.TableName + ".order_id";

            return "";
        }

        /// <summary>
        /// Only three related file names get an ORDER BY. The others return an empty string, so
        /// both queries of the pair stay unordered.
        /// </summary>
        private static string AddOrderBy(IRelatedMasterFile relatedMasterFile)
        {
            switch (relatedMasterFile.MasterFileName)
            {
                case "PurchaseOrderAmendment_Details":
                    return " ORDER BY " + relatedMasterFile.TableName + ".order_id, " + relatedMasterFile.TableName + ".line_no, " + relatedMasterFile.TableName + ".sequence_no";
                case "Requisition_Details":
                    return " ORDER BY " + relatedMasterFile.TableName + ".order_id, " + relatedMasterFile.TableName + ".line_no, " + relatedMasterFile.TableName + ".sequence_no";

                case "Requisition_Sundry":
                    return " ORDER BY " + relatedMasterFile.TableName + ".voucher_no, " + relatedMasterFile.TableName + ".sequence_no";
            }
            return "";
        }



        /// <summary>
        /// Unlike the master file overload, columns are not qualified with a table name, and the
        /// filter list is enumerated without a null check.
        /// </summary>
        private static string AddFilters(IEnumerable<Filter> filters, IFlexiGroup flexiGroup, string query)
        {
            filters.Where(filter => filter.MasterFileName == flexiGroup.DisplayName)
                .ToList()
                .ForEach(filter =>
                {
                    var field = flexiGroup.FlexiFields.First(f => f.FieldName == filter.FieldName);
                    query += " AND " + field.DatabaseName + " " +
                             BuildQueryParameter(field.FieldType, filter.Operator,
                                 filter.Value?.Replace('*', '%'));
                });
            return query;
        }

        /// <summary>
        /// If the query contains the text {CalvarenContext.Client}, every occurrence is replaced
        /// and no condition is appended. Otherwise "client = 'X1'" is added after WHERE or AND. For
        /// example, "SELECT * FROM t" with client X1 becomes "SELECT * FROM t WHERE client = 'X1'".
        /// </summary>
        private static string AddFixedClient(string query, string client)
        {
            if (query.Contains("{CalvarenContext.Client}"))
            {
                return query.Replace("{CalvarenContext.Client}", client);
            }
            if (!query.Contains("WHERE"))
            {
                return query + " WHERE client = '" + client + "'";
            }
            return query + " AND client = '" + client + "'";
        }

        /// <summary>
        /// Maps master file names to clients in the same way as the second switch in
        /// GetMasterFileQuery. It also covers Personnel_Supplier, and it returns the session client
        /// for Role and User.
        /// </summary>
        private static string GetClientId(string masterFileName)
        {
            switch (masterFileName)
            {
                case "SupplierGroup":
                case "SupplierFactor":
                case "Supplier":
                case "Personnel_Supplier":
                    return CalvarenContextAlternativeClient.SupplierClient;
                case "CustomerGroup":
                case "CustomerFactor":
                case "Customer":
                    return CalvarenContextAlternativeClient.CustomerClient;
                case "ExchangeRate":
                    return CalvarenContextAlternativeClient.ExchangeRateClient;
                default:
                    return Session.Client;
            }
        }

        /// <summary>
        /// DateTime values go through ConvertValueToCalvaren first, so each comma-separated part is
        /// converted before the operator text is built. An operator not listed here throws.
        /// </summary>
        private static string BuildQueryParameter(Type type, SqlOperator op, string paramValue)
        {
            if (type == typeof(DateTime))
            {
                paramValue = ConvertValueToCalvaren(paramValue);
            }
            switch (op)
            {
                case SqlOperator.Like:
                    // Only single quotes are doubled; the value is otherwise used as the pattern,
                    // with '*' already changed to '%' by the callers.
                    return "LIKE '" + paramValue?.Replace("'", "''") + "'";
                case SqlOperator.NotLike:
                    // A value without '%' is wrapped in '%' on both sides. For example, "abc"
                    // gives NOT LIKE '%abc%', while "ab%" gives NOT LIKE 'ab%'.
                    return paramValue.Contains('%') ? "NOT LIKE '" + paramValue.Replace("'", "''") + "'" : "NOT LIKE '%" + paramValue.Replace("'", "''") + "%'";
                case SqlOperator.Equal:
                    return "= " + ToSqlLiteral(paramValue);
                case SqlOperator.NotEqual:
                    return "!= " + ToSqlLiteral(paramValue);
                case SqlOperator.Between:
                    // All spaces are removed before splitting on commas. For example, "10 , 20"
                    // gives "BETWEEN 10 and 20", and "a,b" gives "BETWEEN 'a' and 'b'".
                    return "BETWEEN " + string.Join(" and ", paramValue.Replace(" ", "").Split(',').Select(ToSqlLiteral));
                case SqlOperator.NotBetween:
                    return "NOT BETWEEN " + string.Join(" and ", paramValue.Replace(" ", "").Split(',').Select(ToSqlLiteral));
                case SqlOperator.GreaterThan:
                    return "> " + ToSqlLiteral(paramValue);
                case SqlOperator.GreaterThanOrEqualTo:
                    return ">= " + ToSqlLiteral(paramValue);
                case SqlOperator.LessThan:
                    return "< " + ToSqlLiteral(paramValue);
                case SqlOperator.LessThanOrEqualTo:
                    return "<= " + ToSqlLiteral(paramValue);
                case SqlOperator.InList:
                    // The list is split on commas and each item is quoted or left bare by
                    // SetListFilterValue according to the field type.
                    return "IN (" + SetListFilterValue(paramValue, type) + ")";
                case SqlOperator.NotInList:
                    return "NOT IN (" + SetListFilterValue(paramValue, type) + ")";
                case SqlOperator.Empty:
                    // Empty and NotEmpty compare with a one-space string, not with NULL or an
                    // empty string.
                    return "= ' '";
                case SqlOperator.NotEmpty:
                    return "!= ' '";
                case SqlOperator.True:
                    return "= 1";
                case SqlOperator.False:
                    return "= 0";
                default:
                    throw new Exception("Operator not defined");
            }
        }

        /// <summary>
        /// Text that is already a single-quoted literal with doubled inner quotes, or a plain
        /// decimal number, is returned trimmed and unchanged. Anything else is quoted with its
        /// quotes doubled. For example, "42" stays 42 and "-3.5" stays -3.5. "a'b" becomes 'a''b',
        /// ".5" and "1e5" become quoted strings, and null becomes ''.
        /// </summary>
        internal static string ToSqlLiteral(string value)
        {
            var trimmed = value?.Trim() ?? "";
            if (Regex.IsMatch(trimmed, @"^(?:'(?:[^']|'')*'|[+-]?\d+(?:\.\d+)?)\z"))
            {
                return trimmed;
            }
            return "'" + trimmed.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Null or empty input is returned as it came. Otherwise each comma part is converted on
        /// its own and the parts are rejoined with commas, so "d1,d2" becomes the converted d1 and
        /// d2 joined by ",".
        /// </summary>
        private static string ConvertValueToCalvaren(string paramValue)
        {
            if (!string.IsNullOrEmpty(paramValue))
            {
                var convertedDates = paramValue.Split(',').Select(ConvertDateToCalvaren).ToList();

                return string.Join(",", convertedDates.ToArray());
            }
            return paramValue;
        }

        /// <summary>
        /// String fields always get quotes, even for numeric text: "1, 2" gives '1','2'. Other
        /// types go through ToSqlLiteral, so "1, 2" gives 1,2 and non-numeric items are still
        /// quoted.
        /// </summary>
        private static string SetListFilterValue(string values, Type type)
        {
            var filterValues = values.Split(',').ToList();

            for (int i = 0; i < filterValues.Count; i++)
            {
                if (type == typeof(string))
                {
                    filterValues[i] = "'" + filterValues[i].Trim().Replace("'", "''") + "'";
                }
                else
                {
                    filterValues[i] = ToSqlLiteral(filterValues[i]);
                }
            }

            values = string.Join(",", filterValues.ToArray());

            return values;
        }

        /// <summary>
        /// A value such as "d1 and d2" is split on spaces. Each word not containing "and" is passed
        /// to ConvertDateToFormat, and the words are rejoined with single spaces. A value without
        /// "and" is converted as a whole.
        /// </summary>
        private static string ConvertDateToCalvaren(string paramValue)
        {
            if (paramValue.ToLower().Contains("and"))
            {
                string[] split = paramValue.Split(' ');
                for (int i = 0; i < split.Length; i++)
                {
                    if (!split[i].Contains("and"))
                    {
                        split[i] = ConvertDateToFormat(split[i]);
                    }
                }
                return string.Join(" ", split.ToArray());
            }
            return ConvertDateToFormat(paramValue);
        }
    }
}
