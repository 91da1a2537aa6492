/*
 * Runs the shared steps for creating a report job record from a master file. CreateRecord stores
 * the data carrier and writes print settings such as copies, queue, priority, printer and output
 * type into the session. It then lets the subclass apply the master file to its target. Each
 * setting comes from the master file when that field holds a value, otherwise from the
 * "repparamdata" entry in the carrier. Any exception is rethrown as an IdMessageException carrying
 * the master file id and the target name.
 */
using System;
using Agresso.Interface.Fundamentals.Users;
using Agresso.Meta;
using Agresso.Types;
using CALVAREN.Definition.Structures;

internal abstract class ReportJobBase
{
    private DataCarrier dataCarrier;

    protected abstract string GetTargetName();

    protected abstract void ApplyMasterFile(IMasterFile masterFile);

    protected DataCarrier GetDataCarrier()
    {
        return dataCarrier;
    }

    protected void SetDataCarrier(DataCarrier carrier)
    {
        dataCarrier = carrier;
    }

    internal void CreateRecord(DataCarrier carrier, IMasterFile masterFile)
    {
        try
        {
            // The carrier must be set first, because the parameter fallbacks read "repparamdata"
            // from it.
            SetDataCarrier(carrier);
            ApplyReportParameters(masterFile);
            ApplyMasterFile(masterFile);
        }
        catch (Exception ex)
        {
            throw new IdMessageException(
                masterFile.Id,
                "Error creating record in " + this.GetTargetName() + "." + Environment.NewLine + "Details: " +
                ex.Message
            );
        }
    }

    protected internal static void CopyFieldToRow<T>(
        IMasterFile masterFile,
        IRowCollection rows,
        string fieldName,
        string columnName)
    {
        // Writes only to the first row, so the collection needs at least one row, and a field
        // without a value leaves that column as it was.
        if (masterFile.HasFieldWithValue(fieldName))
        {
            rows[0][columnName] = masterFile.GetFieldValue<T>(fieldName);
        }
    }

    private void ApplyReportParameters(IMasterFile masterFile)
    {
        SetSessionProperty<int>(masterFile, "param_0", "copies", "Copies");
        SetSessionProperty<string>(masterFile, "param_1", "server_queue", "ServerQueue");
        SetSessionProperty<int>(masterFile, "param_2", "priority", "Priority");
        SetSessionProperty<string>(masterFile, "param_3", "printer", "Printer");
        SetSessionProperty<bool>(masterFile, "param_4", "e_mail_conf", "EMailConf");
        SetSessionProperty<string>(masterFile, "param_5", "status", "Status");
        SetOutputType(masterFile, "param_8", "output_type");
    }

    private void SetSessionProperty<T>(
        IMasterFile masterFile,
        string parameterName,
        string propertyName,
        string fieldName)
    {
        // When the master file has a value, it wins, and its string form becomes the session
        // property.
        if (masterFile.HasFieldWithValue(fieldName))
        {
            T value = masterFile.GetFieldValue<T>(fieldName);
            Agresso.Foundation.AppContext.Session.SetProperty(propertyName, value.ToString());
            return;
        }

        // The fallback is the value stored under parameterName in the carrier's report parameter
        // data.
        object parameterValue = GetDataCarrier().Get("repparamdata")[parameterName];
        Agresso.Foundation.AppContext.Session.SetProperty(propertyName, parameterValue.ToString());
    }

    private void SetOutputType(IMasterFile masterFile, string parameterName, string propertyName)
    {
        string value;
        if (masterFile.HasFieldWithValue("OutputType"))
        {
            value = masterFile.GetFieldValue<int>("OutputType").ToString();
        }
        else
        {
            value = ((IReadOnlyRow)GetDataCarrier().Get("repparamdata")).GetString(parameterName);
            // Stored names are turned into numeric codes, so "Excelerator" becomes "6" and any
            // other string is passed through unchanged.
            switch (value)
            {
                case "Auto-select":
                    value = "0";
                    break;
                case "Excelerator":
                    value = "6";
                    break;
            }
        }

        Agresso.Foundation.AppContext.Session.SetProperty(propertyName, value);
    }
}
