using System;
using Xunit;
namespace KBiEmpdoBD.Tests
{
    /// <summary>The older members of IKBiEmpdo, called on a logged-in KBiEmpdo.</summary>
    public class EmpdoTests : IClassFixture<Server>, IDisposable
    {
        private readonly IKBiEmpdo empdo;

        public EmpdoTests(Server server)
        {
            empdo = server.Connect();
        }

        public void Dispose()
        {
            ((KBiEmpdo)empdo).Dispose();
        }

        /// <summary>
        /// The SQL goes first and its positional values follow. The helper asserts success and
        /// returns the rows, each an object[].
        /// </summary>
        private object[] Rows(params object[] sqlAndValues)
        {
            object rows;
            string error;
            Assert.Equal(0, empdo.EjecutarSQL(sqlAndValues, out rows, out error));
            return (object[])rows;
        }

        [Fact]
        public void EjecutarSQLReturnsRowsOrTheSqlError()
        {
            Assert.Equal(new object[] { new object[] { "Pedro Ruiz", "Contador" } }, Rows("SELECT nombre, cargo FROM empleados WHERE codigo = ?", 2));
            object rows;
            string error;
            // A bad query does not throw here: it returns 1 and puts the SQLite message in error.
            Assert.Equal(1, empdo.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out rows, out error));
            Assert.Contains("no such table", error);
        }

        [Fact]
        public void GenericEchoesTheDataAndSendsDBNullAsEmptyString()
        {
            object data;
            Assert.Equal(2, empdo.Generic(new object[] { "a", 7 }, out data));
            Assert.Equal(new object[] { "a", 7 }, data);
            // DBNull is sent as a one-element array holding an empty string, so the count is 1.
            Assert.Equal(1, empdo.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // The server runs on this machine, so its clock should agree with the local one to
            // within a minute.
            Assert.InRange(empdo.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheExitOfTheSessionsUser()
        {
            empdo.ActualizarSalidas("TST99");
            // The server records the session's user, ana, which the call never passes.
            Assert.Equal(new object[] { new object[] { "ana" } }, Rows("SELECT usuario FROM salidas WHERE programa = ?", "TST99"));
        }

        [Fact]
        public void GenerarRMTStoresTheValuesWithTheAssignedCompany()
        {
            empdo.AsignaEmpresa(new object[] { "77" });
            // GenerarRMT stores the values joined with "|" along with the company that
            // AsignaEmpresa set for this session, and returns the new row id.
            int id = empdo.GenerarRMT(new object[] { "ALTA", 5 });
            Assert.Equal(new object[] { new object[] { "ana", "77", "ALTA|5" } }, Rows("SELECT usuario, empresa, datos FROM rmt WHERE id = ?", id));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathPerProgram()
        {
            object paths;
            empdo.BuscarPathProgramaArreglo(new object[] { "PER02", "XX00" }, "", "U", "ana", out paths);
            // An unknown program code gives an empty path, not an error.
            Assert.Equal(new object[] { @"C:\Kactus\Personal.exe", "" }, paths);
        }
    }
}
