/*
 * Manages role headers. It supplies column defaults for new aagrole rows and keeps role ids
 * mirrored as attribute A11 values in agldimvalue. BeforeSave looks at newly inserted role details
 * and queues an INSERT for each one whose role id is not yet an A11 value for its client.
 * AfterSave runs the queued inserts and then updates the A11 row for every header and detail pair,
 * but only when the save produced no errors. The _insertsToRun list is shared between the two
 * hooks, so on a given instance BeforeSave must run before AfterSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agresso.Driver.Database;
using Agresso.Foundation;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using Agresso.Server.Foundation;
using Agresso.Types;
using AppContext = Agresso.Foundation.AppContext;

namespace CALVAREN.Service.AgressoServices.Roles.Custom
{
    /// <summary>Manager class for Role.</summary>
    internal sealed class CustomRolesManager : EntityManagerBase<RoleHeaderEntity>
    {
        /// <summary>Holds the lazily resolved definition of the managed entity.</summary>
        private readonly Lazy<IEntityDefinition> _managedEntityDefinition = new Lazy<IEntityDefinition>(EntityDefinitionFactory.Get<RoleHeaderEntity>);

        /// <summary>Returns a list of inserts to run.</summary>
        private readonly List<string> _insertsToRun = new List<string>();

        /// <inheritdoc/>
        public override IEntityDefinition ManagedEntity => this._managedEntityDefinition.Value;

        /// <inheritdoc />
        protected override object OnGetDefaultOverride(ClientContext client, string tableName, string columnName)
        {
            // Only the aagrole table gets custom defaults; every other table falls through to the
            // base implementation below.
            if (tableName == "aagrole")
            {
                switch (columnName)
                {
                    // A new role row gets the usertype C0 unless the caller sets one.
                    case "usertype": return "C0";
                    // The maximum date is used so that a new role has no end date.
                    case "date_to": return TDate.Max;
                    // The creating user is taken from the current session.
                    case "user_id": return AppContext.Session.UserId;
                    case "last_update": return TDate.Now;
                }
            }

            // Reached for any table other than aagrole, and for any aagrole column that the switch
            // does not list.
            return base.OnGetDefaultOverride(client, tableName, columnName);
        }

        /// <inheritdoc/>
        protected override bool BeforeSave(ClientContext client, DataCarrier dc)
        {
            // Clears the queue because AfterSave only clears it after an error-free save, so
            // inserts left over from a failed save would otherwise run again.
            this._insertsToRun.Clear();

            // Only details in the Inserted state get a dimension-value insert; existing details
            // are handled by the update loop in AfterSave.
            foreach (RoleDetailEntity entity in dc.GetEntities<RoleDetailEntity>().Where(detail => detail.RowState == RowStateType.Inserted))
            {
                // ReadValue leaves count at 0 if it returns false, and in that case the check
                // below does not skip and the insert is queued.
                int count = 0;

                // Checks whether the role id already exists as an A11 dimension value for the
                // detail's client.
                Sql query = new Sql("SELECT COUNT(*) FROM agldimvalue WHERE attribute_id = 'A11' AND client = @client AND dim_value = @dim_value");
                query["client"] = entity.Client;
                query["dim_value"] = entity.RoleId;
                // Skips the detail when the read succeeds and finds a row. For example, role R1
                // that already exists for its client gives count 1, and no insert is queued for
                // it.
                if (DatabaseContext.Current.ReadValue(query, ref count) && count > 0)
                {
                    continue;
                }

                Sql sql = new Sql();

                // The Oracle statement leaves out the rel_value and wf_state columns, while the
                // MSSQL statement includes them.
                sql.Append(DatabaseContext.Current.Info.Provider == DatabaseProviderType.Oracle ? GetOracleInsertQuery() : GetMssqlInsertQuery());
                sql["last_update"] = TDate.Today;
                sql["attribute_id"] = "A11";
                sql["client"] = entity.Client;
                // Description and status come from the parent role header, whereas user_id below
                // comes from the detail itself.
                sql["description"] = entity.Parent<RoleHeaderEntity>().Description;
                sql["dim_value"] = entity.RoleId;
                // The period range values are written as given for every inserted dimension value.
                sql["period_from"] = 199401;
                sql["period_to"] = 209912;
                sql["status"] = entity.Parent<RoleHeaderEntity>().Status;
                sql["user_id"] = entity.UserId;
                // value_1 is set as a double zero.
                sql["value_1"] = 0d;

                // The strings are initialized as empty. Otherwise, they are null and executed SQL statements are invalid.
                if (DatabaseContext.Current.Info.Provider == DatabaseProviderType.Mssql)
                {
                    sql["rel_value"] = string.Empty;
                    sql["wf_state"] = string.Empty;
                }

                // Stores the statement as text from GetSqlString; it runs only in AfterSave, once
                // the base save has completed.
                this._insertsToRun.Add(sql.GetSqlString());
            }

            // The base result is returned unchanged, and the queued inserts are kept whatever it
            // returns.
            return base.BeforeSave(client, dc);
        }

        /// <inheritdoc/>
        protected override void AfterSave(ClientContext client, DataCarrier dc)
        {
            // If the data carrier has errors, nothing is inserted or updated, and the queue stays
            // filled until the next BeforeSave clears it.
            if (!dc.HasErrors)
            {
                foreach (string sql in this._insertsToRun)
                {
                    // Runs the queued inserts in the order in which BeforeSave added them.
                    DatabaseContext.Current.Execute(sql);
                }

                // Empties the queue so that another AfterSave call on this instance cannot run the
                // same inserts twice.
                this._insertsToRun.Clear();

                // Every header and each of its details is updated, not just the inserted ones. A
                // header with details for two clients gives two UPDATEs, both keyed on the
                // header's role id.
                foreach (RoleHeaderEntity header in dc.GetEntities<RoleHeaderEntity>())
                {
                    foreach (RoleDetailEntity detail in header.Details<RoleDetailEntity>())
                    {
                        // Refreshes last_update, description, user_id and status of the A11 row
                        // that matches the client and dimension value.
                        Sql sql = "  UPDATE agldimvalue SET";
                        sql.Append("        last_update = @last_update,");
                        sql.Append("        description = @description, "); // multi column, append with space
                        sql.Append("        user_id = @user_id,");
                        sql.Append("        status = @status");
                        sql.Append(" WHERE");
                        sql.Append("        attribute_id = @attribute_id AND "); // multi column, append with space
                        sql.Append("        client = @client AND "); // multi column, append with space
                        sql.Append("        dim_value = @dim_value");

                        // Today's date is used, the same as for the insert.
                        sql["last_update"] = TDate.Today;
                        sql["attribute_id"] = "A11";
                        sql["description"] = header.Description;
                        sql["user_id"] = header.UserId;
                        sql["status"] = header.Status;
                        // The key is the header's role id, whereas the insert used the detail's
                        // RoleId.
                        sql["dim_value"] = header.RoleId;
                        // The client comes from the detail, so each detail updates the row for its
                        // own client.
                        sql["client"] = detail.Client;

                        // A header with no details produces no update.
                        DatabaseContext.Current.Execute(sql);
                    }
                }
            }

            // The base AfterSave runs whether or not the data carrier had errors.
            base.AfterSave(client, dc);
        }

        /// <summary>
        /// Gets the MSSQL dimvalue insert statement.
        /// </summary>
        /// <returns>The SQL statement.</returns>
        private static string GetMssqlInsertQuery() => "INSERT INTO agldimvalue (last_update, attribute_id, client, description, dim_value, period_from, period_to, rel_value,status, user_id, value_1, wf_state) VALUES (@last_update,@attribute_id, @client, @description, @dim_value, @period_from, @period_to, @rel_value, @status, @user_id, @value_1, @wf_state)";

        /// <summary>
        /// Gets the Oracle dimvalue insert statement.
        /// </summary>
        /// <returns>The SQL statement.</returns>
        private static string GetOracleInsertQuery() => "INSERT INTO agldimvalue (last_update, attribute_id, client, description, dim_value, period_from, period_to,status, user_id, value_1) VALUES (@last_update,@attribute_id, @client, @description, @dim_value, @period_from, @period_to, @status, @user_id, @value_1)";
    }
}
