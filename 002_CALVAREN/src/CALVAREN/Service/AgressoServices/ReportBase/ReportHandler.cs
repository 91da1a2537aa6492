/*
 * Base class for report handlers that copy settings from a master file into the UBW session and a
 * report order table. SetReportInfo stores the data carrier, then writes the session properties,
 * then calls the subclass's SetRepOrderData; the carrier has to be set first because the session
 * step reads repparamdata from it. Each session value comes from the master file field when it has
 * a value, and otherwise from the stored report parameters. Any failure is rethrown as a
 * CalvarenServiceException naming TableName and the master file id.
 */
using System;
using Agresso.Foundation;
using Agresso.Meta;
using CALVAREN.Definition.Structures;
using CALVAREN.Service.Base.Exceptions;

// ReSharper disable once CheckNamespace
namespace CALVAREN.Service.AgressoServices.ReportBase
{
    internal abstract class ReportHandler
    {
        #region Properties
        protected abstract string TableName { get; }

        protected DataCarrier CalvarenDataCarrier { get; set; }
        #endregion

        #region Methods
        internal void SetReportInfo(DataCarrier dataCarrier, IMasterFile masterFile)
        {
            try
            {
                CalvarenDataCarrier = dataCarrier;
                SetSessionParameters(masterFile);
                SetRepOrderData(masterFile);
            }
            catch (Exception e)
            {
				// Only the inner message is kept, not its stack trace.
				throw new CalvarenServiceException(masterFile.Id, $"Error creating record in {TableName}." + Environment.NewLine + "Details: " + e.Message);
			}
        }

        protected abstract void SetRepOrderData(IMasterFile masterFile);

		/// <summary>
		/// Writes only to the first row, so rows must have one; a field without a value leaves that
		/// column unchanged.
		/// </summary>
		protected static internal void SetParameter<T>(IMasterFile masterFile, IRowCollection rows, string fieldName,
			string columnName)
        {
            if (masterFile.HasFieldWithValue(fieldName)) rows[0][columnName] = masterFile.GetFieldValue<T>(fieldName);
        }
        #endregion

        #region Helpers
        private void SetSessionParameters(IMasterFile masterFile)
        {
            // Each call pairs a repparamdata id with a session property and a master file field,
            // e.g. 'copies' is set from param_0 unless Copies has a value.
            SetSessionParameter<int>(masterFile, "param_0", "copies", "Copies");
            SetSessionParameter<string>(masterFile, "param_1", "server_queue", "ServerQueue");
            SetSessionParameter<int>(masterFile, "param_2", "priority", "Priority");
            SetSessionParameter<string>(masterFile, "param_3", "printer", "Printer");
            SetSessionParameter<bool>(masterFile, "param_4", "e_mail_conf", "EMailConf");
            SetSessionParameter<string>(masterFile, "param_5", "status", "Status");
            SetOutputType(masterFile, "param_8", "output_type");
        }
        
        private void SetSessionParameter<T>(IMasterFile masterFile, string paramId, string propertyName, string fieldName)
        {
            if (masterFile.HasFieldWithValue(fieldName))
            {
				T parameter = masterFile.GetFieldValue<T>(fieldName);
                
				// Values are stored as text, so a bool becomes 'True' or 'False' and an int such
				// as 2 becomes '2'.
				Agresso.Foundation.AppContext.Session.SetProperty(propertyName, parameter.ToString());
			}
            else
            {
                // The fallback is turned into text with ToString in the same way.
                var parameter = CalvarenDataCarrier.Get("repparamdata")[paramId];
                
				Agresso.Foundation.AppContext.Session.SetProperty(propertyName, parameter.ToString());
			}
        }

        /// <summary>
        /// Output type is stored as a number in text form. The two display names are mapped to "0"
        /// and "6"; any other stored text is passed through unchanged.
        /// </summary>
        private void SetOutputType(IMasterFile masterFile, string paramId, string propertyName)
        {
            string outputType;

            if (masterFile.HasFieldWithValue("OutputType"))
            {
                // A value from the master file is used as the number directly and skips the name
                // mapping below.
                var outputTypeNumber = masterFile.GetFieldValue<int>("OutputType");
                
				outputType = outputTypeNumber.ToString();
            }
            else
            {
                outputType = CalvarenDataCarrier.Get("repparamdata").GetString(paramId);
                switch (outputType)
                {
                    case "Auto-select":
                        outputType = "0";
						break;
                    case "Excelerator":
                        outputType = "6";
                        break;
                }
            }

            Agresso.Foundation.AppContext.Session.SetProperty(propertyName, outputType);
        }
        #endregion
    }
}
