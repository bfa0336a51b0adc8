using System;
using Newtonsoft.Json;

namespace Cyvitro.Example
{
    /// <summary>
    /// Writes the login request for the email and password on the command line, then reads the
    /// account reply (JSON) from standard input and prints what it holds.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: CyvitroExample.exe EMAIL PASSWORD < reply.json");
                return 2;
            }

            User user = new User { email = args[0], password = args[1] };
            Console.WriteLine("request: " + JsonConvert.SerializeObject(user));

            Account account = JsonConvert.DeserializeObject<Account>(Console.In.ReadToEnd());
            Console.WriteLine("success: " + account.success);
            Console.WriteLine("access_token: " + account.access_token);
            if (account.data == null)
            {
                Console.WriteLine("the reply carries no data");
            }
            else
            {
                Console.WriteLine("uid: " + account.data.uid);
                Console.WriteLine("plan: " + account.data.plan);
                Console.WriteLine("amount: " + account.data.amount);
            }
            return 0;
        }
    }
}
