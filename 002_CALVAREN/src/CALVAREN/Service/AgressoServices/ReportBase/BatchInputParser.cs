using System.Collections.Generic;
using System.Linq;
using Agresso.Foundation;
using Agresso.Interface.ProcurementAndSales.Product;
using Agresso.Meta;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

// ReSharper disable once CheckNamespace
namespace CALVAREN.Service.AgressoServices.ReportBase
{
    using System;

    /// <summary>
    /// The BatchInputParser is used to get all the fields from the master file and it's subtypes
    /// converts them into database fields and insert the fields values
    /// into the temporary table.
    /// </summary>
    internal abstract class BatchInputParser
    {
        private DataCarrier calvarenDataCarrier;

        /// <summary>
        /// Table the insert statement is written into.
        /// </summary>
        protected abstract string TableName { get; }

        /// <summary>
        /// Subclasses fill the field list here, normally through SetValue and the Create helpers.
        /// </summary>
        internal abstract void GetFieldsAndValues(
            IMasterFile masterFile, IRelatedMasterFile relatedMasterFile);

        private readonly string masterFileTableName = string.Empty;

        private readonly List<KeyValuePair<string, object>> fields =
            new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Gets or sets the data carrier.
        /// </summary>
        /// <value>The data carrier.</value>
        protected DataCarrier CalvarenDataCarrier
        {
            get { return this.calvarenDataCarrier; }

            set { this.calvarenDataCarrier = value; }
        }

        /// <summary>
        ///     Gets the name of the master file table.
        /// </summary>
        /// <value>The name of the master file table.</value>
        protected virtual string MasterFileTableName
        {
            get { return this.masterFileTableName; }
        }

        private List<KeyValuePair<string, object>> Fields
        {
            get { return this.fields; }
        }

        /// <summary>
        /// Gets the batch input row query.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        /// <param name="relatedMasterFile">The related master file.</param>
        /// <param name="dataCarrier">The CALVAREN data carrier.</param>
        internal Sql GetBatchInputRowQuery(
            IMasterFile masterFile, IRelatedMasterFile relatedMasterFile, DataCarrier dataCarrier)
        {
            this.CalvarenDataCarrier = dataCarrier;
            // The list is cleared so one parser can build many rows without carrying over earlier
            // fields.
            this.Fields.Clear();

            // At least one field must be added; Last() on an empty list throws.
            this.GetFieldsAndValues(masterFile, relatedMasterFile);
            var sql = new Sql();

            sql.InsertInto(this.TableName).ParentOpen();
            // All fields but the last are followed by a comma; the last one closes the column list
            // and the values list.
            for (int i = 0; i < this.Fields.Count - 1; i++)
            {
                sql.ColumnName(this.Fields[i].Key).Comma();
            }

            sql.ColumnName(this.Fields.Last().Key).Values();

            for (int i = 0; i < this.Fields.Count - 1; i++)
            {
                // Values are passed as parameters named after their columns, in the same order as
                // the columns.
                sql.Param(this.Fields[i].Key, this.Fields[i].Value).Comma();
            }

            sql.Param(this.Fields.Last().Key, this.Fields.Last().Value)
                .ValuesEnd();
            return sql;
        }

        protected internal void CreateFieldQuery<T>(
            IMasterFileBase masterFile, string masterFileField, string databaseField)
        {
            var fieldValue = masterFile.GetFieldValue<T>(masterFileField);
            if (fieldValue != null)
            {
                // DateTime.MinValue is treated as no date and the column is left out, so the table
                // default applies.
                if (typeof(T) != typeof(DateTime) || ((DateTime) (object) fieldValue) > DateTime.MinValue)
                {
                    this.SetValue(databaseField, fieldValue);
                }
            }
        }

        /// <summary>
        /// Value_1 is forced to 1 when the article is among the products loaded into the data
        /// carrier; otherwise the file's Value1 is used.
        /// </summary>
        protected internal void CreateNumberField(IRelatedMasterFile masterFile)
        {
            double number = masterFile.GetFieldValue<double>("Value1");
            var article = masterFile.GetFieldValue<string>("Article");

            var product = this.CalvarenDataCarrier.GetEntities<ProductEntity>()
                .Where(x => x.Article == article);

            if (product.Any())
            {
                this.SetValue("Value_1", 1);
                return;
            }

            this.SetValue("Value_1", number);
        }

        protected internal void CreateDiscountFieldQuery(
            IMasterFileBase masterFile, string masterFileField, string databaseField)
        {
            // Turns a percentage into a fraction, for example 15 becomes 0.15.
            var fieldValue = masterFile.GetFieldValue<double>(masterFileField) / 100;
            this.SetValue(databaseField, fieldValue);
        }

        protected void SetValue(string databaseField, object value)
        {
            this.Fields.Add(
                new KeyValuePair<string, object>(databaseField, value));
        }
    }
}
