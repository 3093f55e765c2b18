// Stand-in for the vendor's CrypKey licensing library, which no registry serves: only the members
// that src/ProcessVizLicense.cs calls. It stands in for a licence server, so it never authorizes.
using System.IO;

namespace CrypKey
{
    public class CrypKeyNET2
    {
        // 0 when the licence file exists, a non-zero error code when it does not.
        public int InitCrypKey(string file, string publicKey, string productVersion, int flags, int timeout)
        {
            return File.Exists(file) ? 0 : 1;
        }

        // Always refuses (0 would mean authorized).
        public int GetAuthorization2(int option)
        {
            return 1;
        }
    }
}
