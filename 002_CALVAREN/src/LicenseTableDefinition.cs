/*
 * Builds the one-row license DataTable named dtlLicense. It has four string columns filled with
 * fixed version, web, support and documentation text.
 */
using System.Data;
using Agresso.Interface.CommonExtension.Data;
#nullable enable

internal sealed class LicenseTableDefinition : TableDefinition
{
    #region Methods

    public static DataTable CreateLicenseTable()
    {
        using (var dtlLicense = new DataTable())
        {
            dtlLicense.TableName = "dtlLicense";
            dtlLicense.Columns.Add(new DataColumn("version", typeof(string)));
            dtlLicense.Columns.Add(new DataColumn("gcon4_web", typeof(string)));
            dtlLicense.Columns.Add(new DataColumn("support", typeof(string)));
            dtlLicense.Columns.Add(new DataColumn("documentation", typeof(string)));
            // The table gets exactly one row, so each assignment below addresses Rows[0]. It works
            // only because this row is added first.
            dtlLicense.Rows.Add(dtlLicense.NewRow());
            dtlLicense.Rows[0]["version"] = "CALVAREN 7.0.2.25070";
            dtlLicense.Rows[0]["gcon4_web"] = "GCON4";
            dtlLicense.Rows[0]["support"] = "SUPPORT";
            dtlLicense.Rows[0]["documentation"] = "DOCUMENTATION";

            return dtlLicense;
        }
    }
    #endregion
}
