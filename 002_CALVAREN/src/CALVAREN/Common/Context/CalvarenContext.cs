/*
 * Holds process-wide settings and cached lookup data in static fields, so every caller in the
 * process shares the same values and collections. Each collection starts empty and has a setter
 * that can replace it wholesale, except SystemSetupValues, which is a single read-only instance
 * whose contents change in place. The database provider and installed version start as null until
 * something assigns them. SystemSetupCode and CompanyLanguage must be assigned before they are
 * read, because their getters throw a PopupException while they are unset or empty.
 */
using Agresso.Interface.CommonExtension;
using CALVAREN.Common.CommonStructures;
using CALVAREN.Common.Context.Matrix;
using CALVAREN.Common.Context.Structure;
using CALVAREN.Common.Exceptions.Types;
using CALVAREN.Common.Settings;
using ParameterStructure = CALVAREN.Common.CommonStructures.ParameterStructure;
using System;
using CALVAREN.Service;

namespace CALVAREN.Common.Context
{
    public sealed class CalvarenContext
    {
        /// <summary>
        /// Public mutable flag shared by the whole process; nothing in this class reads or writes
        /// it, so its value depends entirely on outside callers.
        /// </summary>
        public static bool Connected;
        /// <summary>
        /// Null until the SystemSetupCode setter runs; while it is null or empty the getter throws
        /// instead of returning it.
        /// </summary>
        private static string _systemSetupCode;
        private static string _companyLanguage;

        #region Cached Dictionaries

        /// <summary>
        /// Stays null until the DataBaseProvider setter assigns it; the getter returns whatever is
        /// stored, including null.
        /// </summary>
        private static DbProvider _dataBaseProvider;

        private static System.Collections.Generic.IDictionary<int, string> _titles =
            new System.Collections.Generic.Dictionary<int, string>();

        private static System.Collections.Generic.IDictionary<string, System.Collections.Generic.List<ValueDescriptionStructure>> _systemValues =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ValueDescriptionStructure>>();

        private static System.Collections.Generic.IDictionary<string, ParameterStructure> _parameters =
            new System.Collections.Generic.Dictionary<string, ParameterStructure>();

        private static System.Collections.Generic.IDictionary<string, FlexiGroupContextStructure> _flexiFields =
            new System.Collections.Generic.Dictionary<string, FlexiGroupContextStructure>();

        private static System.Collections.Generic.IDictionary<string, AttributeStructure> _attributeDefinitions =
            new System.Collections.Generic.Dictionary<string, AttributeStructure>();

        /// <summary>
        /// Readonly with a getter only, so this one instance lasts for the life of the process and
        /// callers can change its contents but never swap it out.
        /// </summary>
        private static readonly SystemSetupValues _systemSetupValues = new SystemSetupValues();

        private static System.Collections.Generic.IDictionary<string, AssetAttributeStructure> _assetAttributes =
            new System.Collections.Generic.Dictionary<string, AssetAttributeStructure>();

        private static PersonnelEmploymentDictionary _personnelEmployments =
            new PersonnelEmploymentDictionary();

        /// <summary>
        /// The MatrixValueDictionary type loads a matrix definition from the service when
        /// AddValuesFromService is called for a key.
        /// </summary>
        private static MatrixValueDictionary _matrixValues =
            new MatrixValueDictionary();

        private static DocArchiveDefinitionDictionary _documentArchive =
          new DocArchiveDefinitionDictionary();

        private static System.Collections.Generic.List<AssetGroupStructure> _assetGroupDefinitions =
            new System.Collections.Generic.List<AssetGroupStructure>();

        #endregion Cached Dictionaries

        public static DbProvider DataBaseProvider
        {
            get
            {
                return _dataBaseProvider;
            }
            // Assigning here replaces the provider for every caller in the process at once.
            set => _dataBaseProvider = value;
        }

        public static System.Collections.Generic.IDictionary<int, string> Titles
        {
            get { return _titles; }
            // The setter swaps the reference itself, so code that kept the old dictionary keeps
            // seeing the old contents; the same holds for each collection setter below.
            set { _titles = value; }
        }

        public static System.Collections.Generic.IDictionary<string, System.Collections.Generic.List<ValueDescriptionStructure>> SystemValues
        {
            get { return _systemValues; }
            set { _systemValues = value; }
        }

        public static System.Collections.Generic.IDictionary<string, ParameterStructure> Parameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value;
            }
        }

        public static System.Collections.Generic.IDictionary<string, FlexiGroupContextStructure> FlexiFields
        {
            get { return _flexiFields; }
            set { _flexiFields = value; }
        }

        public static System.Collections.Generic.IDictionary<string, AttributeStructure> AttributeDefinitions
        {
            get { return _attributeDefinitions; }
            set { _attributeDefinitions = value; }
        }

        public static SystemSetupValues SystemSetupValues
        {
            get { return _systemSetupValues; }
        }

        public static System.Collections.Generic.IDictionary<string, AssetAttributeStructure> AssetAttributes
        {
            get { return _assetAttributes; }
            set { _assetAttributes = value; }
        }

        public static PersonnelEmploymentDictionary PersonnelEmployments
        {
            get { return _personnelEmployments; }
            set { _personnelEmployments = value; }
        }

        public static MatrixValueDictionary MatrixValues
        {
            get { return _matrixValues; }
            set { _matrixValues = value; }
        }

        public static DocArchiveDefinitionDictionary DocumentArchive
        {
            get { return _documentArchive; }
            set { _documentArchive = value; }
        }

        public static System.Collections.Generic.List<AssetGroupStructure> AssetGroupDefinitions
        {
            get { return _assetGroupDefinitions; }
            set { _assetGroupDefinitions = value; }
        }

        public static Version CalvarenVersion
        {
            get
            {
                // The version is parsed from a fixed four-part string and a new Version object is
                // built on every read.
                return new Version("7.0.2.25070");
            }
        }

        /// <summary>
        /// Null until the setter below runs; unlike SystemSetupCode, reading it while unset returns
        /// null instead of throwing.
        /// </summary>
        private static Version _installedAgressoVersion;

        public static Version InstalledAgressoVersion
        {
            get
            {
                return _installedAgressoVersion;
            }
            set
            {
                _installedAgressoVersion = value;
            }
        }

        public static string SystemSetupCode
        {
            get
            {
                // IsNullOrEmpty makes an empty string count as unset, so assigning "" still makes
                // the next read throw.
                if (string.IsNullOrEmpty(_systemSetupCode))
                    throw new PopupException("SystemSetupCode not set", false);

                return _systemSetupCode;
            }
            set
            {
                _systemSetupCode = value;
            }
        }

        public static string CompanyLanguage
        {
            get
            {
                // Same guard as SystemSetupCode: a null or empty language makes the read throw a
                // PopupException instead of returning a blank value.
                if (string.IsNullOrEmpty(_companyLanguage))
                    throw new PopupException("CompanyLanguage not set", false);

                return _companyLanguage;
            }
            set
            {
                _companyLanguage = value;
            }
        }

    }
}
