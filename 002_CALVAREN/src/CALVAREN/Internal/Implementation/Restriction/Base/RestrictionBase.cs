using CALVAREN.Common;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Definition.Structures;
using CALVAREN.Definition.Structures.Restriction;
using CALVAREN.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALVAREN.Internal.Implementation.Restriction.Base
{
    /// <summary>
    /// <see cref="IRestrictionBase"/>
    /// </summary>
    internal abstract class RestrictionBase : IRestrictionBase
    {
        /// <summary>
        /// Shared by all restrictions and seeded from the clock.
        /// </summary>
        private static readonly Random Random = new Random((int)DateTime.Now.Ticks);
        private readonly CALVARENService _serviceCaller = new CALVARENService();
        private readonly List<AcceptedField> _acceptedFields = new List<AcceptedField>();
        private readonly List<ValueDescriptionStructure> _fieldValues = new List<ValueDescriptionStructure>();

        /// <summary>
        /// Values added before the first read of AcceptedValues end up in front of the values from
        /// GetValues.
        /// </summary>
        protected readonly List<ValueDescriptionStructure> AdditionalValues = new List<ValueDescriptionStructure>();

        private List<ValueDescriptionStructure> _values;

        private int? _count;

        private bool _acceptsAlphanumerical;

        private bool _acceptsNumerical;

        private bool _acceptsEmpty;


        protected RestrictionBase()
        {
        }

        /// <summary>
        /// Gets the accepted values for the real restriction (e.g. attribute code or data source)
        /// </summary>
        /// <returns>The accepted values for the real restriction</returns>
        protected abstract IEnumerable<ValueDescriptionStructure> GetValues();

        /// <summary>
        /// Gets the service caller
        /// </summary>
        protected CALVARENService ServiceCaller { get { return _serviceCaller; } }

        /// <summary>
        /// <see cref="IRestrictionBase.AcceptedValues"/>
        /// </summary>
        public IEnumerable<ValueDescriptionStructure> AcceptedValues
        {
            get
            {
                // Built once and cached; later changes to the source values are not picked up.
                if (_values == null)
                {
                    // Same list object, not a copy: AdditionalValues and the cache share one list,
                    // so values added afterwards, as from accepted fields, are also accepted.
                    _values = AdditionalValues;
                    _values.AddRange(GetValues());
                }
                return _values;
            }
        }

        /// <summary>
        /// <see cref="IRestrictionBase.Count"/>
        /// </summary>
        public virtual int Count { get { return AcceptedValues.Count(); } }

        /// <summary>
        /// <see cref="IRestrictionBase.Validate"/>
        /// </summary>
        public virtual bool Validate(string value)
        {
            // Exact, case-sensitive match; no trimming.
            return AcceptedValues.Any(v => v.Value == value);
        }

        /// <summary>
        /// <see cref="IRestrictionBase.AcceptedFields"/>
        /// </summary>
        public IEnumerable<AcceptedField> AcceptedFields { get { return _acceptedFields; } }

        public bool AcceptsAlphanumerical { get { return _acceptsAlphanumerical; } set { _acceptsAlphanumerical = value; } }

        public bool AcceptsNumerical { get { return _acceptsNumerical; } set { _acceptsNumerical = value; } }

        public bool AcceptsEmpty { get { return _acceptsEmpty; } set { _acceptsEmpty = value; } }

        /// <summary>
        /// <see cref="IRestrictionBase.AddAcceptedValue"/>
        /// </summary>
        public void AddAcceptedValue(int position, ValueDescriptionStructure acceptedValue)
        {
            // The position counts in AdditionalValues, which after the first read also holds the
            // GetValues values, so it can shift.
            AdditionalValues.Insert(position, acceptedValue);
        }

        /// <summary>
        /// <see cref="IRestrictionBase.AddAcceptedValues"/>
        /// </summary>
        public void AddAcceptedValues(int position, IEnumerable<ValueDescriptionStructure> acceptedValue)
        {
            AdditionalValues.InsertRange(position, acceptedValue);
        }

        /// <summary>
        /// <see cref="IRestrictionBase.AddAcceptedFields"/>
        /// </summary>
        public void AddAcceptedFields(IEnumerable<AcceptedField> acceptedFields)
        {
            _acceptedFields.AddRange(acceptedFields);
        }

        /// <summary>
        /// <see cref="IRestrictionBase.GetRandomAcceptedValue"/>
        /// </summary>
        public ValueDescriptionStructure GetRandomAcceptedValue()
        {
            // Before the first read the accepted values are built first, so GetValues is included;
            // the lookup throws if the list is empty.
            if (_values is null) {
                _ = AcceptedValues;
            } 
            return _values[Random.Next(_values.Count)];
        }

        /// <summary>
        /// Resfreshes the accepted values based on the previously added accepted fields (using a record's value)
        /// </summary>
        /// <param name="masterFile">The master file where values will be refreshed with values from accepted fields.</param>
        public void RefreshAcceptedValuesWithAcceptedFields(IMasterFileBase masterFile)
        {
            // Field values from the previous refresh are removed from the shared list before the
            // current ones are added.
            foreach (var old in _fieldValues)
                AdditionalValues.Remove(old);
            _fieldValues.Clear();
            foreach (var field in AcceptedFields)
            {
                if (field.MasterFile == masterFile.MasterFileName)
                {
                    // The field lies on this master file itself.
                    var value = masterFile.GetFieldValue(field.FieldName);
                    AddSingleAdditionalValue(value);
                } else if (masterFile is RelatedMasterFile mf)
                {
                    // The field lies on the parent of this related file.
                    if (field.MasterFile == mf.ParentMasterFile.MasterFileName)
                    {
                        var value = ((IMasterFileBase)mf.ParentMasterFile).GetFieldValue(field.FieldName);
                        AddSingleAdditionalValue(value);
                    } else
                    {
                        // Otherwise it is read from every sibling related file with that name;
                        // there may be none or several.
                        mf.ParentMasterFile.RelatedMasterFiles.Where(related => related.MasterFileName == field.MasterFile)
                            .Select(related => ((IMasterFileBase)related).GetFieldValue(field.FieldName))
                            .ToList().ForEach(AddSingleAdditionalValue);
                    }

                } else if (masterFile is MasterFile) 
                {
                    // A main master file can only refer to its own fields.
                    throw new Exception("AcceptField restriction from a parent MF towards a related MF is not supported yet...");
                }

            }
        }

        /// <summary>
        /// Adds a single value to the list of additional values.
        /// </summary>
        /// <remarks>
        /// Avoids adding null or empty values.
        /// </remarks>
        /// <param name="value">The value to be aded</param>
        private void AddSingleAdditionalValue(string value)
        {
            // Null and empty values are never added, so an empty field value never becomes
            // accepted through this path.
            if (!string.IsNullOrEmpty(value))
            {
                var added = new ValueDescriptionStructure(value);
                AdditionalValues.Add(added);
                _fieldValues.Add(added);
            }
        }
    }
}
