/*
 * Reads client-scoped reference data through DatabaseContext.Current: asset attributes, layered
 * system parameters, titles, the system setup code, the language, alternative clients and
 * flexi-field groups. Each method builds a Sql query, reads rows into a DataTable, and maps them
 * into dictionaries or structures. Where a value is the client, it passes through EscapeLiteral
 * before being concatenated into a quoted literal. Tables whose columns are declared with
 * Columns.Add(name) get string columns, so numbers and flags arrive as text and are parsed or
 * compared with "1". None of these methods reads or writes fields, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Agresso.Foundation;
using CALVAREN.Common;
using CALVAREN.Service.Base.Types;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Structure;

internal sealed partial class AttributeCatalog
{
    /// <summary>
    /// Returns one entry per attribute name found in the client's asset groups. Rows are grouped by
    /// AttributeId and the first of each group is kept, so repeated ids collapse. Two different ids
    /// that share a name would still make ToDictionary throw on the duplicate key. No rows gives an
    /// empty dictionary.
    /// </summary>
    internal IDictionary<string, AssetAttributeStructure> GetAssetAttributes(string client)
    {
        var result = new DataTable();

        try
        {
            // DISTINCT removes id/name pairs repeated across asset groups. The inner join drops
            // any attribute id that has no agldimension row for the same client.
            var query = new Sql("SELECT DISTINCT a.at_attr_id as AttributeId, d.att_name as Attribute FROM aatassetgroup a INNER JOIN agldimension d on d.client = a.client and d.attribute_id = a.at_attr_id WHERE a.client = '" + EscapeLiteral(client) + "'");

            DatabaseContext.Current.Read(query, result);

            return result.Rows
                .Cast<DataRow>()
                .Select(Map.MapAssetAttribute)
                .GroupBy(attr => attr.AttributeId)
                .Select(group => group.First())
                .ToDictionary(attr => attr.Attribute);
        }
        finally
        {
            // The table is disposed here so it is released whether the read, the mapping or
            // ToDictionary throws.
            result.Dispose();
        }
    }

    /// <summary>
    /// Builds one value per parameter name by layering levels, so that a more specific level
    /// overrides a more general one. The order is: generic, then system setup, then company base,
    /// then company, then client-only.
    /// </summary>
    internal IDictionary<string, ParameterStructure> GetParameters(string client)
    {
        var clientGeneric = new DataTable();
        var result = new DataTable();

        try
        {
            // Declared before the first read. Columns.Add without a type makes string columns, so
            // Map.MapParameter receives text values.
            result.Columns.Add("Name");
            result.Columns.Add("Flag");
            result.Columns.Add("Value");

            var queryGeneric = new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   asysparameter
                                    WHERE  sys_setup_code =  ''");

            // Seeds the result with the parameters of the empty system setup code. The loops below
            // only replace rows whose name already exists here and never add new names, so a name
            // missing at this level is absent from the returned dictionary.
            DatabaseContext.Current.Read(queryGeneric, result);

            var queryClientSystemSetup = new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   asysparameter
                                    WHERE  sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "')");

            // This and the next two reads accumulate into clientGeneric in order: setup
            // parameters, company-base parameters of the client's setup, then those also limited
            // to the client. In the loop, a later row replaces an earlier one with the same name.
            DatabaseContext.Current.Read(queryClientSystemSetup, clientGeneric);

            var queryClientCompanyBaseParameters = new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   aagparameter
                                    WHERE  sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "')");

            DatabaseContext.Current.Read(queryClientCompanyBaseParameters, clientGeneric);

            var queryClientCompanyParameters = new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   aagparameter
                                    WHERE  sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "') AND client = '" + EscapeLiteral(client) + "'");

            DatabaseContext.Current.Read(queryClientCompanyParameters, clientGeneric);

            // Build-up order of precedence, as parameters may exist on multiple levels.
            foreach (var row in clientGeneric.Rows.Cast<DataRow>())
            {
                // Select skips rows already marked deleted, so after a replacement the imported
                // row is the one found next. For example, generic X=1, setup X=2 and company X=3
                // end with X=3.
                if (CollectionHelpers.ArrayFirstOrDefault(result.Select($"Name = '{(string)row[0]}'")) is DataRow r)
                {
                    r.Delete();
                    result.ImportRow(row);
                }
            }

            // Cleared so the loop below applies only the rows read next, not the levels already
            // merged.
            clientGeneric.Clear();

            var queryClientCompanyParametersOnlyClient =
                new Sql(@"SELECT DISTINCT 
                                            name AS Name,
                                           ( CASE WHEN value IS NULL THEN '' ELSE value END ) AS Value,
                                            on_flag AS Flag
                                    FROM   aagparameter
                                    WHERE  client =  '" + EscapeLiteral(client) + @"'
                                           AND sys_setup_code =  (SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "')");

            // Read and applied last, so these client-level values win over every earlier level.
            DatabaseContext.Current.Read(queryClientCompanyParametersOnlyClient, clientGeneric);

            // Build-up order of precedence, as parameters may exist on multiple levels.
            foreach (var row in clientGeneric.Rows.Cast<DataRow>())
            {
                if (CollectionHelpers.ArrayFirstOrDefault(result.Select($"Name = '{(string)row[0]}'")) is DataRow r)
                {
                    r.Delete();
                    result.ImportRow(row);
                }
            }

            // Rows marked by Delete are still in Rows until AcceptChanges; reading Name on a
            // deleted row throws, and a name imported twice would make ToDictionary throw on the
            // duplicate key. AcceptChanges drops the rows marked by Delete first.
            result.AcceptChanges();
            // Keyed by Name. Each name occurs once, because every import deletes the row it
            // replaces.
            return result.Rows.Cast<DataRow>().ToDictionary(row => (string)row["Name"], Map.MapParameter);
        }
        finally
        {
            // Released resources.
            clientGeneric.Dispose();
            result.Dispose();
        }
    }

    internal TitleResponse GetTitles()
    {
        // Reads every row of asystitlesen with no client filter. An empty table gives an empty
        // Values list.
        using var result = new DataTable();
        result.Columns.Add("Title");
        result.Columns.Add("TitleNumber");

        // Building query using Agresso API.
        var query = new Sql(@"SELECT title AS Title,
                                    title_no AS TitleNumber
                             FROM asystitlesen");

        // Read definitions from database.
        DatabaseContext.Current.Read(query, result);

        var titles = result.Rows
            .Cast<DataRow>()
            .Select(Map.MapTitleDefinition)
            .ToList();

        return new TitleResponse() { Values = titles };
    }

    internal string GetSystemSetupCode(string client)
    {
        // Starts empty so that, if the read leaves it empty or null, the check below throws rather
        // than returning a blank code.
        var systemSetupCode = "";

        var query = new Sql(@"SELECT sys_setup_code FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "'");

        DatabaseContext.Current.ReadValue(query, ref systemSetupCode);

        if (string.IsNullOrEmpty(systemSetupCode))
        {
            throw new Exception($"Could not retrieve system setup code for client: {client}");
        }

        return systemSetupCode;
    }

    internal string GetClientLanguage(string client)
    {
        // Same pattern as GetSystemSetupCode: a client with no language, or no acrclient row,
        // makes the method throw.
        var userLanguage = "";

        var query = new Sql(@"SELECT language FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "'");

        DatabaseContext.Current.ReadValue(query, ref userLanguage);

        if (string.IsNullOrEmpty(userLanguage))
        {
            throw new Exception($"Could not retrieve language for client: {client}");
        }

        return userLanguage;
    }

    internal AlternativeClientsDefinition GetAlternativeClients(string client)
    {
        using var result = new DataTable();
        result.Columns.Add("CustomerClient");
        result.Columns.Add("ExchRateClient");
        result.Columns.Add("SuppClient");

        // Building query using Agresso API.
        var query = new Sql(@"SELECT leg_act_cli AS CustomerClient,
                        cur_client AS ExchRateClient,
                        pay_client AS SuppClient 
                        FROM acrclient WHERE  client = '" + EscapeLiteral(client) + "'");

        // Read definitions from database.
        DatabaseContext.Current.Read(query, result);

        // Uses the first row only. A client with no acrclient row leaves Rows empty, and indexing
        // Rows[0] throws.
        return new AlternativeClientsDefinition()
        {
            CustomerClient = (string)result.Rows[0]["CustomerClient"],
            ExchRateClient = (string)result.Rows[0]["ExchRateClient"],
            SuppClient = (string)result.Rows[0]["SuppClient"]
        };
    }

    internal IDictionary<string, FlexiGroupContextStructure> GetFlexiGroups(string client)
    {
        // All fifteen columns are untyped and so hold strings. This is why FfLength and FfOrder
        // are later parsed with int.Parse, and FfMandatory and FfIsTable are compared with "1".
        using var result = new DataTable();
        result.Columns.Add("FfGroup");
        result.Columns.Add("FfGroupDescr");
        result.Columns.Add("FfTable");
        result.Columns.Add("FfColumn");
        result.Columns.Add("FfOrder");
        result.Columns.Add("FfTitle");
        result.Columns.Add("FfLength");
        result.Columns.Add("FfType");
        result.Columns.Add("FfAttributeId");
        result.Columns.Add("FfOwnerColumn");
        result.Columns.Add("FfAttribute");
        result.Columns.Add("FfMandatory");
        result.Columns.Add("FfConnectedAttributeId");
        result.Columns.Add("FfConnectedAttribute");
        result.Columns.Add("FfIsTable");

        var sql = @"SELECT DISTINCT fh.flexi_gr_id  AS FfGroup,
                fh.description  AS FfGroupDescr,
                fh.table_name   AS FfTable,
                dt.column_name  AS FfColumn,
                dt.sequence_no  AS FfOrder,
                dt.title        AS FfTitle,
				( CASE
                    WHEN dd.data_length IS NOT NULL THEN dd.data_length 
				    ELSE dt.data_length
                  END )         AS FfLength,
                dt.data_type    AS FfType,
                dt.attribute_id AS FfAttributeId,
                dt.owner_column AS FfOwnerColumn,
                ( CASE
                    WHEN dd.att_name IS NULL THEN ''
                    ELSE dd.att_name
                  END )         AS FFAttribute, ";

        // Mandatory and Flexi "Is Table" is checked from bflag, which have different syntax depending on the database provider.
        if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
        {
            // BITAND with 1 keeps the lowest bit, so each flag is 0 or 1. A dt.bflag of 5 gives
            // FfMandatory 1.
            sql += @"BITAND(dt.bflag,1)     AS FfMandatory, 
                           BITAND(fh.bflag,1)     AS FfIsTable, ";
        }
        else
        {
            // The ODBC-escaped MOD yields the same lowest bit for integer bflag: 5/1 = 5, and
            // MOD(5, 2) = 1.
            sql += @"{fn MOD(dt.bflag/1, 2)}  AS FfMandatory, 
                           {fn MOD(fh.bflag/1, 2)}  AS FfIsTable, ";
        }

        // cn.tab and cn.section are selected because the ORDER BY sorts on them after SELECT
        // DISTINCT. The inner join to d requires the connected attribute to exist for the client.
        // The left join to dd keeps fields without a dimension, and their FfAttribute is ''.
        sql += @"cn.attribute_id AS FfConnectedAttributeId,
                d.att_name      AS FfConnectedAttribute,
				cn.tab,
				cn.section
                FROM   aagflexiheader fh
                       INNER JOIN aagflexidetail dt
                               ON fh.flexi_gr_id = dt.flexi_gr_id
                       INNER JOIN acrflexiconnect cn
                               ON fh.flexi_gr_id = cn.flexi_gr_id
                       INNER JOIN agldimension d
                               ON cn.attribute_id = d.attribute_id
                                  AND cn.client = d.client
                       LEFT JOIN agldimension dd
                               ON dt.attribute_id = dd.attribute_id
                                  AND cn.client = dd.client
                WHERE  fh.status = 'N' AND cn.status = 'N'
                       AND cn.client = '" + EscapeLiteral(client) + "' ";

        if (DatabaseContext.Current.Info.Provider == Agresso.Driver.Database.DatabaseProviderType.Oracle)
        {
            // Drops detail rows with bit 2 set and header rows with bit 4 set. For example, a
            // dt.bflag of 6 gives BITAND(6,2) = 2, so that row is excluded.
            sql += " AND BITAND(dt.bflag,2) = 0 AND BITAND(fh.bflag,4) = 0";
        }
        else
        {
            // Performs the same bit test by integer division. A dt.bflag of 6 gives 6/2 = 3 and
            // MOD(3, 2) = 1, so the row is dropped. An fh.bflag of 5 gives 5/4 = 1 and MOD 1, so
            // it is dropped as well.
            sql += " AND {fn MOD(dt.bflag/2, 2)} = 0 AND {fn MOD(fh.bflag/4, 2)} = 0";
        }

        sql += " ORDER BY cn.tab,cn.section";

        var query = new Sql();
        query.WriteRaw(sql);

        DatabaseContext.Current.Read(query, result);

        var definitions = new Dictionary<string, FlexiGroupContextStructure>();

        // Each row is one field paired with one connected attribute. Rows are folded into one
        // definition per FfGroup, and the header values come from the first row seen for that
        // group.
        foreach (var row in result.Rows.Cast<DataRow>())
        {
            var flexiFieldName = (string)row["FfGroup"];

            if (!definitions.TryGetValue(flexiFieldName, out var definition))
            {
                // Cache weren't found, create a new.
                definition = new FlexiGroupContextStructure()
                {
                    Name = flexiFieldName,
                    Description = (string)row["FfGroupDescr"],
                    TableName = (string)row["FfTable"],
                    IsTable = (string)row["FfIsTable"] == "1"
                };

                definitions.Add(flexiFieldName, definition);
            }

            // Keep track of all connected attributes.
            if (!definition.ConnectedAttributes.Contains((string)row["FfConnectedAttribute"]))
            {
                definition.ConnectedAttributes.Add((string)row["FfConnectedAttribute"]);
            }

            // Now well either add fields (if fields doesn't exist, make sure they does not exist to avoid duplication).
            if (definition.Fields.All(field => ( field.FieldName?.Equals(row["FfColumn"]) == false ) || ( field.Owner?.Equals(row["FfOwnerColumn"]) == false )))
            {
                // A field is added only when no existing field matches both its column and its
                // owner, so a field repeated once per connected attribute is stored once. A group
                // with no fields yet always takes its first row.
                definition.Fields.Add(new FlexiFieldContextDefinition()
                {
                    ParentFlexiGroup = definition,
                    Attribute = row["FfAttribute"]?.ToString() ?? "",
                    DisplayName = (string)row["FfTitle"],
                    FieldName = (string)row["FfColumn"],
                    Length = int.Parse((string)row["FfLength"]),
                    Mandatory = (string)row["FfMandatory"] == "1",
                    Type = (string)row["FfType"],
                    Order = int.Parse((string)row["FfOrder"]),
                    Owner = (string)row["FfOwnerColumn"]
                });
            }
        }


        // Keys are FfGroup ids. A client with no active flexi connections gives an empty
        // dictionary.
        return definitions;
    }
}
