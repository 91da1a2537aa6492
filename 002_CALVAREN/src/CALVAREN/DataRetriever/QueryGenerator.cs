/*
 * Turns master-file, related-master-file and flexi-group definitions into SQL SELECT text by
 * string concatenation. Each public builder starts from the definition's own SelectQuery or from
 * hand-built relation SQL, narrows it by client or attribute, appends user filters through
 * InsertFilters, and finally appends an ORDER BY chosen by master-file or table name. The related
 * and flexi-group builders return a RetrieveQuery built from two strings: a reload text without
 * user filters and a staging text that carries them. Client values come from the session or, for
 * supplier, customer and exchange-rate files, from CalvarenContextAlternativeClient. Filters are
 * appended after any client condition so that they join with AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Agresso.Foundation;
using CALVAREN.Common;
using CALVAREN.Common.Context;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Helpers;
using CALVAREN.DataRetriever.Handlers;
using CALVAREN.Definition.Structures;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.DataRetriever
{
    /// <summary>
    ///     Generates queries for fetching master file and related master file records.
    /// </summary>
    internal static class QueryGenerator
    {
        /// <summary>
        ///     Build a standard master file select query
        /// </summary>
        /// <param name="masterFile"></param>
        /// <param name="filters"></param>
        public static string BuildSelectQuery(IMasterFile masterFile, IEnumerable<Filter> filters)
        {
            // The definition's base SELECT is the starting text. Every later step appends to or
            // rewrites this string, so the order of the steps below matters.
            var returnValue = masterFile.SelectQuery;

            // Attribute-scoped files get their WHERE clause first. Because this runs before
            // SubstituteClient, a query without a client placeholder then receives " AND client =
            // ..." instead of a second WHERE.
            switch (masterFile.MasterFileName)
            {
                case "Attribute":
                case "PayScale":
                    // Attribute and PayScale share one condition on the attribute id derived from
                    // the master file's Attribute.
                    returnValue += " WHERE attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                    break;
                case "Asset":
                    // Only asset group definitions whose BaseAttribute equals this master file's
                    // Attribute are kept. Their AssetGroup values become a quoted, comma-separated
                    // IN list, e.g. groups G1 and G2 give IN ('G1','G2').
                    var filteredAssetGroupDefinitions = CalvarenContext.AssetGroupDefinitions.Where(assetGroupDefinition => assetGroupDefinition.BaseAttribute == masterFile.Attribute)
                        .ToList();

                    var assetGroups = string.Join(
                        ",",
                        filteredAssetGroupDefinitions.Select(assetGroupDefinition => "'" + assetGroupDefinition.AssetGroup + "'")
                    );

                    returnValue += " WHERE asset_group IN (" + assetGroups + ")";
                    break;
            }

            // The second pass picks the client value. Supplier, customer and exchange-rate files
            // use their alternative clients, Role and User get no client condition at all, and
            // every other name uses the session client.
            switch (masterFile.MasterFileName)
            {
                case "Supplier":
                case "SupplierGroup":
                case "SupplierFactor":
                    returnValue = SubstituteClient(returnValue, CalvarenContextAlternativeClient.SupplierClient);
                    break;
                case "Customer":
                case "CustomerGroup":
                case "CustomerFactor":
                    returnValue = SubstituteClient(returnValue, CalvarenContextAlternativeClient.CustomerClient);
                    break;
                case "ExchangeRate":
                    returnValue = SubstituteClient(returnValue, CalvarenContextAlternativeClient.ExchangeRateClient);
                    break;
                case "Role":
                case "User":
                    break;
                default:
                    returnValue = SubstituteClient(returnValue, AppContext.Session.Client);
                    break;
            }

            // User filters go in after the client condition so each one is joined with AND.
            // InsertFilters adds " WHERE 1 = 1" only when no WHERE exists yet, as for Role or User
            // without one.
            returnValue = InsertFilters(filters, masterFile, returnValue);

            // The ORDER BY must come last. An empty string is appended for files without a special
            // order.
            returnValue += BuildOrderForMasterFile(masterFile);
            return returnValue;
        }

        /// <summary>
        ///     Build a relation select query
        /// </summary>
        /// <param name="masterFile"></param>
        /// <param name="relatedMasterFile"></param>
        /// <param name="filters"></param>
        public static RetrieveQuery BuildRelatedRetrieveQuery(IMasterFile masterFile,
            IRelatedMasterFile relatedMasterFile,
            Filter[] filters)
        {
            // Two variants are built: reloadQuery without user filters and stagingQuery with them.
            // Both receive the same ORDER BY.
            string stagingQuery = null;
            string reloadQuery;
            // Names containing _Relation use the hand-written relation SQL, which adds a rel_index
            // column and a SELECT ... INTO ##TEMPTABLE## wrapper.
            if (relatedMasterFile.MasterFileName.Contains("_Relation"))
            {
                var buildRelationQueries = BuildRelationQueries(masterFile, relatedMasterFile, filters);
                stagingQuery = buildRelationQueries;
                reloadQuery = buildRelationQueries;
                // Filters are inserted before the ORDER BY is appended, because AND conditions
                // placed after an ORDER BY would not form valid SQL.
                stagingQuery = InsertFilters(filters, relatedMasterFile, stagingQuery);
                stagingQuery += BuildOrderForRelation(relatedMasterFile);
                reloadQuery += BuildOrderForRelation(relatedMasterFile);
            }
            else if (relatedMasterFile.MasterFileName == "Address")
            {
                // Address returns straight away. Its client is chosen from the owning master
                // file's name, not from the related file's name.
                return new RetrieveQuery(BuildAddressQuery(masterFile, relatedMasterFile, filters, GetAlternativeClient(masterFile.MasterFileName)));
            }
            else
            {
                // Any other related file starts from its own SelectQuery with client substitution,
                // plus an attribute condition for Attribute_Language.
                reloadQuery = stagingQuery = BuildRelatedMasterFileQuery(masterFile, relatedMasterFile, filters);
                stagingQuery = InsertFilters(filters, relatedMasterFile, stagingQuery);
                stagingQuery += BuildOrderForRelatedMasterFile(relatedMasterFile);
                reloadQuery += BuildOrderForRelatedMasterFile(relatedMasterFile);
            }

            return new RetrieveQuery(reloadQuery, stagingQuery);
        }

        /// <summary>
        ///     Generate a FlexiGroup select query
        /// </summary>
        public static RetrieveQuery BuildFlexiGroupRetrieveQuery(IMasterFile masterFile, IFlexiGroup flexiGroup, Filter[] filters)
        {
            // The flexi group is tied to this master file before its SelectQuery is read.
            flexiGroup.OwnerMasterFile = masterFile;

            string stagingQuery = null;
            // No client substitution is done here. Reload and staging both start from the flexi
            // group's own SelectQuery text.
            var selectQuery = flexiGroup.SelectQuery;
            var reloadQuery = selectQuery;
            stagingQuery = selectQuery;

            // Filter it
            stagingQuery = InsertFilters(filters, flexiGroup, stagingQuery);

            // Only groups that allow duplicate rows are ordered by line_no. All other groups get
            // no ORDER BY.
            if (flexiGroup.AllowDuplicates)
            {
                stagingQuery += " ORDER BY line_no";
                reloadQuery += " ORDER BY line_no";
            }

            return new RetrieveQuery(reloadQuery, stagingQuery);
        }

        /// <summary>
        /// Follows the same steps as the plain related-file branch of BuildRelatedRetrieveQuery,
        /// but returns only the filtered text and adds no ORDER BY.
        /// </summary>
        public static string BuildRelatedSelectQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, Filter[] filters)
        {
            var stagingQuery = BuildRelatedMasterFileQuery(masterFile, relatedMasterFile, filters);

            stagingQuery = InsertFilters(filters, relatedMasterFile, stagingQuery);
            return stagingQuery;
        }

        #region Private methods
        /// <summary>
        ///     Build an address query
        /// </summary>
        /// <param name="masterFile"></param>
        /// <param name="relatedMasterFile"></param>
        /// <param name="filters"></param>
        /// <param name="alternativeClient"></param>
        private static Tuple<string, string> BuildAddressQuery(IMasterFile masterFile,
            IRelatedMasterFile relatedMasterFile,
            Filter[] filters,
            string alternativeClient)
        {
            // User master files read addresses with the client '*' in place of the alternative
            // client.
            if (masterFile.MasterFileName == "User")
            {
                alternativeClient = "*";
            }

            // The reload text is the related SelectQuery narrowed to the owning file's attribute
            // id and the client. The staging text is the same plus user filters. Item1 holds
            // staging and Item2 holds reload.
            var reloadQuery = relatedMasterFile.SelectQuery + " WHERE attribute_id = '" +
                              AttributeHelper.GetAttributeId(masterFile.Attribute) + "' AND client = '" + alternativeClient + "'";
            var stagingQuery = InsertFilters(filters, relatedMasterFile, reloadQuery);
            return new Tuple<string, string>(stagingQuery, reloadQuery);
        }

        /// <summary>
        ///     Build a relationship query
        /// </summary>
        /// <param name="masterFile"></param>
        /// <param name="relatedMasterFile"></param>
        /// <param name="filters"></param>
        private static string BuildRelationQueries(IMasterFile masterFile,
            IRelatedMasterFile relatedMasterFile,
            IEnumerable<Filter> filters)
        {
            // Each branch has the same shape. An inner SELECT adds a zero-based rel_index via
            // row_number()-1 and joins aglrelation. It is wrapped in an outer SELECT ... INTO
            // ##TEMPTABLE## whose subquery alias equals the table name, so later filters and ORDER
            // BY can still prefix columns with that name. The ##TEMPTABLE## token is left as
            // literal text.
            string query;
            if (relatedMasterFile.TableName == "aprposrelvalue")
            {
                query = "SELECT aprposrelvalue.* INTO ##TEMPTABLE## FROM (";
                query += "SELECT aprposrelvalue.*, ";

                if (relatedMasterFile.ParentMasterFile.MasterFileName == "PersonnelEmployment")
                {
                    // For PersonnelEmployment parents, rows are numbered per post, resource and
                    // relation attribute in sequence order. For example, three rows sharing
                    // post_id, resource_id and rel_attr_id get rel_index 0, 1 and 2.
                    query += "row_number() OVER (PARTITION BY aprposrelvalue.post_id, aprposrelvalue.resource_id, aprposrelvalue.rel_attr_id ORDER BY aprposrelvalue.resource_id,aprposrelvalue.sequence_ref,aprposrelvalue.sequence_no)-1 AS rel_index, ";
                }
                else
                {
                    // Other parents number rows per post and relation attribute, ordered by
                    // date_from.
                    query += "row_number() OVER (PARTITION BY aprposrelvalue.post_id, aprposrelvalue.rel_attr_id ORDER BY aprposrelvalue.date_from)-1 AS rel_index, ";
                }

                // bflag is unpacked into one 0/1 column per bit. Bits 1, 2, 4 and 8 become bflag_1
                // to bflag_4, and bit 128 becomes default_relation.
                switch (CalvarenContext.DataBaseProvider)
                {
                    case DbProvider.MsSqlServer:
                        // Integer division by the bit value followed by MOD 2 reads that bit. For
                        // example, bflag 5 gives 5/1=5→1, 5/2=2→0, 5/4=1→1 and 5/8=0→0, so
                        // bflag_1=1, bflag_2=0, bflag_3=1 and bflag_4=0.
                        query += "case when ({fn MOD(aprposrelvalue.bflag/1, 2)} > 0) then 1 else 0 end AS bflag_1, " +
                                 "case when ({fn MOD(aprposrelvalue.bflag/2, 2)} > 0) then 1 else 0 end AS bflag_2, " +
                                 "case when ({fn MOD(aprposrelvalue.bflag/4, 2)} > 0) then 1 else 0 end AS bflag_3, " +
                                 "case when ({fn MOD(aprposrelvalue.bflag/8, 2)} > 0) then 1 else 0 end AS bflag_4, " +
                                 "case when ({fn MOD(aprposrelvalue.bflag/128, 2)} > 0) then 1 else 0 end AS default_relation ";
                        break;

                    case DbProvider.Oracle:
                        // BITAND tests each bit directly. bflag 5 yields the same 1, 0, 1, 0 and a
                        // default_relation of 0, as in the SQL Server branch.
                        query += "case when (BITAND(aprposrelvalue.bflag,1) > 0) then 1 else 0 end AS bflag_1, " +
                                 "case when (BITAND(aprposrelvalue.bflag,2) > 0) then 1 else 0 end AS bflag_2, " +
                                 "case when (BITAND(aprposrelvalue.bflag,4) > 0) then 1 else 0 end AS bflag_3, " +
                                 "case when (BITAND(aprposrelvalue.bflag,8) > 0) then 1 else 0 end AS bflag_4, " +
                                 "case when (BITAND(aprposrelvalue.bflag, 128) > 0) then 1 else 0 end AS default_relation ";
                        break;
                }

                // The join limits relation values to the relation attributes defined for the
                // owning master file's attribute id in the same client.
                query += " FROM aprposrelvalue " +
                         " INNER JOIN aglrelation r ON r.client = aprposrelvalue.client" +
                         " AND r.attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'" +
                         " AND r.rel_attr_id = aprposrelvalue.rel_attr_id";

                // The session client is used here whatever alternative client the master file has,
                // both in the subquery and in the outer WHERE.
                query += " WHERE r.client = '" + AppContext.Session.Client + "'";

                if (relatedMasterFile.ParentMasterFile.MasterFileName == "Position")
                {
                    query += " AND aprposrelvalue.resource_id = ''";
                }

                // The alias repeats the table name so that the outer WHERE, InsertFilters and
                // BuildOrderForRelation can qualify columns as aprposrelvalue.column.
                query += ") AS aprposrelvalue WHERE aprposrelvalue.client = '" + AppContext.Session.Client + "'";
            }
            else if (relatedMasterFile.TableName == "aglrelvalue")
            {
                // Attribute and Account owners also pull period_from from their own master table,
                // agldimvalue or aglaccounts, matched on att_value.
                if (masterFile.MasterFileName == "Attribute")
                {
                    query = "SELECT aglrelvalue.*, d.period_from INTO ##TEMPTABLE## FROM aglrelvalue " +
                            " INNER JOIN agldimvalue d ON d.client = aglrelvalue.client" +
                            " AND d.dim_value = aglrelvalue.att_value" +
                            " AND d.attribute_id = aglrelvalue.attribute_id" +
                            " INNER JOIN aglrelation r ON r.client = aglrelvalue.client" +
                            " AND r.attribute_id = aglrelvalue.attribute_id" +
                            " AND r.rel_attr_id = aglrelvalue.rel_attr_id" +
                            " WHERE r.client = '" + AppContext.Session.Client + "' AND r.attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                }
                else if (masterFile.MasterFileName == "Account")
                {
                    query = "SELECT aglrelvalue.*, a.period_from INTO ##TEMPTABLE## FROM aglrelvalue " +
                            " INNER JOIN aglaccounts a ON a.client = aglrelvalue.client" +
                            " AND a.account = aglrelvalue.att_value" +
                            " INNER JOIN aglrelation r ON r.client = aglrelvalue.client" +
                            " AND r.attribute_id = aglrelvalue.attribute_id" +
                            " AND r.rel_attr_id = aglrelvalue.rel_attr_id" +
                            " WHERE r.client = '" + AppContext.Session.Client + "' AND r.attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                }
                else
                {
                    query = "SELECT aglrelvalue.* INTO ##TEMPTABLE## FROM aglrelvalue " +
                            " INNER JOIN aglrelation r ON r.client = aglrelvalue.client" +
                            " AND r.attribute_id = aglrelvalue.attribute_id" +
                            " AND r.rel_attr_id = aglrelvalue.rel_attr_id" +
                            " WHERE r.client = '" + AppContext.Session.Client + "' AND r.attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
                }

                // rel_index numbers values per att_value and relation attribute, starting at 0.
                // They are ordered by the relation's sort_order, then rel_attr_id, date_from and
                // rel_value.
                var relIndexColumn = ", row_number() OVER (PARTITION BY  aglrelvalue.att_value, aglrelvalue.rel_attr_id ORDER BY r.sort_order,r.rel_attr_id,aglrelvalue.date_from,aglrelvalue.rel_value)-1 AS rel_index ";
                // The column is spliced in just before the first INTO, then the INTO clause is
                // removed and the text is wrapped as a subquery. "SELECT aglrelvalue.*, … INTO
                // ##TEMPTABLE## FROM aglrelvalue …" becomes "SELECT aglrelvalue.* INTO
                // ##TEMPTABLE## FROM (SELECT aglrelvalue.*, … , row_number() … AS rel_index FROM
                // aglrelvalue …) AS aglrelvalue …". None of the three base strings has an earlier
                // INTO.
                var intoPosition = query.IndexOf("INTO", StringComparison.Ordinal);
                query = query.Substring(0, intoPosition) + relIndexColumn + query.Substring(intoPosition);
                // Removes the INTO clause that now follows the inserted column, so only the outer
                // wrapper added next carries one.
                query = query.Replace("INTO ##TEMPTABLE## ", "");
                query = "SELECT aglrelvalue.* INTO ##TEMPTABLE## FROM (" + query;

                query += ") AS aglrelvalue WHERE aglrelvalue.client = '" + AppContext.Session.Client + "'";
            }
            else if (relatedMasterFile.TableName == "ahsrelvalue")
            {
                // Rows are numbered per resource and relation attribute. The join uses the fixed
                // attribute id 'C0' rather than the owning master file's attribute.
                query = "SELECT ahsrelvalue.* INTO ##TEMPTABLE## FROM (";
                query += "SELECT ahsrelvalue.*, " +
                         "row_number() OVER (PARTITION BY ahsrelvalue.resource_id, ahsrelvalue.rel_attr_id ORDER BY r.sort_order, r.rel_attr_id, ahsrelvalue.date_from, ahsrelvalue.rel_value)-1 AS rel_index " +
                         "FROM ahsrelvalue " +
                         "INNER JOIN aglrelation r ON r.client = ahsrelvalue.client" +
                         "            AND r.attribute_id = 'C0' AND r.rel_attr_id = ahsrelvalue.rel_attr_id " +
                         "WHERE r.client = '" + AppContext.Session.Client + "' ";

                query += ") AS ahsrelvalue WHERE ahsrelvalue.client = '" + AppContext.Session.Client + "'";
            }
            else if (relatedMasterFile.TableName == "aatrelvalue")
            {
                // Asset relation values are numbered per asset_id. The attribute id is matched
                // against each row's own attribute_id instead of the master file's.
                query = "SELECT aatrelvalue.* INTO ##TEMPTABLE## FROM (";
                query += "SELECT aatrelvalue.*, " +
                         "row_number() OVER (PARTITION BY aatrelvalue.asset_id, aatrelvalue.rel_attr_id ORDER BY r.sort_order, r.rel_attr_id, aatrelvalue.date_from, aatrelvalue.rel_value)-1 AS rel_index " +
                         "FROM aatrelvalue " +
                         "INNER JOIN aglrelation r ON r.client = aatrelvalue.client" +
                         "            AND r.rel_attr_id = aatrelvalue.rel_attr_id" +
                         "            AND r.attribute_id = aatrelvalue.attribute_id " +
                         "WHERE r.client = '" + AppContext.Session.Client + "' ";

                query += ") AS aatrelvalue WHERE aatrelvalue.client = '" + AppContext.Session.Client + "'";
            }
            else if (relatedMasterFile.TableName == "algrelvalue")
            {
                // Article relations also join algarticle to expose the article column next to
                // article_id. The inner WHERE filters on algrelvalue.client rather than r.client.
                query = "SELECT algrelvalue.* INTO ##TEMPTABLE## FROM (";

                query += "SELECT a.article, algrelvalue.*, " +
                         "row_number() OVER (PARTITION BY algrelvalue.article_id, algrelvalue.rel_attr_id ORDER BY r.sort_order, r.rel_attr_id, algrelvalue.rel_value)-1 AS rel_index " +
                         "FROM algrelvalue " +
                         "INNER JOIN algarticle a ON a.client = algrelvalue.client AND a.article_id = algrelvalue.article_id " +
                         "INNER JOIN aglrelation r ON r.client = algrelvalue.client AND r.attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'" +
                         "AND r.rel_attr_id = algrelvalue.rel_attr_id " +
                         "WHERE algrelvalue.client = '" + AppContext.Session.Client + "'";

                query += ") AS algrelvalue WHERE algrelvalue.client = '" + AppContext.Session.Client + "'";
            }
            else
            {
                // Any other table is partitioned by its att_value column. The table name is
                // spliced into every column reference and into the subquery alias.
                query = "SELECT " + relatedMasterFile.TableName + ".* INTO ##TEMPTABLE## FROM (";

                query += "SELECT " + relatedMasterFile.TableName + ".*, " +
                         "row_number() OVER (PARTITION BY " + relatedMasterFile.TableName + ".att_value, " + relatedMasterFile.TableName + ".rel_attr_id ORDER BY r.sort_order,r.rel_attr_id," + relatedMasterFile.TableName + ".rel_value)-1 AS rel_index "
                         + "FROM " + relatedMasterFile.TableName + " " +
                         " INNER JOIN aglrelation r ON r.client = " + relatedMasterFile.TableName + ".client" +
                         " AND r.attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'" +
                         " AND r.rel_attr_id = " + relatedMasterFile.TableName + ".rel_attr_id WHERE r.client = '" + AppContext.Session.Client + "'";

                query += ") AS " + relatedMasterFile.TableName + " WHERE " + relatedMasterFile.TableName + ".client = '" + AppContext.Session.Client + "'";
            }

            return query;
        }

        /// <summary>
        ///     Filter a query according to user input
        /// </summary>
        private static string InsertFilters(IEnumerable<Filter> filters, IMasterFileBase masterFile, string sql)
        {
            // Case-sensitive check: a WHERE anywhere, even inside a subquery, leaves the text as
            // is. Otherwise " WHERE 1 = 1" gives every filter below a condition to join with AND.
            if (!sql.Contains("WHERE"))
            {
                sql = sql + " WHERE 1 = 1";
            }

            // Collects the word after every FROM or JOIN, case-insensitively. For example, "SELECT
            // * FROM t WHERE x = 1" gives the single entry t, while "... FROM (SELECT ..."
            // contributes "(SELECT" plus any joined tables.
            var splitted = Regex.Matches(sql, @"(from|join)\s+(?<table>\S+)", RegexOptions.IgnoreCase | RegexOptions.Compiled).Cast<Match>().Select(match => match.Groups["table"].Value).ToArray();

            // With exactly one entry, the column prefix is that word as written in the SQL. With
            // none, or with joins or subqueries, it falls back to masterFile.TableName, which
            // matches the subquery alias built by BuildRelationQueries.
            var mainTable = splitted.Length == 1 ? splitted[0] : masterFile.TableName;

            if (filters != null)
            {
                // Only filters whose MasterFileName equals this definition's name apply, so one
                // filter array can be passed to the owner query and to its related queries.
                var filtersForMasterFile = filters.Where(filter => filter.MasterFileName == masterFile.MasterFileName).ToList();

                filtersForMasterFile.ForEach(filter =>
                {
                    // First throws InvalidOperationException when a filter names a field this
                    // definition doesn't have.
                    var field = masterFile.Fields.First(masterFileField => masterFileField.FieldName == filter.FieldName);

                    // Each filter adds " AND table.column <condition>". A '*' in the value becomes
                    // the SQL '%' wildcard, and a null value is passed on as null.
                    sql = sql + " AND " + mainTable + "." +
                          field.DatabaseName + " " +
                          GetFilterCondition(field.FieldType, filter.Operator, filter.Value?.Replace('*', '%'));
                });
            }

            return sql;
        }

        /// <summary>
        ///     Filter a flexi group query according to user input
        /// </summary>
        private static string InsertFilters(IEnumerable<Filter> filters, IFlexiGroup flexiGroup, string sql)
        {
            // Flexi filters are matched on the group's DisplayName, not on a master-file name.
            var filtersForFlexiGroup =
                filters.Where(filter => filter.MasterFileName == flexiGroup.DisplayName);

            filtersForFlexiGroup.ToList().ForEach(filter =>
            {
                // As in the master-file overload, an unknown field name makes First throw.
                var flexiField = flexiGroup.FlexiFields.First(field => field.FieldName == filter.FieldName);

                // No table prefix is added and no " WHERE 1 = 1" is inserted here, so the flexi
                // group's SelectQuery must already contain a WHERE for the appended AND to be
                // valid.
                sql = sql + " AND " + flexiField.DatabaseName + " " +
                      GetFilterCondition(flexiField.FieldType, filter.Operator, filter.Value?.Replace('*', '%'));
            });

            return sql;
        }

        /// <summary>
        ///     Get an alternative client to be used for the given masterFile
        /// </summary>
        /// <param name="masterFileName"></param>
        private static string GetAlternativeClient(string masterFileName)
        {
            // Mirrors the client switch in BuildSelectQuery, but also maps Personnel_Supplier to
            // the supplier client. It has no Role/User exception, so callers deal with those
            // themselves.
            switch (masterFileName)
            {
                case "Supplier":
                case "SupplierGroup":
                case "SupplierFactor":
                case "Personnel_Supplier":
                    return CalvarenContextAlternativeClient.SupplierClient;
                case "Customer":
                case "CustomerGroup":
                case "CustomerFactor":
                    return CalvarenContextAlternativeClient.CustomerClient;
                case "ExchangeRate":
                    return CalvarenContextAlternativeClient.ExchangeRateClient;
                default:
                    return AppContext.Session.Client;
            }
        }

        /// <summary>
        ///     Replace client with the given alternative clients
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="alternativeClient"></param>
        private static string SubstituteClient(string sql, string alternativeClient)
        {
            // A "{CalvarenContext.Client}" placeholder takes precedence: every occurrence is
            // replaced and nothing is appended.
            if (sql.Contains("{CalvarenContext.Client}"))
            {
                return sql.Replace("{CalvarenContext.Client}", alternativeClient);
            }

            // Without a placeholder, an unqualified client condition is appended. For example,
            // "SELECT * FROM t" with client A becomes "SELECT * FROM t WHERE client = 'A'", while
            // "SELECT * FROM t WHERE x = 1" gets " AND client = 'A'".
            return sql.Contains("WHERE") ? sql + " AND client = '" + alternativeClient + "'" : sql + " WHERE client = '" + alternativeClient + "'";
        }

        /// <summary>
        ///     Get sql for specific order by the given master file
        /// </summary>
        /// <param name="masterFile"></param>
        private static string BuildOrderForMasterFile(IMasterFile masterFile)
        {
            // Only these four master files get an ORDER BY, with columns prefixed by TableName.
            // Every other file gets an empty string.
            if (masterFile.MasterFileName == "TransactionDocumentArchive")
            {
                return " ORDER BY " + masterFile.TableName + ".voucher_no, " + masterFile.TableName + ".sequence_no";
            }

            if (masterFile.MasterFileName == "PersonnelEmployment")
            {
                return " ORDER BY " + masterFile.TableName + ".resource_id";
            }

            if (masterFile.MasterFileName == "PurchaseOrderAmendment")
            {
                return " ORDER BY " + masterFile.TableName + ".order_id";
            }

            if (masterFile.MasterFileName == "Requisition")
            {
                return " ORDER BY " + masterFile.TableName + ".order_id";
            }

            return "";
        }

        /// <summary>
        ///     Get sql for specific order by for the given related master file
        /// </summary>
        /// <param name="relatedMasterFile"></param>
        private static string BuildOrderForRelatedMasterFile(IRelatedMasterFile relatedMasterFile)
        {
            // Detail lines are ordered by order, line and sequence, and sundry lines by voucher
            // and sequence. Every other related file gets no ORDER BY.
            switch (relatedMasterFile.MasterFileName)
            {
                case "PurchaseOrderAmendment_Details":
                case "Requisition_Details":
                    return " ORDER BY " + relatedMasterFile.TableName + ".order_id, " + relatedMasterFile.TableName + ".line_no, " +
                           relatedMasterFile.TableName + ".sequence_no";
                case "Requisition_Sundry":
                    return " ORDER BY " + relatedMasterFile.TableName + ".voucher_no, " + relatedMasterFile.TableName + ".sequence_no";
                default:
                    return "";
            }
        }

        /// <summary>
        ///     Get sql for specific order by for the given relationship
        /// </summary>
        /// <param name="relatedMasterFile"></param>
        private static string BuildOrderForRelation(IRelatedMasterFile relatedMasterFile)
        {
            // Chosen by table name rather than master-file name. Unlike the other order builders,
            // every case returns an ORDER BY, falling back to rel_value alone.
            switch (relatedMasterFile.TableName)
            {
                case "ahsrelvalue":
                case "aatrelvalue":
                case "aglrelvalue":
                    return " ORDER BY " + relatedMasterFile.TableName + ".date_from," + relatedMasterFile.TableName + ".rel_value";
                case "algrelvalue":
                    return " ORDER BY " + relatedMasterFile.TableName + ".rel_value";
                case "aprposrelvalue":
                    // PersonnelEmployment parents use the same resource/sequence order that
                    // BuildRelationQueries uses for their rel_index numbering.
                    if (relatedMasterFile.ParentMasterFile.MasterFileName == "PersonnelEmployment")
                    {
                        return " ORDER BY " + relatedMasterFile.TableName + ".resource_id, " +
                               relatedMasterFile.TableName + ".sequence_ref," + relatedMasterFile.TableName + ".sequence_no";
                    }

                    return " ORDER BY " + relatedMasterFile.TableName + ".rel_attr_id, " + relatedMasterFile.TableName + ".rel_value," +
                           relatedMasterFile.TableName + ".date_from";
                default:
                    return " ORDER BY " + relatedMasterFile.TableName + ".rel_value";
            }
        }

        /// <summary>
        ///     Get sql for specific masterfile/relationship usage
        /// </summary>
        /// <param name="masterFile"></param>
        /// <param name="relatedMasterFile"></param>
        /// <param name="filters"></param>
        private static string BuildRelatedMasterFileQuery(IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, IEnumerable<Filter> filters)
        {
            // The client is substituted using the related file's own name. Any name containing
            // "User" keeps its SelectQuery unchanged.
            var query = relatedMasterFile.SelectQuery;

            if (!relatedMasterFile.MasterFileName.Contains("User"))
            {
                query = SubstituteClient(query, GetAlternativeClient(relatedMasterFile.MasterFileName));
            }

            // The appended AND relies on the text already containing a WHERE, which
            // SubstituteClient adds when no placeholder is present.
            if (relatedMasterFile.MasterFileName == "Attribute_Language")
            {
                query += " AND attribute_id = '" + AttributeHelper.GetAttributeId(masterFile.Attribute) + "'";
            }

            return query;
        }

        /// <summary>
        ///     Get the sql for the given filter type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="sqlOperator"></param>
        /// <param name="value"></param>
        private static string GetFilterCondition(Type type, SqlOperator sqlOperator, string value)
        {
            // Date values are rewritten first, so every operator below sees the quoted, converted
            // dates rather than the user's wildcard text.
            if (type == typeof (DateTime))
            {
                value = GetStringFromWildcardDate(value);
            }

            switch (sqlOperator)
            {
                case SqlOperator.Like:
                    // Single quotes are doubled so the value stays inside one SQL string literal.
                    // For example, ab'c* arrives as ab'c% and becomes LIKE 'ab''c%'.
                    return "LIKE '" + value?.Replace("'", "''") + "'";
                case SqlOperator.NotLike:
                    // A value without '%' is wrapped as a contains test: abc gives NOT LIKE
                    // '%abc%', while ab% stays NOT LIKE 'ab%'.
                    return value.Contains('%') ? "NOT LIKE " + "'" + value.Replace("'", "''") + "'" : "NOT LIKE " + "'%" + value.Replace("'", "''") + "%'";
                case SqlOperator.Equal:
                    return "= " + QueryHandler.ToSqlLiteral(value);
                case SqlOperator.NotEqual:
                    return "!= " + QueryHandler.ToSqlLiteral(value);
                case SqlOperator.Between:
                    // The value is read as low,high with all spaces stripped. For example, "10,
                    // 20" becomes BETWEEN followed by the ToSqlLiteral forms of 10 and 20 joined
                    // by " and ".
                    return "BETWEEN " + String.Join(" and ", value.Replace(" ", "").Split(',').Select(QueryHandler.ToSqlLiteral));
                case SqlOperator.NotBetween:
                    return "NOT BETWEEN " + String.Join(" and ", value.Replace(" ", "").Split(',').Select(QueryHandler.ToSqlLiteral));
                case SqlOperator.GreaterThan:
                    return "> " + QueryHandler.ToSqlLiteral(value);
                case SqlOperator.GreaterThanOrEqualTo:
                    return ">= " + QueryHandler.ToSqlLiteral(value);
                case SqlOperator.LessThan:
                    return "< " + QueryHandler.ToSqlLiteral(value);
                case SqlOperator.LessThanOrEqualTo:
                    return "<= " + QueryHandler.ToSqlLiteral(value);
                case SqlOperator.InList:
                    // Comma-separated entries are turned into an IN list by
                    // MakeListEntriesDatabaseValues, quoted according to the field type.
                    return "IN (" + MakeListEntriesDatabaseValues(value, type) + ")";
                case SqlOperator.NotInList:
                    return "NOT IN (" + MakeListEntriesDatabaseValues(value, type) + ")";
                case SqlOperator.Empty:
                    // Empty and NotEmpty compare against a single space.
                    return "= ' '";
                case SqlOperator.NotEmpty:
                    return "!= ' '";
                case SqlOperator.True:
                    return "= 1";
                case SqlOperator.False:
                    return "= 0";
                default:
                    // Any operator not listed throws, so a new SqlOperator member needs a case
                    // here.
                    throw new Exception("Operator not defined");
            }
        }

        /// <summary>
        ///     Methods to handle wildcard filters only on date-fields.
        /// </summary>
        private static string GetStringFromWildcardDate(string value)
        {
            // Null or empty input is returned unchanged. Otherwise each comma-separated part is
            // converted and the parts are rejoined with commas, keeping the shape that Between and
            // InList later split on.
            if (!String.IsNullOrEmpty(value))
            {
                var dateList = value.Split(',').Select(GetStringFromWildcardDateSplit).ToList();
                return String.Join(",", dateList.ToArray());
            }
            return value;
        }
        private static string GetStringFromWildcardDateSplit(string dateIn)
        {
            // Parts without "and" in any letter case are formatted whole. Parts like "x and y" are
            // split on spaces, every word not containing lowercase "and" is formatted, and the
            // words are rejoined with single spaces.
            if (!dateIn.ToLower().Contains("and"))
            {
                return FormatDate(dateIn);
            }
            else
            {
                var dates = dateIn.Split(' ');
                for(int i = 0; i < dates.Length; i++)
                {
                    if(!dates[i].Contains("and"))
                    {
                        dates[i] = FormatDate(dates[i]);
                    }
                }
                return String.Join(" ", dates.ToArray());
            }  
        }

        /// <summary>
        ///     IN (,,,) statements require values to be seperated by comma's and string values to be contained in seperate ''
        /// </summary>
        private static string MakeListEntriesDatabaseValues(string value, Type type)
        {
            // Each comma-separated entry is converted on its own. For string fields it is trimmed,
            // its quotes are doubled and it is wrapped in quotes, so "a, b'c" becomes 'a','b''c'.
            // Other types go through QueryHandler.ToSqlLiteral untrimmed.
            var splitted = value.Split(',').ToList();

            for (var i = 0; i < splitted.Count; i++)
            {
                if (type == typeof (string))
                {
                    splitted[i] = "'" + splitted[i].Trim().Replace("'", "''") + "'";
                }
                else
                {
                    splitted[i] = QueryHandler.ToSqlLiteral(splitted[i]);
                }
            }

            value = String.Join(",", splitted.ToArray());
            return value;
        }

        /// <summary>
        ///     Methods to handle wildcard filters only on date-fields.
        /// </summary>
        private static string GetDateStringFromWildcardDate(string value)
        {
            var returnValue = value;

            // Branches are selected by total length and by the letter at index 1. Each matching
            // branch reads a signed integer starting at index 2.
            if (returnValue.Length == 9 && returnValue[1] == 'M')
            {
                // M+7
                var sInterval = value.Substring(2, value.Length - 2);
                // Convert.ToInt32 throws FormatException if those characters are not a valid
                // integer, so a malformed wildcard fails the whole query build.
                var iInterval = Convert.ToInt32(sInterval);
                // The parsed number of days is added to today and written as an en-GB short date
                // (dd/MM/yyyy). That 10-character result has a digit at index 1, so none of the
                // later length checks converts it again.
                var dateWildCard = DateTime.Today.AddDays(iInterval);
                returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
            }

            if (returnValue.Length == 10 && returnValue[1] == 'M')
            {
                // M+15
                var sInterval = value.Substring(2, value.Length - 2);
                var iInterval = Convert.ToInt32(sInterval);
                var dateWildCard = DateTime.Today.AddDays(iInterval);
                returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
            }

            if (returnValue.Length == 13 && returnValue[1] == 'M')
            {
                // M+545345
                var sInterval = value.Substring(2, value.Length - 2);
                var iInterval = Convert.ToInt32(sInterval);
                var dateWildCard = DateTime.Today.AddDays(iInterval);
                returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
            }

            if (returnValue.Length == 8 && returnValue[1] == 'D')
            {
                // D+7F
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[7] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[7] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            if (returnValue.Length == 9 && returnValue[1] == 'D')
            {
                // D+15F
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[8] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[8] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            // The final letter picks the direction: F adds the parsed number of years to today and
            // B subtracts it. Any other final letter leaves the value unchanged.
            if (returnValue.Length == 8 && returnValue[1] == 'Y')
            {
                // Y+7B
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[7] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[7] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            if (returnValue.Length == 9 && returnValue[1] == 'Y')
            {
                // Y+34F
                var sInterval = value.Substring(2, value.Length - 3);
                var iInterval = Convert.ToInt32(sInterval);
                if (value[8] == 'F')
                {
                    // Forwards in time
                    var dateWildCard = DateTime.Today.AddYears(iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
                else if (value[8] == 'B')
                {
                    // Backwards in time
                    var dateWildCard = DateTime.Today.AddYears(-iInterval);
                    returnValue = dateWildCard.ToString("d", System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                }
            }

            // Values that match no pattern are returned unchanged, so ordinary date text passes
            // through and is only quoted by FormatDate.
            return returnValue;
        }

        /// <summary>
        ///     Method to fit the expectations of "some" of the DateTime.Parse methods.
        /// </summary>
        /// <param name="strDate"></param>
        private static string FormatDate(string strDate)
        {
            // A leading '=' or '!' is kept outside the quotes and the rest is converted, so "=abc"
            // becomes = followed by the converted abc in quotes. A lone '=' or '!' is simply
            // quoted.
            if (strDate.Length > 1 && (strDate.Substring(0, 1) == "=" || strDate[0] == '!'))
            {
                // We need to skip the first character (!, =) before formatting
                return strDate.Substring(0, 1) + "'" + GetDateStringFromWildcardDate(strDate.Remove(0, 1)) + "'";
            }
            return "'" + GetDateStringFromWildcardDate(strDate) + "'";
        }
        #endregion
    }
}
