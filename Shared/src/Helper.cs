using System.Security.Cryptography;
using System.Text;

namespace Shared
{
    public class Helper
    {
        /// <summary>
        /// 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(input)))
                hash.Append(b.ToString("x2"));
            return hash.ToString();
        }
    }

    public class Config
    {
        private static Config instance = new Config();

        public static Config Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The client's version, sent with a registration for the server's version check.
        /// </summary>
        public uint Version
        {
            get { return 1; }
        }
    }
}
