using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;
namespace KBiEmpdoBD.Tests
{
    /// <summary>The application-server stand-in, in this process on a free loopback port.</summary>
    public class Server : IDisposable
    {
        public readonly string Port;
        private ServiceHost host;

        public Server()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = AppServer.Program.Start(int.Parse(Port));
        }

        /// <summary>Drops every session, as a restart of the server does.</summary>
        public void Restart()
        {
            host.Abort();
            host = AppServer.Program.Start(int.Parse(Port));
        }

        /// <summary>Joins a client as a COM client does: Set_Appserver, then ProgramLogin.</summary>
        public KBiEmpdo Connect()
        {
            KBiEmpdo empdo = new KBiEmpdo();
            empdo.Set_Appserver("localhost", Port);
            object data;
            string error;
            Assert.Equal(0, empdo.ProgramLogin(new object[] { "ana", "clave1" }, out data, out error));
            return empdo;
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
