namespace CALVAREN.Internal.Implementation.Restriction.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.CommonStructures;
    using Common.Helpers;
    using Common.Interface;
    using Common.Interface.Structures;
    using Common.Interface.Structures.Restriction;
    
    /// <summary>
    /// Base for every restriction; a subclass supplies only GetValues, and this class merges that
    /// result after the manually added values and caches the merge on first read.
    /// </summary>
    internal abstract class RestrictionBase : IRestrictionBase
    {
        private static IConnection _serviceCaller;
        private readonly List<AcceptedField> _acceptedFields = new List<AcceptedField>();
        private readonly List<ValueDescriptionStructure> _fieldValues = new List<ValueDescriptionStructure>();
        protected readonly List<ValueDescriptionStructure> AdditionalValues = new List<ValueDescriptionStructure>();
        private List<ValueDescriptionStructure> _values;
        private int? _count;
        
        protected RestrictionBase()
        {
        }

        /// <summary>
        /// Shared by all restrictions and seeded from the clock, so random picks differ between
        /// runs and cannot be repeated.
        /// </summary>
        private static readonly Random Random = new Random((int)DateTime.Now.Ticks);

        protected internal static IConnection ServiceCaller
        {
            // Resolved lazily on first use and then kept for the life of the process by every
            // restriction.
            get { return _serviceCaller ?? (_serviceCaller = ServiceLocator.Resolve<IConnection>()); }
        }

        /// <summary>
        /// Gets the accepted values.
        /// </summary>
        public IEnumerable<ValueDescriptionStructure> AcceptedValues
        {
            get
            {
                if (_values == null)
                {
                    // The cache is the same list instance as AdditionalValues, so after the first
                    // read, values added through AddAcceptedValue or AddSingleAdditionalValue also
                    // show up in AcceptedValues.
                    _values = AdditionalValues;
                    // GetValues runs only once per instance; a later change in its source is not
                    // picked up, because _values is never reset.
                    _values.AddRange(GetValues());
                }
                return _values;
            }
        }

        /// <summary>
        /// Gets the number of accepted values.
        /// </summary>
        public virtual int Count
        {
            // Reading Count triggers the first load and the GetValues call if nothing has read
            // AcceptedValues yet.
            get { return AcceptedValues.Count(); }
        }

        /// <summary>
        /// Validates the specified value number (if it is one of the accepted). Must be numeric.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>True or false if it is valid value or not.</returns>
        public virtual bool Validate(string value)
        {
            // Exact, case-sensitive comparison on Code; descriptions play no part.
            return AcceptedValues.Any(v => v.Code == value);
        }

        public IEnumerable<AcceptedField> AcceptedFields
        {
            get { return _acceptedFields; }
        }

        public bool AcceptsAlphanumerical { get; set; }

        public bool AcceptsNumerical { get; set; }

        public bool AcceptsEmpty { get; set; }

        /// <summary>
        /// Adds the accepted value with specifying the position in the list.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="acceptedValue">The accepted value.</param>
        public void AddAcceptedValue(int position, ValueDescriptionStructure acceptedValue)
        {
            // The position must lie between 0 and the current count of added values, otherwise
            // List.Insert throws ArgumentOutOfRangeException.
            AdditionalValues.Insert(position, acceptedValue);
        }

        /// <summary>
        /// Bulk Adds the accepted values with specifying the position in the list.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="acceptedValue">The accepted value.</param>
        public void AddAcceptedValues(int position, IEnumerable<ValueDescriptionStructure> acceptedValue)
        {
            AdditionalValues.InsertRange(position, acceptedValue);
        }

        /// <summary>
        /// Adds the accepted fields.
        /// </summary>
        /// <param name="acceptedFields">The accepted fields.</param>
        public void AddAcceptedFields(IEnumerable<AcceptedField> acceptedFields)
        {
            _acceptedFields.AddRange(acceptedFields);
        }
        
        /// <summary>
        /// Get a random accepted value from the list.
        /// This method is intended to be used only for testing purpose.
        /// </summary>
        public ValueDescriptionStructure GetRandomAcceptedValue()
        {
            // Before the first load the accepted values are loaded first, so GetValues is included.
            // An empty list makes the index access throw, because Random.Next(0) returns 0.
            var values = (List<ValueDescriptionStructure>)AcceptedValues;
            return values[Random.Next(values.Count)];
        }

        /// <summary>
        /// Refreshes the accepted values with accepted fields.
        /// This is needed when different fields should be accepted.
        /// This method should be called only at runtime.
        /// </summary>
        /// <param name="masterFile">The master file.</param>
        public void RefreshAcceptedValuesWithAcceptedFields(IMasterFileBase masterFile)
        {
            // Values added by a previous call are removed first, then each matching field value is
            // appended to AdditionalValues.
            foreach(ValueDescriptionStructure previous in _fieldValues)
            {
                AdditionalValues.Remove(previous);
            }
            _fieldValues.Clear();
            foreach(AcceptedField field in AcceptedFields)
            {
                if(field.MasterFile == masterFile.MasterFileName)
                {
                    string value = masterFile.GetFieldValue(field.FieldName);
                    AddSingleAdditionalValue(value);
                }
                else
                {
                    var relatedMasterFile = masterFile as RelatedMasterFile;
                    if(relatedMasterFile != null)
                    {
                        if(field.MasterFile == relatedMasterFile.ParentMasterFile.MasterFileName)
                        {
                            string value = relatedMasterFile.ParentMasterFile.GetFieldValue(field.FieldName);
                            AddSingleAdditionalValue(value);
                        }
                        else
                        {
                            relatedMasterFile.ParentMasterFile.RelatedMasterFiles
                                .Where(mf => mf.MasterFileName == field.MasterFile)
                                .Select(mf => mf.GetFieldValue(field.FieldName))
                                .ToList()
                                .ForEach(AddSingleAdditionalValue);
                        }
                    }
                    // This check runs after the related-file branch, so for a MasterFile a field
                    // naming another file always throws, while fields naming the same file have
                    // already been handled above.
                    if(masterFile is MasterFile)
                        throw new Exception("Can not use 'AcceptedField' with a 'MasterFile'. This is only supported for 'RelatedMasterFiles'.");
                }
            }
        }

        private void AddSingleAdditionalValue(string value)
        {
            // Null and empty field values are skipped so that a blank field does not become an
            // accepted code.
            if(!string.IsNullOrEmpty(value))
            {
                var fieldValue = new ValueDescriptionStructure(value);
                _fieldValues.Add(fieldValue);
                AdditionalValues.Add(fieldValue);
            }
        }

        /// <summary>
        /// Called at most once, on the first read of AcceptedValues; the result is appended after
        /// any added values.
        /// </summary>
        protected abstract IEnumerable<ValueDescriptionStructure> GetValues();
    }
}
