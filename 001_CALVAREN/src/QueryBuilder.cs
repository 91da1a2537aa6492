/*
 * Builds SQL text for master files, related master files and flexi groups by joining
 * resource-string fragments around configured select queries. A public builder starts from a
 * SelectQuery and uses ApplyEvaluation to splice in an evaluation expression taken from settings.
 * It then appends per-field conditions through ApplyFilters or ApplyFlexiFilters, and finally adds
 * a trailing clause chosen by name. The pair builders return a FilterableSql holding a filtered
 * and an unfiltered statement, taken from one shared prefix so they differ only in the appended
 * conditions. Each branch is chosen by comparing MasterFileName or TableName with resource
 * strings, and provider and date settings are read at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CALVAREN.Common.Helpers;

internal static class QueryBuilder
{
    /// <summary>
    /// The order is fixed: first the name-specific extra condition, then the evaluation, then the
    /// filters, and last the from tail from BuildMasterFrom, which is empty for most names.
    /// </summary>
    public static string BuildSelectQuery(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, IEnumerable<CALVAREN.Common.CommonStructures.Filter> filters)
    {
        string sql = masterFile.SelectQuery;
        string name = masterFile.MasterFileName;
        // Collects every asset group whose BaseAttribute equals the master file's Attribute, wraps
        // each name on both sides in the same fragment and joins them with a separator. If no
        // group matches, the join gives an empty string between the surrounding fragments.
        if (name == ResourceStrings.hjs(-994897024))
        {
            string assetGroups = string.Join(ResourceStrings.hjs(-994879287), from t in (from t in AttributeRegistry.jsm()
                                                                                   where t.BaseAttribute == masterFile.Attribute
                                                                                   select t).ToList<CALVAREN.Common.Context.Structure.AssetGroupStructure>()
                                                                        select ResourceStrings.hjs(-994882810) + t.AssetGroup + ResourceStrings.hjs(-994882810));
            sql = sql + ResourceStrings.hjs(-994848653) + assetGroups + ResourceStrings.hjs(-994884516);
        }
        else if (name == ResourceStrings.hjs(-994897004) || name == ResourceStrings.hjs(-994890527))
        {
            sql = sql + ResourceStrings.hjs(-994848747) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994882810);
        }
        name = masterFile.MasterFileName;
        // The evaluation is skipped for two names. The name groups below match GetEvaluationSql,
        // except that GetEvaluationSql also maps one further name to vgd().
        if (name != ResourceStrings.hjs(-994890429) && name != ResourceStrings.hjs(-994890027))
        {
            if (name == ResourceStrings.hjs(-994890466) || name == ResourceStrings.hjs(-994890479) || name == ResourceStrings.hjs(-994890435))
            {
                sql = ApplyEvaluation(sql, AlternativeClientSettings.vgd());
            }
            else if (name == ResourceStrings.hjs(-994897027) || name == ResourceStrings.hjs(-994897140) || name == ResourceStrings.hjs(-994897128))
            {
                sql = ApplyEvaluation(sql, AlternativeClientSettings.vgf());
            }
            else if (name == ResourceStrings.hjs(-994890105))
            {
                sql = ApplyEvaluation(sql, AlternativeClientSettings.vgh());
            }
            else
            {
                sql = ApplyEvaluation(sql, AppSettings.aiuv().atbd());
            }
        }
        // Filters are applied before the from tail, so conditions land on the select text built so
        // far.
        sql = ApplyFilters(filters, masterFile, sql);
        sql += BuildMasterFrom(masterFile);
        return sql;
    }
    /// <summary>
    /// Takes one of three routes. A related name containing a given fragment uses the
    /// asset-evaluation builder, one exact name uses the cyclic builder, and every other name uses
    /// BuildRelatedSelect with BuildRelatedFrom.
    /// </summary>
    public static FilterableSql BuildRelatedQueryPair(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, CALVAREN.Common.Interface.Structures.IRelatedMasterFile mfRelatedMasterFile, CALVAREN.Common.CommonStructures.Filter[] filters)
    {
        if (mfRelatedMasterFile.MasterFileName.Contains(ResourceStrings.hjs(-994845806)))
        {
            string evaluationSql;
            // The chained assignment keeps the text as it was before ApplyFilters. Strings are
            // immutable, so the later appends to one copy never reach the other.
            string evaluationSqlNoFilter = evaluationSql = BuildAssetEvaluationQuery(masterFile, mfRelatedMasterFile, filters);
            evaluationSql = ApplyFilters(filters, mfRelatedMasterFile, evaluationSql);
            evaluationSql += BuildAssetEvaluationFrom(mfRelatedMasterFile);
            evaluationSqlNoFilter += BuildAssetEvaluationFrom(mfRelatedMasterFile);
            return new FilterableSql(evaluationSql, evaluationSqlNoFilter);
        }
        if (mfRelatedMasterFile.MasterFileName == ResourceStrings.hjs(-994883966))
        {
            // The cyclic route picks its evaluation from the owning master file's name, not the
            // related one, and appends no from tail.
            return new FilterableSql(BuildCyclicQuery(masterFile, mfRelatedMasterFile, filters, GetEvaluationSql(masterFile.MasterFileName)));
        }
        string relatedSql;
        string relatedSqlNoFilter = relatedSql = BuildRelatedSelect(masterFile, mfRelatedMasterFile, filters);
        relatedSql = ApplyFilters(filters, mfRelatedMasterFile, relatedSql);
        relatedSql += BuildRelatedFrom(mfRelatedMasterFile);
        relatedSqlNoFilter += BuildRelatedFrom(mfRelatedMasterFile);
        return new FilterableSql(relatedSql, relatedSqlNoFilter);
    }
    /// <summary>
    /// OwnerMasterFile is assigned on the flexi group before SelectQuery is read. Because
    /// ApplyFlexiFilters calls Where on filters without a null check, a null filters array throws
    /// ArgumentNullException.
    /// </summary>
    public static FilterableSql BuildFlexiGroupQueryPair(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, CALVAREN.Common.Interface.Structures.IFlexiGroup flexiGroup, CALVAREN.Common.CommonStructures.Filter[] filters)
    {
        flexiGroup.OwnerMasterFile = masterFile;
        string sqlNoFilter;
        string sql = sqlNoFilter = flexiGroup.SelectQuery;
        sql = ApplyFlexiFilters(filters, flexiGroup, sql);
        if (flexiGroup.AllowDuplicates)
        {
            // The same fragment goes onto both copies, so the filtered and unfiltered statements
            // keep matching endings.
            sql += ResourceStrings.hjs(-994848713);
            sqlNoFilter += ResourceStrings.hjs(-994848713);
        }
        return new FilterableSql(sql, sqlNoFilter);
    }
    /// <summary>
    /// A single-string form of the default related route, with no asset-evaluation or cyclic
    /// routing and no from tail.
    /// </summary>
    public static string BuildRelatedQuery(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, CALVAREN.Common.Interface.Structures.IRelatedMasterFile mfRelatedMasterFile, CALVAREN.Common.CommonStructures.Filter[] filters)
    {
        string sql = BuildRelatedSelect(masterFile, mfRelatedMasterFile, filters);
        sql = ApplyFilters(filters, mfRelatedMasterFile, sql);
        return sql;
    }
    private static Tuple<string, string> BuildCyclicQuery(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, CALVAREN.Common.Interface.Structures.IRelatedMasterFile mfRelatedMasterFile, CALVAREN.Common.CommonStructures.Filter[] filters, string evaluationSql)
    {
        // For one owner name, the evaluation passed in is replaced by a fixed fragment.
        if (masterFile.MasterFileName == ResourceStrings.hjs(-994890027))
        {
            evaluationSql = ResourceStrings.hjs(-994883970);
        }
        string sql;
        // Both copies share this prefix: the related select, the owner's attribute id and the
        // evaluation, ending in the closing fragment.
        string sqlNoFilter = sql = mfRelatedMasterFile.SelectQuery + ResourceStrings.hjs(-994848747) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994848289) + evaluationSql + ResourceStrings.hjs(-994882810);
        sql = ApplyFilters(filters, mfRelatedMasterFile, sql);
        return new Tuple<string, string>(sql, sqlNoFilter);
    }
    /// <summary>
    /// Appends each filter that belongs to this master file as a condition on the select text,
    /// qualifying its column with a table name.
    /// </summary>
    private static string ApplyFilters(IEnumerable<CALVAREN.Common.CommonStructures.Filter> filters, CALVAREN.Common.Interface.Structures.IMasterFileBase masterFile, string select)
    {
        // The marker fragment is added before the filters are checked. The result therefore always
        // contains it, even when filters is null or no filter matches.
        if (!select.Contains(ResourceStrings.hjs(-994848282)))
        {
            select += ResourceStrings.hjs(-994848262);
        }
        // Collects a named group from every regex match in the select. The name is used only when
        // there is exactly one match; with zero or two or more matches, masterFile.TableName is
        // used instead.
        string[] tableNames = (from Match m in Regex.Matches(@select, ResourceStrings.hjs(-994848375), RegexOptions.IgnoreCase | RegexOptions.Compiled)
                          select m.Groups[ResourceStrings.hjs(-994848661)].Value).ToArray<string>();
        string tableName = tableNames.Length == 1 ? tableNames[0] : masterFile.TableName;
        if (filters != null)
        {
            // Only filters whose MasterFileName equals this master file's name are used. First
            // throws InvalidOperationException if no field has the filter's FieldName. In the
            // value, '*' becomes '%', so "AB*" becomes "AB%", and a null value stays null.
            filters.Where((CALVAREN.Common.CommonStructures.Filter f) => f.MasterFileName == masterFile.MasterFileName).ToList<CALVAREN.Common.CommonStructures.Filter>().ForEach(delegate (CALVAREN.Common.CommonStructures.Filter filter)
            {
                CALVAREN.Common.Interface.Structures.IField field = masterFile.Fields.First((CALVAREN.Common.Interface.Structures.IField f) => f.FieldName == filter.FieldName);
                select = string.Concat(new string[]
                {
                select,
                ResourceStrings.hjs(-994848641),
                tableName,
                ResourceStrings.hjs(-994883517),
                field.DatabaseName,
                ResourceStrings.hjs(-994879295),
                FormatCondition(field.FieldType, filter.Operator, (filter.Value != null) ? filter.Value.Replace('*', '%') : null)
                });
            });
        }
        return select;
    }
    /// <summary>
    /// Picks a whole select text for three specific related table names. Any other table falls back
    /// to a template that inserts the table name four times, along with the attribute id and the
    /// evaluation from settings.
    /// </summary>
    private static string BuildAssetEvaluationQuery(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, CALVAREN.Common.Interface.Structures.IRelatedMasterFile mfRelatedMasterFile, IEnumerable<CALVAREN.Common.CommonStructures.Filter> filters)
    {
        string tableName = mfRelatedMasterFile.TableName;
        string sql;
        if (tableName == ResourceStrings.hjs(-994848345))
        {
            sql = ResourceStrings.hjs(-994848445) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994848112) + AppSettings.aiuv().atbd() + ResourceStrings.hjs(-994882810);
        }
        else if (tableName == ResourceStrings.hjs(-994848526))
        {
            sql = ResourceStrings.hjs(-994848160);
            // SqlServer and Oracle each add their own fragment; any other provider adds nothing
            // here.
            switch (AttributeRegistry.jrm())
            {
                case DatabaseProvider.SqlServer:
                    sql += ResourceStrings.hjs(-994848256);
                    break;
                case DatabaseProvider.Oracle:
                    sql += ResourceStrings.hjs(-994847838);
                    break;
            }
            sql = sql + ResourceStrings.hjs(-994841382) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994841511);
            sql = sql + ResourceStrings.hjs(-994841600) + AppSettings.aiuv().atbd() + ResourceStrings.hjs(-994882810);
            // One extra fragment is added only when the parent master file has a given name.
            if (mfRelatedMasterFile.ParentMasterFile.MasterFileName == ResourceStrings.hjs(-994890634))
            {
                sql += ResourceStrings.hjs(-994841562);
            }
        }
        else if (tableName == ResourceStrings.hjs(-994848331))
        {
            // The three variants differ only in their leading fragment; the evaluation and
            // attribute id parts are the same.
            if (masterFile.MasterFileName == ResourceStrings.hjs(-994897004))
            {
                sql = ResourceStrings.hjs(-994841123) + AppSettings.aiuv().atbd() + ResourceStrings.hjs(-994840879) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994882810);
            }
            else if (masterFile.MasterFileName == ResourceStrings.hjs(-994896898))
            {
                sql = ResourceStrings.hjs(-994840848) + AppSettings.aiuv().atbd() + ResourceStrings.hjs(-994840879) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994882810);
            }
            else
            {
                sql = ResourceStrings.hjs(-994840587) + AppSettings.aiuv().atbd() + ResourceStrings.hjs(-994840879) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994882810);
            }
        }
        else
        {
            sql = ResourceStrings.hjs(-994842388) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842370) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842468) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842548) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994842519) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842614) + AppSettings.aiuv().atbd() + ResourceStrings.hjs(-994882810);
        }
        return sql;
    }
    /// <summary>
    /// Returns the from tail that matches the table-name cases of BuildAssetEvaluationQuery. Tables
    /// that are not listed get a generic tail built from the table name.
    /// </summary>
    private static string BuildAssetEvaluationFrom(CALVAREN.Common.Interface.Structures.IRelatedMasterFile mfRelatedMasterFile)
    {
        if (mfRelatedMasterFile.TableName == ResourceStrings.hjs(-994848331))
        {
            return ResourceStrings.hjs(-994842588) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842152) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842138);
        }
        if (mfRelatedMasterFile.TableName == ResourceStrings.hjs(-994848345))
        {
            return ResourceStrings.hjs(-994842121) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842138);
        }
        if (mfRelatedMasterFile.TableName == ResourceStrings.hjs(-994848526))
        {
            // This check compares the parent's name with a different resource string than the
            // parent check in BuildAssetEvaluationQuery does.
            if (mfRelatedMasterFile.ParentMasterFile.MasterFileName == ResourceStrings.hjs(-994890592))
            {
                return ResourceStrings.hjs(-994842218) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842201) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842192) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842275);
            }
            return ResourceStrings.hjs(-994842218) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842264) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842251) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842365);
        }
        return ResourceStrings.hjs(-994842352) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842138);
    }
    private static string BuildRelatedSelect(CALVAREN.Common.Interface.Structures.IMasterFile masterFile, CALVAREN.Common.Interface.Structures.IRelatedMasterFile masterFileBase, IEnumerable<CALVAREN.Common.CommonStructures.Filter> filters)
    {
        string sql = masterFileBase.SelectQuery;
        // The evaluation is skipped for names containing a fragment whose resource id is also one
        // of the two names excluded in BuildSelectQuery.
        if (!masterFileBase.MasterFileName.Contains(ResourceStrings.hjs(-994890027)))
        {
            sql = ApplyEvaluation(sql, GetEvaluationSql(masterFileBase.MasterFileName));
        }
        if (masterFileBase.MasterFileName == ResourceStrings.hjs(-994841915))
        {
            sql = sql + ResourceStrings.hjs(-994841878) + AttributeHelper.GetAttributeId(masterFile.Attribute) + ResourceStrings.hjs(-994882810);
        }
        return sql;
    }
    /// <summary>
    /// Only two related names get a from tail; for all others the empty string leaves the statement
    /// unchanged.
    /// </summary>
    private static string BuildRelatedFrom(CALVAREN.Common.Interface.Structures.IRelatedMasterFile mfRelatedMasterFile)
    {
        if (mfRelatedMasterFile.MasterFileName == ResourceStrings.hjs(-994841970) || mfRelatedMasterFile.MasterFileName == ResourceStrings.hjs(-994841941))
        {
            return ResourceStrings.hjs(-994842218) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994841935) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842017) + mfRelatedMasterFile.TableName + ResourceStrings.hjs(-994842275);
        }
        return string.Empty;
    }
    /// <summary>
    /// Matches filters on the flexi group's DisplayName. Unlike ApplyFilters, it neither adds the
    /// marker fragment nor prefixes columns with a table name. First throws
    /// InvalidOperationException for an unknown FieldName.
    /// </summary>
    private static string ApplyFlexiFilters(IEnumerable<CALVAREN.Common.CommonStructures.Filter> filters, CALVAREN.Common.Interface.Structures.IFlexiGroup flexiGroup, string sql)
    {
        filters.Where((CALVAREN.Common.CommonStructures.Filter f) => f.MasterFileName == flexiGroup.DisplayName).ToList<CALVAREN.Common.CommonStructures.Filter>().ForEach(delegate (CALVAREN.Common.CommonStructures.Filter filter)
        {
            CALVAREN.Common.Interface.Structures.IFlexiField flexiField = flexiGroup.FlexiFields.First((CALVAREN.Common.Interface.Structures.IFlexiField f) => f.FieldName == filter.FieldName);
            sql = string.Concat(new string[]
            {
            sql,
            ResourceStrings.hjs(-994848641),
            flexiField.DatabaseName,
            ResourceStrings.hjs(-994879295),
            FormatCondition(flexiField.FieldType, filter.Operator, (filter.Value != null) ? filter.Value.Replace('*', '%') : null)
            });
        });
        return sql;
    }
    /// <summary>
    /// There are three cases. If the placeholder fragment is present, every occurrence is replaced
    /// by the evaluation. Otherwise the evaluation is appended after one of two connector
    /// fragments, chosen by whether the marker is present, and is always closed with the same
    /// closing fragment.
    /// </summary>
    private static string ApplyEvaluation(string sql, string evaluation)
    {
        if (sql.Contains(ResourceStrings.hjs(-994842004)))
        {
            return sql.Replace(ResourceStrings.hjs(-994842004), evaluation);
        }
        if (sql.Contains(ResourceStrings.hjs(-994848282)))
        {
            return string.Concat(new string[] { sql, ResourceStrings.hjs(-994841998), evaluation, ResourceStrings.hjs(-994882810) });
        }
        return sql + ResourceStrings.hjs(-994842084) + evaluation + ResourceStrings.hjs(-994882810);
    }
    /// <summary>
    /// Maps a master file name to one of four evaluation sources, with AppSettings as the default
    /// for every name not listed.
    /// </summary>
    private static string GetEvaluationSql(string masterFileName)
    {
        if (masterFileName == ResourceStrings.hjs(-994842076) || masterFileName == ResourceStrings.hjs(-994890435) || masterFileName == ResourceStrings.hjs(-994890479) || masterFileName == ResourceStrings.hjs(-994890466))
        {
            return AlternativeClientSettings.vgd();
        }
        if (masterFileName == ResourceStrings.hjs(-994897128) || masterFileName == ResourceStrings.hjs(-994897140) || masterFileName == ResourceStrings.hjs(-994897027))
        {
            return AlternativeClientSettings.vgf();
        }
        if (masterFileName == ResourceStrings.hjs(-994890105))
        {
            return AlternativeClientSettings.vgh();
        }
        return AppSettings.aiuv().atbd();
    }
    /// <summary>
    /// Date-typed fields are reformatted first. The result is an operator fragment followed by the
    /// value. Empty, NotEmpty, True and False ignore the value. NotLike, Between, NotBetween,
    /// InList and NotInList dereference the value, so a null value throws there. An operator not
    /// listed throws Exception.
    /// </summary>
    private static string FormatCondition(Type fieldType, CALVAREN.Common.SqlOperator sqlOperator, string value)
    {
        if (fieldType == typeof(DateTime))
        {
            value = FormatDateValues(value);
        }
        switch (sqlOperator)
        {
            case CALVAREN.Common.SqlOperator.Like:
                return ResourceStrings.hjs(-994841651) + value + ResourceStrings.hjs(-994882810);
            case CALVAREN.Common.SqlOperator.NotLike:
                // The '%' tested here can come from the '*' replacement in ApplyFilters, so "AB*"
                // takes the first NotLike form.
                if (value.Contains('%'))
                {
                    return ResourceStrings.hjs(-994841634) + value + ResourceStrings.hjs(-994882810);
                }
                return ResourceStrings.hjs(-994841617) + value + ResourceStrings.hjs(-994841603);
            case CALVAREN.Common.SqlOperator.Equal:
                return ResourceStrings.hjs(-994841614) + value;
            case CALVAREN.Common.SqlOperator.NotEqual:
                return ResourceStrings.hjs(-994841717) + value;
            case CALVAREN.Common.SqlOperator.Between:
                // Removes one fragment from the value and replaces the list separator with another
                // fragment, so a value of two comma-separated bounds becomes a single range
                // expression.
                return ResourceStrings.hjs(-994841727) + value.Replace(ResourceStrings.hjs(-994879295), string.Empty).Replace(ResourceStrings.hjs(-994879287), ResourceStrings.hjs(-994892324));
            case CALVAREN.Common.SqlOperator.NotBetween:
                return ResourceStrings.hjs(-994841712) + value.Replace(ResourceStrings.hjs(-994879295), string.Empty).Replace(ResourceStrings.hjs(-994879287), ResourceStrings.hjs(-994892324));
            case CALVAREN.Common.SqlOperator.GreaterThan:
                return ResourceStrings.hjs(-994841665) + value;
            case CALVAREN.Common.SqlOperator.GreaterThanOrEqualTo:
                return ResourceStrings.hjs(-994841676) + value;
            case CALVAREN.Common.SqlOperator.LessThan:
                return ResourceStrings.hjs(-994841782) + value;
            case CALVAREN.Common.SqlOperator.LessThanOrEqualTo:
                return ResourceStrings.hjs(-994841789) + value;
            case CALVAREN.Common.SqlOperator.InList:
                return ResourceStrings.hjs(-994841767) + FormatList(value, fieldType) + ResourceStrings.hjs(-994884516);
            case CALVAREN.Common.SqlOperator.NotInList:
                return ResourceStrings.hjs(-994841748) + FormatList(value, fieldType) + ResourceStrings.hjs(-994884516);
            case CALVAREN.Common.SqlOperator.Empty:
                return ResourceStrings.hjs(-994841729);
            case CALVAREN.Common.SqlOperator.NotEmpty:
                return ResourceStrings.hjs(-994841741);
            case CALVAREN.Common.SqlOperator.True:
                return ResourceStrings.hjs(-994841852);
            case CALVAREN.Common.SqlOperator.False:
                return ResourceStrings.hjs(-994841830);
            default:
                throw new Exception(ResourceStrings.hjs(-994841840));
        }
    }
    /// <summary>
    /// Null or empty input is returned unchanged. Otherwise each comma-separated token is formatted
    /// on its own and the tokens are rejoined with the separator fragment, so two dates in one
    /// value stay as two dates.
    /// </summary>
    private static string FormatDateValues(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            List<string> list = value.Split(new char[] { ',' }).Select(FormatDateToken).ToList<string>();
            return string.Join(ResourceStrings.hjs(-994879287), list.ToArray());
        }
        return value;
    }
    /// <summary>
    /// Splits on commas and trims each item; for string fields each item is also wrapped on both
    /// sides in the quoting fragment. For example, " a, b" gives two items, each trimmed and
    /// quoted. An empty value gives one empty item.
    /// </summary>
    private static string FormatList(string value, Type fieldType)
    {
        List<string> list = value.Split(new char[] { ',' }).ToList<string>();
        for (int i = 0; i < list.Count; i++)
        {
            if (fieldType == typeof(string))
            {
                list[i] = ResourceStrings.hjs(-994882810) + list[i].Trim() + ResourceStrings.hjs(-994882810);
            }
            else
            {
                list[i] = list[i].Trim();
            }
        }
        value = string.Join(ResourceStrings.hjs(-994879287), list.ToArray());
        return value;
    }
    private static string FormatDateToken(string value)
    {
        // A token whose lowercase form lacks a given fragment is treated as a single date.
        // Otherwise it is split on spaces and only the parts without the fragment are formatted;
        // that per-part test is done on text that has not been lowercased.
        if (!value.ToLower().Contains(ResourceStrings.hjs(-994841801)))
        {
            return FormatDate(value);
        }
        string[] parts = value.Split(new char[] { ' ' });
        for (int i = 0; i < parts.Length; i++)
        {
            if (!parts[i].Contains(ResourceStrings.hjs(-994841801)))
            {
                parts[i] = FormatDate(parts[i]);
            }
        }
        return string.Join(ResourceStrings.hjs(-994879295), parts);
    }
    private static string FormatDate(string value)
    {
        // The value must split into at least three parts on '/', '-' or '.', or the indexing
        // throws IndexOutOfRangeException.
        string[] parts = value.Split(new char[] { '/', '-', '.' });
        // When atbl() returns 0, the parts are reversed, so 31/12/2020 gives 2020, 12 and 31
        // joined by the separator fragment. Otherwise the first two parts are swapped, so
        // 12/31/2020 gives the same result.
        string date = AppSettings.aiuv().atbl() == 0
            ? parts[2] + ResourceStrings.hjs(-994877905) + parts[1] + ResourceStrings.hjs(-994877905) + parts[0]
            : parts[2] + ResourceStrings.hjs(-994877905) + parts[0] + ResourceStrings.hjs(-994877905) + parts[1];
        // Oracle gets a different opening fragment; every other provider gets the plain quoting
        // fragment on both sides.
        if (AttributeRegistry.jrm() == DatabaseProvider.Oracle)
        {
            return ResourceStrings.hjs(-994843443) + date + ResourceStrings.hjs(-994882810);
        }
        return ResourceStrings.hjs(-994882810) + date + ResourceStrings.hjs(-994882810);
    }
    /// <summary>
    /// Four master file names get a from tail, and the last two share the same tail; every other
    /// name gets an empty string.
    /// </summary>
    private static string BuildMasterFrom(CALVAREN.Common.Interface.Structures.IMasterFile masterFile)
    {
        if (masterFile.MasterFileName == ResourceStrings.hjs(-994891711))
        {
            return ResourceStrings.hjs(-994842218) + masterFile.TableName + ResourceStrings.hjs(-994843426) + masterFile.TableName + ResourceStrings.hjs(-994842275);
        }
        if (masterFile.MasterFileName == ResourceStrings.hjs(-994890592))
        {
            return ResourceStrings.hjs(-994842218) + masterFile.TableName + ResourceStrings.hjs(-994843414);
        }
        if (masterFile.MasterFileName == ResourceStrings.hjs(-994890252))
        {
            return ResourceStrings.hjs(-994842218) + masterFile.TableName + ResourceStrings.hjs(-994843399);
        }
        if (masterFile.MasterFileName == ResourceStrings.hjs(-994890315))
        {
            return ResourceStrings.hjs(-994842218) + masterFile.TableName + ResourceStrings.hjs(-994843399);
        }
        return string.Empty;
    }
}
