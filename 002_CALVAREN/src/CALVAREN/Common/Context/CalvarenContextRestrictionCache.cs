/*
 * Keeps process-wide caches of value and description lists, keyed by the inputs that produced
 * them: definition lookups and data list lookups each use a five-string tuple, and raw queries use
 * the query text. Callers check a Get method first and, on null, build the list and pass it to the
 * matching Add method. Clear empties all three caches at once.
 */
using System;
using System.Collections.Generic;
using CALVAREN.Common.CommonStructures;

namespace CALVAREN.Common.Context
{
    public sealed class CalvarenContextRestrictionCache
    {
        /// <summary>
        /// Tuple keys compare component by component, so two lookups with equal strings in the same
        /// positions hit the same entry.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string, string, string, string>, IEnumerable<ValueDescriptionStructure>> DefValues = new Dictionary<Tuple<string, string, string, string, string>, IEnumerable<ValueDescriptionStructure>>();
        private static readonly Dictionary<Tuple<string, string, string, string, string>, IEnumerable<ValueDescriptionStructure>> DataListValues = new Dictionary<Tuple<string, string, string, string, string>, IEnumerable<ValueDescriptionStructure>>();
        private static readonly Dictionary<string, IEnumerable<ValueDescriptionStructure>> RawQueryValues = new Dictionary<string, IEnumerable<ValueDescriptionStructure>>();

        /// <summary>
        /// Empties all three caches, so every later Get returns null until the lists are added
        /// again.
        /// </summary>
        public static void Clear()
        {
            DefValues.Clear();
            DataListValues.Clear();
            RawQueryValues.Clear();
        }

        /// <summary>
        /// Returns null when nothing is cached for this key, because TryGetValue leaves the out
        /// value at its default. Omitting orderColumn only matches an entry that was added with
        /// that same default orderColumn.
        /// </summary>
        public static IEnumerable<ValueDescriptionStructure> GetDefinitionValues(string tableName, string valueColumn, string descriptionColumn, string filter, string orderColumn = "")
        {
            var values = new Tuple<string, string, string, string, string>(tableName, valueColumn, descriptionColumn, filter, orderColumn);
            IEnumerable<ValueDescriptionStructure> result;
            DefValues.TryGetValue(values, out result);
            return result;
        }

        /// <summary>
        /// First write wins: if the key is already present, the new list is ignored and the cached
        /// one is kept.
        /// </summary>
        public static void AddDefinitionValue(string tableName, string valueColumn, string descriptionColumn, string filter, string orderColumn, IEnumerable<ValueDescriptionStructure> value)
        {
            var values = new Tuple<string, string, string, string, string>(tableName, valueColumn, descriptionColumn, filter, orderColumn);
            if(!DefValues.ContainsKey(values))
            {
                DefValues.Add(values, value);
            }
        }

        /// <summary>
        /// Same lookup as GetDefinitionValues with a different key shape; returns null on a miss.
        /// </summary>
        public static IEnumerable<ValueDescriptionStructure> GetDataListValues(string assembly, string type, string arguments, string dbField, string tableName)
        {
            var values = new Tuple<string, string, string, string, string>(assembly, type, arguments, dbField, tableName);
            IEnumerable<ValueDescriptionStructure> result;
            DataListValues.TryGetValue(values, out result);
            return result;
        }

        public static void AddDataListValues(string assembly, string type, string arguments, string dbField, string tableName, IEnumerable<ValueDescriptionStructure> value)
        {
            var values = new Tuple<string, string, string, string, string>(assembly, type, arguments, dbField, tableName);
            if(!DataListValues.ContainsKey(values))
            {
                DataListValues.Add(values, value);
            }
        }

        /// <summary>
        /// A null query makes TryGetValue throw ArgumentNullException, because Dictionary rejects
        /// null keys.
        /// </summary>
        public static IEnumerable<ValueDescriptionStructure> GetRawQueryValues(string query)
        {
            IEnumerable<ValueDescriptionStructure> result;
            RawQueryValues.TryGetValue(query, out result);
            return result;
        }

        public static void AddRawQueryValues(string query, IEnumerable<ValueDescriptionStructure> value)
        {
            if (!RawQueryValues.ContainsKey(query))
            {
                RawQueryValues.Add(query, value);
            }
        }
    }
}
