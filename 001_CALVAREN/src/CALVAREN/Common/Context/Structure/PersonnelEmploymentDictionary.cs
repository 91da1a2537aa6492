/*
 * Caches personnel employment records by sequence ref. LoadValuesFromResourceId fills the cache in
 * bulk with all records of one resource and skips sequence refs already stored, while a single
 * lookup fetches by sequence ref through the base class.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Common.Context.Structure
{
    public class PersonnelEmploymentDictionary : CachedDictionary<string, PersonnelEmploymentStructure>
    {
        public void LoadValuesFromResourceId(string resourceId)
        {
            // The resource id is passed with a null sequence ref; AddValuesFromService passes them
            // the other way round.
            var seq = ServiceCaller.GetPersonnelEmploymentValues(resourceId, null);

            foreach (var v in seq.Where(v => !Dictionary.ContainsKey(v.SequenceRef)))
            {
                PersonnelEmploymentStructure d = v;

                Dictionary.Add(d.SequenceRef, d);
            }
        }

        protected override void AddValuesFromService(string key)
        {
            var seq = ServiceCaller.GetPersonnelEmploymentValues(null, key);

            foreach (var v in seq.Where(v => !Dictionary.ContainsKey(v.SequenceRef)))
            {
                PersonnelEmploymentStructure dimVal = v;

                Dictionary.Add(key, dimVal);
            }
        }

        public override void Clear()
        {
            SearchedKeys.Clear();
            Dictionary.Clear();
        }

        public override PersonnelEmploymentStructure this[string key]
        {
            get
            {
                BringAttributeValueFromDb(key);
                return Dictionary[key];
            }
            set { base[key] = value; }
        }

        public override ICollection<string> Keys
        {
            // Keys lists the searched keys, not the stored ones, so records added only by
            // LoadValuesFromResourceId do not appear here.
            get { return SearchedKeys; }
        }

        public override bool ContainsKey(string key)
        {
            BringAttributeValueFromDb(key);
            return Dictionary.ContainsKey(key);
        }
    }
}
