using System.Runtime.Serialization;

namespace CALVAREN.Service.Base.Types.OtherStructures
{
    [DataContract(Namespace = "http://services.agresso.com/CALVARENService/CALVARENService")]
    public sealed class SystemInformation
    {
        private int _DataBaseProvider;
        private string _LicenceRequestCode;
        private string _InstalledAgressoVersion;


        /// <summary>
        /// An int code with no range check; its meaning is decided by whoever fills it, and it
        /// reads 0 until set.
        /// </summary>
        [DataMember]
        public int DataBaseProvider
        {
            get { return _DataBaseProvider; }
            set { _DataBaseProvider = value; }
        }

        [DataMember]
        public string LicenceRequestCode
        {
            get { return _LicenceRequestCode; }
            set { _LicenceRequestCode = value; }
        }

        [DataMember]
        public string InstalledAgressoVersion
        {
            get { return _InstalledAgressoVersion; }
            set { _InstalledAgressoVersion = value; }
        }

        // What the desktop checks before it loads anything: the server's .NET release key, the
        // version of the service and of the plug-in (MLL), and the oldest client version it serves.
        [DataMember]
        public int NetFrameworkVersionKey { get; set; }

        [DataMember]
        public string AgressoVersion { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string MinimumCompatibleVersion { get; set; }
    }
}
