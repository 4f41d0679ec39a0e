// Stand-in for the platform's MTOM file SOAP service proxy: the size of a file on this machine; nothing goes
// over a network.
using System.IO;

namespace Welbeza.WebServices.ALMTOMWS
{
    /// <summary>File service proxy.</summary>
    public class ALMTOMService
    {
        /// <summary>Address the caller set; kept, not used.</summary>
        public string Url { get; set; }

        /// <summary>Size of the file in bytes.</summary>
        public long GetFileSize(string FilePath)
        {
            return new FileInfo(FilePath).Length;
        }
    }
}
