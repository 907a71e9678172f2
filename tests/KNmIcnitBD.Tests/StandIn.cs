using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmIcnitBD;

// Mono's configuration reading, which every ServiceHost and channel does, is not thread-safe,
// so the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KNmIcnitBD.Tests
{
    /// <summary>
    /// The stand-in server opened on a free loopback port, and a KNmIcnit connected to it as the
    /// desktop application connects it.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string Service = "KNmIcnitWCF";
        public readonly string Server;
        ServiceHost Host;
        public readonly KNmIcnit App = new KNmIcnit();

        public StandIn()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Server = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = AppServer.Program.Open(Server, Service);
            ((IKNmIcnit)App).Set_Appserver(Server, Service);
        }

        /// <summary>
        /// Logs in through KNmIcnit and checks that the server took the user.
        /// </summary>
        public void Login(string user)
        {
            object dataOut;
            string error;
            if (((IKNmIcnit)App).ProgramLogin(new object[] { user }, out dataOut, out error) != 0)
                throw new InvalidOperationException(error);
        }

        /// <summary>
        /// Stops the host, which drops every session. Mono's listener can crash the process when
        /// aborted, so the host is closed.
        /// </summary>
        public void Stop()
        {
            Host.Close(TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Stops the host and opens a new one on the same port.
        /// </summary>
        public void Restart()
        {
            Stop();
            Host = AppServer.Program.Open(Server, Service);
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
