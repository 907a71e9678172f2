using System;
using KNmIcnitBD;

namespace Example
{
    /// <summary>
    /// Does the desktop application's part, without COM: creates KNmIcnit, connects, logs in, asks
    /// for the server's date and runs one SQL text.
    /// Usage: Example.exe host:port service user "sql text".
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmIcnit appServer = new KNmIcnit();
            IKNmIcnit app = appServer;
            app.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int result = app.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());

            result = app.EjecutarSQL(new object[] { args[3] }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + error + (dataOut == null ? "" : string.Join(" | ", (object[])dataOut)));
            appServer.Dispose();
        }
    }
}
