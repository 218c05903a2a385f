// Does a COM client's part: Client.exe host port user password
using System;
using KBiEmpdoBD;
namespace Client
{
    static class Program
    {
        static int Main(string[] args)
        {
            using (KBiEmpdo empdo = new KBiEmpdo())
            {
                // Set_Appserver has to come before ProgramLogin, as in Server.Connect; args[0] and
                // args[1] are the host and port.
                empdo.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                // A nonzero result means the login was refused and error holds the server's
                // reason; the calls below fault without a logged-in session.
                if (empdo.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) != 0)
                {
                    Console.WriteLine("Login failed: " + error);
                    return 1;
                }
                Console.WriteLine("Server date: " + empdo.BuscarFechaServidor());
                Midas.IAppServer appServer = empdo;
                string providers = (string)appServer.AS_GetProviderNames();
                Console.WriteLine("Providers: " + providers);
                // The server returns the names comma-separated and ordered by name, so this picks
                // the first; an empty list gives an empty name.
                string provider = providers.Split(',')[0];
                object parameters = DBNull.Value, owner = null;
                int count;
                // A Count of -1 asks for every row, and the empty CommandText makes the server
                // read the provider's whole table; each row is an object[].
                object[] rows = (object[])appServer.AS_GetRecords(provider, -1, out count, 0, "", ref parameters, ref owner);
                Console.WriteLine(count + " rows of " + provider + ":");
                foreach (object[] row in rows)
                {
                    Console.WriteLine("  " + string.Join(" | ", row));
                }
            }
            return 0;
        }
    }
}
