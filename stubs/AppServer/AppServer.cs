// Stand-in for the application server behind IKBiEmpdoWCF, which can't be had: it answers each
// operation from an in-memory SQLite database made from AppServer.sql. Not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KBiEmpdoBD.ServiceReference;
using Mono.Data.Sqlite;
namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Hosts AppService at net.tcp://localhost:{port}/IKBiEmpdoWCF. The database is made at
        /// the first start and outlives a restart of the host, as a real server's would.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ServiceHost Start(int port)
        {
            if (AppService.Db == null)
            {
                AppService.Db = new SqliteConnection("Data Source=:memory:");
                AppService.Db.Open();
                using (StreamReader script = new StreamReader(typeof(Program).Assembly.GetManifestResourceStream("AppServer.sql")))
                {
                    new SqliteCommand(script.ReadToEnd(), AppService.Db).ExecuteNonQuery();
                }
            }
            ServiceHost host = new ServiceHost(typeof(AppService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKBiEmpdoWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKBiEmpdoWCF");
            KnownTypesBehavior.Apply(endpoint);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8733;
            Start(port);
            Console.WriteLine("AppServer stand-in listening on net.tcp://localhost:" + port + "/IKBiEmpdoWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKBiEmpdoWCF
    {
        internal static SqliteConnection Db;
        private static readonly object[] None = new object[0];
        private string user;
        private string company;

        /// <summary>
        /// Runs sql with args as positional parameters and returns at most max rows (all when max
        /// is negative), each an object[] with null for NULL. An SQL error becomes a fault.
        /// </summary>
        private static object[] Query(string sql, object[] args, int max = -1)
        {
            lock (Db)
            using (SqliteCommand command = new SqliteCommand(sql, Db))
            {
                foreach (object arg in args)
                {
                    command.Parameters.Add(new SqliteParameter { Value = arg ?? DBNull.Value });
                }
                try
                {
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        List<object> rows = new List<object>();
                        while ((max < 0 || rows.Count < max) && reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row.Select(value => value is DBNull ? null : value).ToArray());
                        }
                        return rows.ToArray();
                    }
                }
                catch (SqliteException exc)
                {
                    throw new FaultException(exc.Message);
                }
            }
        }

        private static object First(object[] rows)
        {
            return rows.Length == 0 ? null : ((object[])rows[0])[0];
        }

        private void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("No hay una sesión iniciada: ejecute ProgramLogin primero");
            }
        }

        private static string Table(string provider)
        {
            if (First(Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name = ?", new object[] { provider })) == null)
            {
                throw new FaultException("Proveedor desconocido: " + provider);
            }
            return "\"" + provider + "\"";
        }

        private static object[] Columns(string provider)
        {
            return Query("PRAGMA table_info(" + Table(provider) + ")", None).Select(row => ((object[])row)[1]).ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] rows = Query("SELECT usuario, tipo FROM usuarios WHERE usuario = ? AND clave = ?", pDataIN);
            if (rows.Length == 0)
            {
                pDataOUT = null;
                pStError = "Usuario o clave incorrectos";
                return 1;
            }
            pDataOUT = (object[])rows[0];
            pStError = "";
            user = (string)pDataOUT[0];
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            try
            {
                pDataOUT = Query((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pStError = "";
                return 0;
            }
            catch (FaultException exc)
            {
                pDataOUT = null;
                pStError = exc.Message;
                return 1;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Query("INSERT INTO salidas VALUES (?, ?, ?)", new object[] { user, pStCodProg, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(code => First(Query("SELECT ruta FROM programas WHERE codigo = ?", new object[] { code })) ?? "").ToArray();
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return Convert.ToInt32(First(Query("INSERT INTO rmt (usuario, empresa, datos) VALUES (?, ?, ?); SELECT last_insert_rowid()",
                new object[] { user, company, string.Join("|", pDataIN) })));
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return string.Join(",", Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", None).Select(row => ((object[])row)[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            object[] rows = Query(CommandText == "" ? "SELECT * FROM " + Table(ProviderName) : CommandText, Params ?? None, Count);
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            string table = Table(ProviderName);
            List<object> errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                try
                {
                    Query("INSERT INTO " + table + " VALUES (" + string.Join(", ", row.Select(value => "?")) + ")", row);
                }
                catch (FaultException exc)
                {
                    errors.Add(exc.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return Columns(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            object[] rows = Query("SELECT * FROM " + Table(ProviderName) + " WHERE \"" + Columns(ProviderName)[0] + "\" = ?", new object[] { Row });
            return rows.Length == 0 ? null : rows[0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Query(CommandText, Params as object[] ?? new object[] { Params });
        }
    }
}
