/*
 * Covers KBiEmpdo's session handling: login results, calls made before login, recovery after a
 * server restart, and use after Dispose. Server.Restart aborts the host and opens a new one on the
 * same port. The static in-memory database survives, so sessions and logins are lost while the
 * data stays.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
namespace KBiEmpdoBD.Tests
{
    public class SessionTests : IClassFixture<Server>
    {
        private readonly Server server;

        public SessionTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheServersError()
        {
            using (KBiEmpdo empdo = new KBiEmpdo())
            {
                empdo.Set_Appserver("localhost", server.Port);
                object data;
                string error;
                // A wrong password returns 1 with the server's message, and the same object can
                // still log in afterwards.
                Assert.Equal(1, empdo.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
                Assert.Equal("Usuario o clave incorrectos", error);
                Assert.Equal(0, empdo.ProgramLogin(new object[] { "ana", "clave1" }, out data, out error));
                // On success, data holds the user and the user's tipo.
                Assert.Equal(new object[] { "ana", "U" }, data);
            }
        }

        [Fact]
        public void CallWithoutLoginRaisesTheServersFaultAsComException()
        {
            using (KBiEmpdo empdo = new KBiEmpdo())
            {
                empdo.Set_Appserver("localhost", server.Port);
                // The server's fault reaches the caller as a COMException with the same message.
                COMException exc = Assert.Throws<COMException>(() => empdo.BuscarFechaServidor());
                Assert.Equal("No hay una sesión iniciada: ejecute ProgramLogin primero", exc.Message);
            }
        }

        [Fact]
        public void RetryingMembersReplayTheLoginAfterAServerRestart()
        {
            using (KBiEmpdo empdo = server.Connect())
            {
                Midas.IAppServer appServer = empdo;
                object parameters = 3, owner = null, rows;
                string error;
                int count;

                // A timed-out EjecutarSQL or AS_ApplyUpdates reconnects but is not sent again.
                server.Restart();
                // The first call after the restart fails with COMException. The zero count read
                // next shows that the insert was not sent again, while that next call works on a
                // replayed login.
                Assert.Throws<COMException>(() => empdo.EjecutarSQL(new object[] { "INSERT INTO salidas VALUES ('ana', 'TST61', '')" }, out rows, out error));
                Assert.Equal(0, empdo.EjecutarSQL(new object[] { "SELECT count(*) FROM salidas WHERE programa = ?", "TST61" }, out rows, out error));
                Assert.Equal(new object[] { new object[] { 0L } }, rows);

                server.Restart();
                // This first call after a restart succeeds, so AS_GetRecords is retried once the
                // login is replayed. Code 3 is Marta Diaz.
                rows = appServer.AS_GetRecords("empleados", -1, out count, 0, "SELECT nombre FROM empleados WHERE codigo = ?", ref parameters, ref owner);
                Assert.Equal(new object[] { new object[] { "Marta Diaz" } }, rows);

                server.Restart();
                object delta = new object[] { new object[] { 61, "Olga Paz", "Tesorera" } };
                // AS_ApplyUpdates fails, and the null row lookup that follows shows that code 61
                // was never inserted.
                Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("empleados", delta, 0, out count, ref owner));
                Assert.Null(appServer.AS_RowRequest("empleados", 61, 0, ref owner));

                server.Restart();
                parameters = new object[] { 61 };
                // AS_Execute also fails on its first call after a restart.
                Assert.Throws<COMException>(() => appServer.AS_Execute("empleados", "DELETE FROM empleados WHERE codigo = ?", ref parameters, ref owner));
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KBiEmpdo empdo = server.Connect();
            empdo.Dispose();
            // After Dispose, any call fails with COMException.
            Assert.Throws<COMException>(() => empdo.BuscarFechaServidor());
        }
    }
}
