/*
 * Lazy cache of all values of one attribute, keyed by attribute id. AddValuesFromService pages
 * through the service in batches; when the attribute's ValuesCount in AttributeRegistry exceeds
 * AppSettings ValueLimit, the rows go into a LiteDB collection in a file under the temp folder
 * instead of memory. The indexer and ContainsKey repeat the same test: over the limit they query
 * that file, otherwise they read the in-memory Dictionary. Clear empties memory and drops the
 * LiteDB collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using LiteDB;
using CALVAREN.Common.Helpers;

namespace CALVAREN.Common.Context.Structure
{
    public partial class AttributeValueListDictionary : CachedDictionary<string, List<AttributeValueStructure>>
    {
        public AttributeValueListDictionary()
        {
        }

        /// <summary>
        /// Invariant-culture parse, so "0.25" gives 0.25 in any locale; null or empty text gives
        /// null.
        /// </summary>
        private static double? GetRelationPercentageValue(string percentage)
        {
            if (!String.IsNullOrEmpty(percentage)) return double.Parse(percentage, CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>
        /// Whether values go to LiteDB is decided once per load from ValuesCount; with ValueLimit
        /// 1000, an attribute of 1500 values is written to the file and later read back from it.
        /// </summary>
        protected override void AddValuesFromService(string key)
        {
            var useLiteDb = AttributeRegistry.AttributeDictionary[key].ValuesCount > AppSettings.Instance.ValueLimit;
            // The step is one more than the batch constant and each call asks for i up to the
            // constant plus i; with a constant of 99 the calls ask for 0 to 99, then 100 to 199,
            // and so on while i stays below ValuesCount.
            for (var i = 0; i < AttributeRegistry.AttributeDictionary[key].ValuesCount; i += STATIC.UDM_GET_ATTRIBUTE_VALUES_COUNT + 1)
            {
                // The database and transaction exist only when useLiteDb is true; otherwise both
                // are null, which using accepts. trans is the database itself when BeginTrans
                // returns true, so the finally block commits the rows already inserted even if
                // reading a later row throws.
                using (var dataSet = ServiceCaller.GetAttributeValues(AttributeHelper.GetAttributeId(key), null, i, STATIC.UDM_GET_ATTRIBUTE_VALUES_COUNT + i))
                using (var db = useLiteDb ? new LiteDatabase(Path.GetTempPath() + STATIC.LITE_DB_FILE) : null)
                using (var trans = useLiteDb && db.BeginTrans() ? db : null)
                {
                    // col stays null on the in-memory path; ReadDataSetRows only uses it when
                    // useLiteDb is true.
                    var col = useLiteDb ? GetCollection(db) : null;
                    try
                    {
                        ReadDataSetRows(key, dataSet, col, useLiteDb);
                    }
                    finally
                    {
                        trans?.Commit();
                    }
                }
                // Forces a full garbage collection after each batch, once its data set and
                // database are disposed.
                GC.Collect();
            }
            // On the LiteDB path nothing is added to memory, so the key ends with an empty list
            // here; the same happens when the service returned no rows.
            if (!Dictionary.ContainsKey(key))
                Dictionary.Add(key, new List<AttributeValueStructure>());
        }

        /// <summary>
        /// Each row of table 0 becomes one value with its relations from table 1; on the LiteDB
        /// path it is inserted into the collection and the in-memory Dictionary is left untouched.
        /// </summary>
        private void ReadDataSetRows(string key, DataSet dataSet, ILiteCollection<AttributeValueStructure> liteCollection, bool useLiteDb)
        {
            for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
            {
                // Read Attribute, -value and its relations
                var row = dataSet.Tables[0].Rows[i];
                var newValue = new AttributeValueStructure
                {
                    // attribute and -valueId
                    Attribute = row["ITM_CODE"].ToString(),
                    Code = row["IVL_CODE"].ToString(),
                    Status = row["IVL_SYSTAT"].ToString()
                };
                newValue.SetDescription(row["DESCRIPTION"].ToString());
                newValue.PeriodFrom = int.Parse(row["IVP_PERFROM"].ToString());
                newValue.PeriodTo = int.Parse(row["IVP_PERTO"].ToString());
                newValue.DirectRelationValue = row.IsNull("DIRECTREL_VALUE") ? string.Empty : row["DIRECTREL_VALUE"].ToString();

                var relations = GetRelations(newValue.Code, dataSet.Tables[1]);

                newValue.Relations.AddRange(relations);

                if (useLiteDb)
                    liteCollection.Insert(newValue);

                else
                {
                    if (!Dictionary.ContainsKey(key))
                        Dictionary.Add(key, new List<AttributeValueStructure>());

                    Dictionary[key].Add(newValue);
                }
            }
        }

        private static IEnumerable<RelationValueStructure> GetRelations(string dimValue, DataTable table)
        {
            var relationsPerAttribute = new List<RelationValueStructure>();
            foreach (var relationsValues in
                (table.Select("IVL_CODE = '" + dimValue?.Replace("'", "''") + "'")).OrderBy(r => int.Parse(r["RAL_LINENR"].ToString())).GroupBy(
                    r => r["RELATED_ATTRID"].ToString()))
            {
                var relation = relationsValues.Select((childRow, index) =>
                    new RelationValueStructure
                    {
                        Value = childRow["DIRECTREL_VALUE"].ToString(),
                        Percentage = childRow.IsNull("RRL_PATR")
                            ? null
                            : GetRelationPercentageValue(childRow["RRL_PATR"].ToString()),
                        RelatedAttribute = childRow["RELATED_ATTRID"].ToString(),
                        LineNumber = index,
                        Description = childRow["DESCRIPTION"].ToString(),
                        DateFrom = childRow.IsNull("RRL_PEDAFR")
                            ? null
                            : (DateTime?)DateTime.ParseExact(childRow["RRL_PEDAFR"].ToString(), STATIC.LANGUAGE_CULTURE_DATE_FORMAT, CultureInfo.InvariantCulture),
                        DateTo = childRow.IsNull("RRL_PEDATO")
                            ? null
                            : (DateTime?)DateTime.ParseExact(childRow["RRL_PEDATO"].ToString(), STATIC.LANGUAGE_CULTURE_DATE_FORMAT, CultureInfo.InvariantCulture)
                    });
                relationsPerAttribute.AddRange(relation);
            }
            return relationsPerAttribute;
        }

        /// <summary>
        /// Dropping the collection keeps values written to the temp file from outliving the
        /// in-memory cache.
        /// </summary>
        public override void Clear()
        {
            SearchedKeys.Clear();
            Dictionary.Clear();
            DropDatabase();
        }

        /// <summary>
        /// Opens the temp-folder file, drops the values collection if it exists and rebuilds the
        /// file; any exception is swallowed.
        /// </summary>
        private static void DropDatabase()
        {
            try
            {
                 using (var db = new LiteDatabase(Path.GetTempPath() + STATIC.LITE_DB_FILE))
                 {
                     if (!db.CollectionExists(STATIC.LITE_DB_TABLE)) return;
                     db.DropCollection(STATIC.LITE_DB_TABLE);
                     db.Rebuild();
                 }
            }
            catch (Exception)
            {
                // no database can happen if no valuesCount is over limit threshold
            }
        }

        public override List<AttributeValueStructure> this[string key]
        {
            get
            {
                BringAttributeValueFromDb(key);
                // Over the limit, rows are found by their Attribute field, which was filled from
                // ITM_CODE, so they are found only when that code equals the key passed in.
                if (AttributeRegistry.AttributeDictionary[key].ValuesCount > AppSettings.Instance.ValueLimit)
                {
                    using (var db = new LiteDatabase(Path.GetTempPath() + STATIC.LITE_DB_FILE))
                    {
                        var col = GetCollection(db);
                        // ToList to keep after db gets disposed
                        return col.Find(x => x.Attribute == key).ToList();
                    }
                }
                // Below the limit the stored list itself is returned, so changes made by the
                // caller change the cache; the LiteDB path instead builds a new list on each read.
                return Dictionary[key];
            }
            set { base[key] = value; }
        }

        public override ICollection<string> Keys => SearchedKeys;

        /// <summary>
        /// Checks only the in-memory Dictionary and triggers no fetch; after a LiteDB load it is
        /// still true, because an empty list was added for the key.
        /// </summary>
        public bool KeyLoaded(string key) => Dictionary.ContainsKey(key);

        public override bool ContainsKey(string key)
        {
            BringAttributeValueFromDb(key);

            // Over the limit, the result is true only when at least one stored row carries this
            // attribute.
            if (AttributeRegistry.AttributeDictionary[key].ValuesCount > AppSettings.Instance.ValueLimit)
            {
                using (var db = new LiteDatabase(Path.GetTempPath() + STATIC.LITE_DB_FILE))
                {
                    var col = GetCollection(db);
                    return col.Exists(x => x.Attribute == key);
                }
            }
            return Dictionary.ContainsKey(key);
        }
    }
}
