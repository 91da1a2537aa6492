using System;

namespace CALVAREN.Service.Base.Types.OtherStructures
{
    public class DataSetSerialized
    {
        private string _Data;

        public DataSetSerialized(byte[] data, bool compress )
        {
            //encode & compress
            Data = Convert.ToBase64String(data);

            // Compression runs on the Base64 text, not the raw bytes, so readers must decompress
            // before decoding Base64.
            if (compress)
                Data = CompressionHelper.Compress(Data);
        }

        public string Data
        {
            get { return _Data; } 
            set { _Data = value; }
        }

        
    }
}
