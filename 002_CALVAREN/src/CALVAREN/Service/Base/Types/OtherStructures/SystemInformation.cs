namespace CALVAREN.Service.Base.Types.OtherStructures
{
    public sealed class SystemInformation
    {
        private int _DataBaseProvider;
        private string _LicenceRequestCode;
        private string _InstalledAgressoVersion;


        /// <summary>
        /// An int code with no range check; its meaning is decided by whoever fills it, and it
        /// reads 0 until set.
        /// </summary>
        public int DataBaseProvider
        {
            get { return _DataBaseProvider; }
            set { _DataBaseProvider = value; }
        }

        public string LicenceRequestCode
        {
            get { return _LicenceRequestCode; }
            set { _LicenceRequestCode = value; }
        }

        public string InstalledAgressoVersion
        {
            get { return _InstalledAgressoVersion; }
            set { _InstalledAgressoVersion = value; }
        }
    }
}
