/*
 * Plain data classes for a credential pair and an account reply; with no attributes,
 * Newtonsoft.Json maps their lowercase property names directly to JSON keys.
 */
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Cyvitro
{
    public class User
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    public class Account
    {
        public bool success { get; set; }
        public string access_token { get; set; }
        /// <summary>
        /// Stays null after deserializing a reply that has no data object.
        /// </summary>
        public Info data { get; set; }

        public class Info
        {
            public string uid { get; set; }
            public string plan { get; set; }
            public int amount { get; set; }
        }
    }
}
