/*
 * Compares the setup of one attribute between a source client and one or more other clients, and
 * writes the differences to the report. The host calls Initialize with the report, then Run, then
 * End. Run reads the job parameters into fields that CheckClients and both check methods read
 * later. It validates the license, the client list, the check flags and the attribute, then runs
 * the relation check, the flexi group check or both for each destination client. Each check lists
 * keys found on one side only and, for keys on both sides, which stored values differ; otherwise
 * it says that nothing differs.
 */
using Agresso.Foundation;
using Agresso.Interface.CommonExtension;
using Agresso.ServerExtension;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Log;
using CALVAREN.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace CALVAREN.ACT
{
    /// <summary>
    /// This class is the server process interface.
    /// </summary>
    [ServerProgram("CALVAREN07")]
    public class SetupChecker : IServerProgram
    {
        /// <summary>
        /// Set by Initialize and read by End for its ReportName, so Initialize must run before End.
        /// </summary>
        private IReport report;
        /// <summary>
        /// Company code from the client parameter; every comparison uses it as the source side.
        /// </summary>
        private string sourceClient;
        /// <summary>
        /// Upper-cased attribute id from the attribute_id parameter, or null when that parameter is
        /// absent; both check methods look the destination attribute up by this value.
        /// </summary>
        private string attributeId;
        /// <summary>
        /// Destination clients, trimmed and upper-cased with blank entries dropped; null when the
        /// clients parameter is absent.
        /// </summary>
        private List<string> clients;
        /// <summary>
        /// Supplies the attribute definitions of a client, keyed so that relation entries can be
        /// looked up by their Attribute value.
        /// </summary>
        private readonly CALVARENService CALVARENService = new CALVARENService();

        #region Constructors

        /// <summary>
        /// The constructor.
        /// </summary>
        public SetupChecker()
        {
        }

        #endregion

        /// <summary>
        /// Clean-up method.
        /// </summary>
        public void End()
        {
            // Throws if Initialize was never called, because report is still null.
            Logger.Instance.Log("Stopping report " + report.ReportName);
        }

        /// <summary>
        /// Begin report by initializing the report object.
        /// </summary>
        /// <param name="report">Report object.</param>
        public void Initialize(IReport report)
        {
            // Kept for Run, which hands it to the logger and the license check, and for End.
            this.report = report;
        }

        /// <summary>
        /// Execute report.
        /// </summary>
        public void Run()
        {            
            // Kept as given, while the destination clients below are upper-cased.
            sourceClient = ServerAPI.Current.Parameters["client"];
            attributeId = ServerAPI.Current.GetParameter("attribute_id")?.ToUpperInvariant();
            // For example " en , ,us" becomes ["EN", "US"]: each piece is trimmed and upper-cased,
            // and the empty pieces left by doubled or trailing commas are dropped.
            clients = ServerAPI.Current.GetParameter("clients")?.Split(',')
                .Select(s => s.Trim().ToUpperInvariant())
                .Where(s => !string.IsNullOrEmpty(s))
                .ToList();

            // Both flags go through IsTrue, so only "true" in any case or "1" switches a check on;
            // a missing parameter leaves it off.
            var flexiCheck = IsTrue(ServerAPI.Current.GetParameter("check_flexi"));
            var relCheck = IsTrue(ServerAPI.Current.GetParameter("check_rel"));

            // The logger is bound to the report before anything is logged, including the start
            // message.
            Logger.Instance.Initialize(report);
            Logger.Instance.Log("Start SETUP CHECK Server Process");

            // Every early return below still passes through finally, so the help table report is
            // created on all paths.
            try
            {
                // Item1 of the returned tuple tells whether the license is valid; on false the run
                // stops without logging a message of its own here.
                var configResult = LicenseValidator.ValidateLicense(report.DbAPI, ServerAPI.Current.GetParameter("client")).Item1;

                if (!configResult)
                {
                    return;
                }

                // CheckClients logs its own error before it returns false.
                if (!CheckClients())
                {
                    return;
                }

                if (!flexiCheck && !relCheck)
                {
                    Logger.Instance.LogToReportError("You need to select to check flexi fields and/or check relations");
                    return;
                }

                if (string.IsNullOrEmpty(attributeId))
                {
                    Logger.Instance.LogToReportError("You need to define a valid Attribute Id");
                    return;
                }

                // Definitions are fetched once for the source client and reused for every
                // destination; attributeToCheck is the one whose AttributeId matches the parameter
                // exactly.
                var sourceAttributes = CALVARENService.GetAttributeDefinitions(sourceClient);
                var attributeToCheck = sourceAttributes.Values.FirstOrDefault(attribute => attribute.AttributeId == attributeId);

                if (attributeToCheck == null)
                {
                    Logger.Instance.LogToReportError("Invalid Attribute ID: " + attributeId);
                    return;
                }

                // Clients are handled in list order and the list is not deduplicated, so a client
                // listed twice is compared twice.
                foreach (var destinationClient in clients)
                {
                    Logger.Instance.LogToReport("Comparing source client \"" + sourceClient + "\" against client \"" + destinationClient + "\"");
                    Logger.Instance.LogToReport(string.Empty);
                    Logger.Instance.LogToReport(string.Empty);

                    if (relCheck)
                    {
                        Logger.Instance.LogToReport("Relations:");
                        Logger.Instance.LogToReport(string.Empty);
                        CheckRelations(destinationClient, attributeToCheck, sourceAttributes);
                    }

                    if (flexiCheck)
                    {
                        Logger.Instance.LogToReport("Flexi Groups:");
                        Logger.Instance.LogToReport(string.Empty);
                        CheckFlexiGroups(destinationClient, attributeToCheck);
                    }

                    Logger.Instance.LogToReport("-------------------------------------");
                    Logger.Instance.LogToReport(string.Empty);
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including those from a query or from duplicate keys in ToDictionary,
                // are logged and not rethrown, so any destination clients not yet handled are
                // skipped.
                Logger.Instance.LogError(ex);
            }
            finally
            {
                HelpTableReport.CreateAndCallReport(report, "CALVAREN07");
            }
        }

        /// <summary>
        /// Relations are matched by the AttributeId of the related attribute rather than by
        /// dictionary key, so the same related attribute stored under different keys in the two
        /// clients still pairs up; those keys appear in brackets in the report lines.
        /// </summary>
        private void CheckRelations(string destinationClient, AttributeStructure attributeToCheck, IDictionary<string, AttributeStructure> sourceAttributes)
        {
            // Relations whose Attribute is not a key of sourceAttributes are dropped; two
            // relations that resolve to the same AttributeId make ToDictionary throw.
            var sourceRelations = attributeToCheck.Relations.Where(rel => sourceAttributes.ContainsKey(rel.Attribute)).ToDictionary(rel => sourceAttributes[rel.Attribute].AttributeId, rel => rel);

            // Destination definitions are fetched again for each destination client, and
            // CheckFlexiGroups fetches them once more.
            var destinationAttributes = CALVARENService.GetAttributeDefinitions(destinationClient);
            var destinationAttribute = destinationAttributes.Values.FirstOrDefault(attribute => attribute.AttributeId == attributeId);

            // When the attribute is missing in the destination, only this line is written and the
            // no-difference message is not.
            if (destinationAttribute == null)
            {
                Logger.Instance.LogToReport("Attribute ID: " + attributeId + " (" + attributeToCheck.Attribute + "). Not found in client \"" + destinationClient + "\"");
                return;
            }

            var destinationRelations = destinationAttribute.Relations.Where(rel => destinationAttributes.ContainsKey(rel.Attribute)).ToDictionary(rel => destinationAttributes[rel.Attribute].AttributeId, rel => rel);

            // Set differences are taken in both directions: with source keys {A, B} and
            // destination keys {B, C}, A is reported as missing from the destination and C as
            // missing from the source.
            var missingRelationsFromDestination = sourceRelations.Keys.Except(destinationRelations.Keys).Select(key => key + " (" + sourceRelations[key].Attribute + ")").ToArray();
            if (missingRelationsFromDestination.Any())
            {
                Logger.Instance.LogToReport("Relations defined in source client \"" + sourceClient + "\" but not in destination client \"" + destinationClient + "\":");
                Logger.Instance.LogToReport(string.Join(", ", missingRelationsFromDestination));
                Logger.Instance.LogToReport(string.Empty);
            }

            var missingRelationsFromSource = destinationRelations.Keys.Except(sourceRelations.Keys).Select(key => key + " (" + destinationRelations[key].Attribute + ")").ToArray();
            if (missingRelationsFromSource.Any())
            {
                Logger.Instance.LogToReport("Relations defined in destination client \"" + destinationClient + "\" but not in source client \"" + sourceClient + "\":");
                Logger.Instance.LogToReport(string.Join(", ", missingRelationsFromSource));
                Logger.Instance.LogToReport(string.Empty);
            }

            // Relations check
            var relationsDiffs = new List<(string, string)>();
            // Only relations present on both sides are compared column by column.
            foreach (var relation in sourceRelations.Keys.Intersect(destinationRelations.Keys))
            {
                // The column list fixes which settings are compared and the order in which their
                // names appear in a difference line.
                var sql = (Sql)"SELECT bflag,dim_v1_txt,duplicates,flag,maintenance,module,percent_set,period_id,rel_grp,required,sort_order FROM aglrelation";

                sql.Append(" WHERE");
                sql.Append("    attribute_id = @attribute_id AND ");
                sql.Append("    client = @client AND ");
                sql.Append("    rel_attr_id = @rel_attr_id");

                // These parameters are set once per relation; only client is switched between the
                // two reads.
                sql["attribute_id"] = attributeToCheck.AttributeId;
                sql["rel_attr_id"] = relation;

                using (var sourceResult = new DataTable("source"))
                {
                    sql["client"] = sourceClient;
                    // GetSqlString is called after client is set, so each read uses the value set
                    // just before it.
                    CurrentContext.Database.Read(sql.GetSqlString(), sourceResult);

                    using (var destinationResult = new DataTable("destination"))
                    {
                        sql["client"] = destinationClient;
                        CurrentContext.Database.Read(sql.GetSqlString(), destinationResult);

                        // Only row 0 of each table is compared, so each query must return a row.
                        // Values are compared as strings, so a database null reads as empty. For
                        // example, required 1 against 0 plus a different sort_order gives
                        // ["required", "sort_order"].
                        var differences = sourceResult.Columns.Cast<DataColumn>()
                            .Where(column => sourceResult.Rows[0][column.ColumnName].ToString() != destinationResult.Rows[0][column.ColumnName].ToString())
                            .Select(column => column.ColumnName).ToArray();

                        if (differences.Length > 0)
                        {
                            // With relation key X1 and attribute keys A and B, the report line
                            // becomes "X1 (A - B): required, sort_order".
                            string attributes = sourceRelations[relation].Attribute + " - " + destinationRelations[relation].Attribute;
                            relationsDiffs.Add((relation + " (" + attributes + ")", string.Join(", ", differences)));
                        }
                    }
                }
            }

            if (relationsDiffs.Any())
            {
                Logger.Instance.LogToReport("Relations defined in client \"" + sourceClient + "\" and \"" + destinationClient + "\" that have differences:");
                Logger.Instance.LogToReport(string.Join(Environment.NewLine, relationsDiffs.Select(diff => diff.Item1 + ": " + diff.Item2)));
                Logger.Instance.LogToReport(string.Empty);
            }

            // The all-clear message is written only when none of the three lists found anything.
            if (!missingRelationsFromDestination.Any()
                && !missingRelationsFromSource.Any()
                && !relationsDiffs.Any())
            {
                Logger.Instance.LogToReport("No relation differences between \"" + sourceClient + "\" and \"" + destinationClient + "\"");
                Logger.Instance.LogToReport(string.Empty);
            }
        }

        /// <summary>
        /// Flexi group connections are keyed by flexi_gr_id. The source rows are read before the
        /// destination attribute is looked up, so a missing destination attribute still costs one
        /// query.
        /// </summary>
        private void CheckFlexiGroups(string destinationClient, AttributeStructure attributeToCheck)
        {
            // Flexi Groups check
            var sql = (Sql)"  SELECT * FROM acrflexiconnect";

            sql.Append(" WHERE");
            sql.Append("    attribute_id = @attribute_id AND ");
            sql.Append("    client = @client");

            sql["attribute_id"] = attributeToCheck.AttributeId;

            using (var sourceResult = new DataTable("source"))
            {
                sql["client"] = sourceClient;
                CurrentContext.Database.Read(sql.GetSqlString(), sourceResult);

                // Each group maps to mandatory (bflag equals "1"), rule, section, section name,
                // status and a tab. The tab is menu_id with as many leading characters dropped as
                // the attribute id and client code have together: with attribute id "AB" and
                // client "EN", a menu_id of "ABENT1" gives "T1". A repeated flexi_gr_id makes
                // ToDictionary throw.
                var sourceGroups = sourceResult.Rows.Cast<DataRow>().ToDictionary(row => row["flexi_gr_id"].ToString(), row => (row["bflag"].ToString() == "1", row["rule_id"].ToString(), row["section"].ToString(), row["section_name"].ToString(), row["status"].ToString(), row["menu_id"].ToString().Skip(attributeToCheck.AttributeId.Length).Skip(sourceClient.Length)));

                // The lookup uses the attributeId field, which equals attributeToCheck.AttributeId
                // because Run found that attribute by the same value.
                var destinationAttribute = CALVARENService.GetAttributeDefinitions(destinationClient).Values.FirstOrDefault(attribute => attribute.AttributeId == attributeId);

                if (destinationAttribute == null)
                {
                    Logger.Instance.LogToReport("Attribute ID: " + attributeId + " (" + attributeToCheck.Attribute + "). Not found in client \"" + destinationClient + "\"");
                    return;
                }

                using (var destinationResult = new DataTable("destination"))
                {
                    sql["client"] = destinationClient;
                    CurrentContext.Database.Read(sql.GetSqlString(), destinationResult);

                    // Builds the same tuple as for the source, but the menu_id prefix length uses
                    // the destination client code, so tabs compare equal when only the client part
                    // of menu_id differs.
                    var destinationGroups = destinationResult.Rows.Cast<DataRow>().ToDictionary(row => row["flexi_gr_id"].ToString(), row => (row["bflag"].ToString() == "1", row["rule_id"].ToString(), row["section"].ToString(), row["section_name"].ToString(), row["status"].ToString(), row["menu_id"].ToString().Skip(attributeToCheck.AttributeId.Length).Skip(destinationClient.Length)));

                    var missingFlexiGroupsFromDestination = sourceGroups.Keys.Except(destinationGroups.Keys).ToArray();
                    if (missingFlexiGroupsFromDestination.Any())
                    {
                        Logger.Instance.LogToReport("Flexi groups defined in source client \"" + sourceClient + "\" but not in destination client \"" + destinationClient + "\":");
                        Logger.Instance.LogToReport(string.Join(", ", missingFlexiGroupsFromDestination));
                        Logger.Instance.LogToReport(string.Empty);
                    }

                    var missingFlexiGroupsFromSource = destinationGroups.Keys.Except(sourceGroups.Keys).ToArray();
                    if (missingFlexiGroupsFromSource.Any())
                    {
                        Logger.Instance.LogToReport("Flexi groups defined in destination client \"" + destinationClient + "\" but not in source client \"" + sourceClient + "\":");
                        Logger.Instance.LogToReport(string.Join(", ", missingFlexiGroupsFromSource));
                        Logger.Instance.LogToReport(string.Empty);
                    }

                    // Flexi groups check
                    var flexiGroupsDiffs = new List<(string, string)>();
                    // Only groups present on both sides are compared field by field.
                    foreach (var group in sourceGroups.Keys.Intersect(destinationGroups.Keys))
                    {
                        var (mandatory, rule, section, sectionName, status, tab) = sourceGroups[group];
                        var (mandatory_2, rule_2, section_2, sectionName_2, status_2, tab_2) = destinationGroups[group];
                        var flexiDifferences = new StringBuilder();

                        if (mandatory != mandatory_2)
                        {
                            flexiDifferences.Append("Mandatory, ");
                        }

                        if (rule != rule_2)
                        {
                            flexiDifferences.Append("Rule, ");
                        }

                        if (section != section_2)
                        {
                            flexiDifferences.Append("Section, ");
                        }

                        if (sectionName != sectionName_2)
                        {
                            flexiDifferences.Append("Section Name, ");
                        }

                        // tab is a character sequence rather than a string, so SequenceEqual is
                        // needed to compare its content.
                        if (!tab.SequenceEqual(tab_2))
                        {
                            flexiDifferences.Append("Tab, ");
                        }

                        if (flexiDifferences.Length > 0)
                        {
                            // Trimming commas and spaces removes the trailing separator, so a
                            // differing Rule and Tab give "Rule, Tab".
                            flexiGroupsDiffs.Add((group, string.Join(", ", string.Join(", ", flexiDifferences.ToString().Trim(',', ' ')))));
                        }
                    }

                    if (flexiGroupsDiffs.Any())
                    {
                        Logger.Instance.LogToReport("Flexi groups defined in client \"" + sourceClient + "\" and \"" + destinationClient + "\" that have differences:");
                        Logger.Instance.LogToReport(string.Join(Environment.NewLine, flexiGroupsDiffs.Select(diff => diff.Item1 + ": " + diff.Item2)));
                        Logger.Instance.LogToReport(string.Empty);
                    }

                    if (!missingFlexiGroupsFromDestination.Any()
                        && !missingFlexiGroupsFromSource.Any()
                        && !flexiGroupsDiffs.Any())
                    {
                        Logger.Instance.LogToReport("No flexi group differences between \"" + sourceClient + "\" and \"" + destinationClient + "\"");
                        Logger.Instance.LogToReport(string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Checks clients existence and client.<br/>
        /// Logs to report:
        /// <list type="bullet">
        /// <item><description>If clients list is null or empty</description></item>
        /// <item><description>Invalid client codes</description></item>
        /// </list>
        /// </summary>
        /// <returns>True if all checks passed</returns>
        private bool CheckClients()
        {
            // A missing clients parameter gives null, and one holding only commas or spaces gives
            // an empty list; both stop the run here.
            if (clients == null || !clients.Any())
            {
                Logger.Instance.LogToReportError("You must define at least one client to compare");
                return false;
            }

            // Contains uses exact, case-sensitive equality against the upper-cased entries.
            if (clients.Contains(sourceClient))
            {
                Logger.Instance.LogToReportError("You cannot compare source client \"" + sourceClient + "\" against itself");
                return false;
            }

            var invalidClients = new List<string>();
            // One statement is reused for every client; only the client parameter changes in each
            // pass.
            var sql = (Sql)"SELECT COUNT(*) FROM acrclient WHERE client = @client";
            foreach (var client in clients)
            {
                sql["client"] = client;
                var count = 0;
                CurrentContext.Database.ReadValue(sql.GetSqlString(), ref count);
                // A count of zero means acrclient has no row with that code.
                if (count == 0)
                {
                    invalidClients.Add(client);
                }
            }

            // All unknown clients are collected first, so a single message names every one of
            // them.
            if (invalidClients.Count > 0)
            {
                Logger.Instance.LogToReportError("Invalid clients: " + string.Join(", ", invalidClients));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true for "true" in any letter case or for exactly "1"; null, blank and other
        /// values give false.
        /// </summary>
        private static bool IsTrue(string value)
        {
            if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return value == "1";
        }
    }
}
