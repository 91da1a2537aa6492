using System.Collections.Generic;
using CALVAREN.Common;
using CALVAREN.Definition.Structures;

namespace CALVAREN.Reader
{
    /// <summary>
    /// Reads a set of CSV files (file name and content) of one master file.
    /// </summary>
    [Implement("CALVAREN.Reader.Implementation.CsvReader", "CALVAREN.Reader")]
    public interface ICsvReader
    {
        List<IMasterFile> Read(KeyValuePair<string, string>[] fileNameAndContent);
    }
}
