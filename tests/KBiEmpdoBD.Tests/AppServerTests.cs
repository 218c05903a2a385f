using System;
using Xunit;
namespace KBiEmpdoBD.Tests
{
    /// <summary>The members of Midas.IAppServer, called on a logged-in KBiEmpdo.</summary>
    public class AppServerTests : IClassFixture<Server>, IDisposable
    {
        private readonly KBiEmpdo empdo;
        private readonly Midas.IAppServer appServer;
        /// <summary>
        /// This is passed by ref to each call; it starts null and no test checks it.
        /// </summary>
        private object owner;

        public AppServerTests(Server server)
        {
            empdo = server.Connect();
            appServer = empdo;
        }

        public void Dispose()
        {
            empdo.Dispose();
        }

        [Fact]
        public void GetRecordsWrapsASingleParamAndResetsParams()
        {
            // A single non-array parameter is wrapped into a one-element array. After the call,
            // the ref parameters come back as an empty string.
            object parameters = 1;
            int count;
            // With codigo > 1 and a Count of 2, the result is codes 2 and 3 only, so the limit
            // holds even when codes 41, 42 or 51 already exist.
            object rows = appServer.AS_GetRecords("empleados", 2, out count, 0, "SELECT nombre FROM empleados WHERE codigo > ? ORDER BY codigo", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { "Pedro Ruiz" }, new object[] { "Marta Diaz" } }, rows);
            Assert.Equal(2, count);
            Assert.Equal("", parameters);

            // DBNull as parameters reaches the server as one empty string, which the SELECT ? echo
            // shows.
            parameters = DBNull.Value;
            rows = appServer.AS_GetRecords("empleados", -1, out count, 0, "SELECT ? AS valor", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { "" } }, rows);
        }

        [Fact]
        public void ApplyUpdatesInsertsRowsAndReturnsDBNullOrTheErrors()
        {
            object delta = new object[] { new object[] { 41, "Rosa Vega", "Auditora" }, new object[] { 42, "Luis Mora", "Cajero" } };
            int errors;
            // The server returns null when every insert succeeds, but the caller sees DBNull.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("empleados", delta, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // SQLite hands integers back as long, hence 42L. AS_RowRequest matches on the first
            // column, codigo.
            Assert.Equal(new object[] { 42L, "Luis Mora", "Cajero" }, appServer.AS_RowRequest("empleados", 42, 0, ref owner));

            // Code 41 now exists, so this insert breaks the unique constraint. The server catches
            // each row's fault and returns its message.
            object result = appServer.AS_ApplyUpdates("empleados", new object[] { new object[] { 41, "Otra", "Otra" } }, 0, out errors, ref owner);
            Assert.Equal(1, errors);
            Assert.Contains("UNIQUE", (string)((object[])result)[0]);
        }

        [Fact]
        public void ExecuteRunsTheCommandWithItsParams()
        {
            object parameters = new object[] { 51, "Ines Soto", "Jefa" };
            appServer.AS_Execute("empleados", "INSERT INTO empleados VALUES (?, ?, ?)", ref parameters, ref owner);
            Assert.Equal(new object[] { 51L, "Ines Soto", "Jefa" }, appServer.AS_RowRequest("empleados", 51, 0, ref owner));
        }

        [Fact]
        public void ProviderNamesAndParamsComeFromTheServer()
        {
            Assert.Equal("empleados,programas,rmt,salidas,usuarios", appServer.AS_GetProviderNames());
            // The column names come back in table order.
            Assert.Equal(new object[] { "codigo", "nombre", "cargo" }, appServer.AS_GetParams("empleados", ref owner));
        }

        [Fact]
        public void DataRequestSendsDBNullAsEmptyStringAndRejectsANonArray()
        {
            Assert.Equal(new object[] { 8, "x" }, appServer.AS_DataRequest("empleados", new object[] { 8, "x" }));
            Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("empleados", DBNull.Value));
            // A plain string is not an array, and it ends in InvalidCastException rather than a
            // COMException.
            Assert.Throws<InvalidCastException>(() => appServer.AS_DataRequest("empleados", "x"));
        }
    }
}
