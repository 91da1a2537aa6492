/*
 * Reads and writes rows of the agldescription table, where each row is keyed by attribute, client,
 * dimension value and language and holds one description. LanguageExist tells a caller whether a
 * key is already present, so it can choose between UpdateLanguage and InsertLanguage for that key.
 * Each method builds a new Sql object, binds every value as a named parameter instead of putting
 * it into the statement text, and runs it on DatabaseContext.Current.
 */
using System;
using Agresso.Foundation;

namespace CALVAREN.Service.AgressoServices.Attribute
{
    internal class MultiLanguageHandler
    {

        #region Method

        /// <summary>
        /// Counts the rows matching all four key columns and returns true when there is at least
        /// one; attrCount starts at 0 because a ref argument must be definitely assigned before the
        /// call.
        /// </summary>
        public static bool LanguageExist(
            string attributeId,
            string dimValue,
            string language,
            string client)
        {
            ISql _sql;
            int attrCount = 0;
            _sql = new Sql();
            _sql.Append("SELECT COUNT(*) FROM agldescription WHERE attribute_id = @attrId AND client = @client AND dim_value = @dim_value AND language = @language ");
            _sql.SetParameter("attrId", attributeId);
            _sql.SetParameter("client", client);
            _sql.SetParameter("dim_value", dimValue);
            _sql.SetParameter("language", language);
            DatabaseContext.Current.ReadValue(_sql, ref attrCount);
            return attrCount > 0;
        }




        /// <summary>
        /// Sets the description on every row matching the full key; if no row matches, the UPDATE
        /// changes nothing and no row is created, so a new key needs InsertLanguage instead.
        /// </summary>
        public static void UpdateLanguage(
            string attributeId,
            string dimValue,
            string language,
            string description,
            string client)
        {
            ISql _sql;
            _sql = new Sql();
            _sql.Append("UPDATE agldescription SET description = @description WHERE attribute_id = @attrId AND client = @client AND dim_value = @dim_value AND language = @language ");
            _sql.SetParameter("description", description);
            _sql.SetParameter("attrId", attributeId);
            _sql.SetParameter("client", client);
            _sql.SetParameter("dim_value", dimValue);
            _sql.SetParameter("language", language);
            DatabaseContext.Current.Execute(_sql);
        }

        /// <summary>
        /// Adds one row with the full key and its description; this method does not check for an
        /// existing row itself, which is what LanguageExist is for.
        /// </summary>
        public static void InsertLanguage(string attributeId,
            string dimValue,
            string language,
            string description,
            string client)
        {
            ISql _sql;
            _sql = new Sql();
            _sql.Append("INSERT INTO agldescription (attribute_id, client, description, dim_value, language) VALUES (@attrId,@client,@description,@dim_value,@language)");
            _sql.SetParameter("description", description);
            _sql.SetParameter("attrId", attributeId);
            _sql.SetParameter("client", client);
            _sql.SetParameter("dim_value", dimValue);
            _sql.SetParameter("language", language);
            DatabaseContext.Current.Execute(_sql);
        }
        #endregion
    }
}
