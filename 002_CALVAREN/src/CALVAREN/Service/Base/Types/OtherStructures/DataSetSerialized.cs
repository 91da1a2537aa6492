/*
 * Turns a byte array into one Base64 string held in Data, which is the only member serialized. If
 * asked, that string is then passed through CompressionHelper.Compress.
 */
using System;
using System.Runtime.Serialization;

namespace CALVAREN.Service.Base.Types.OtherStructures
{
    [DataContract(Namespace = "http://services.agresso.com/CALVARENService/CALVARENService")]
    public class DataSetSerialized
    {
        private string _Data;

        public DataSetSerialized(byte[] data, bool compress )
        {
            //encode & compress
            Data = Convert.ToBase64String(data);

            // Compression works on the Base64 text, so a reader must undo it before decoding the
            // Base64.
            if (compress)
                Data = CompressionHelper.Compress(Data);
        }

        [DataMember]
        public string Data
        {
            get { return _Data; } 
            set { _Data = value; }
        }

        
    }
}
