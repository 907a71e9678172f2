// Stand-in for the application server, which can't be had here: it listens for KNmIcnit on
// net.tcp and answers each call from what it received, printing one line a call.
using System;
using System.ServiceModel;
using System.Threading;
using KNmIcnitBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: AppServer.exe host:port service. Runs until it is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Listening on net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the stand-in service on net.tcp://{server}/{service}; server is host:port.
        /// </summary>
        public static ServiceHost Open(string server, string service)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }
    }
}
