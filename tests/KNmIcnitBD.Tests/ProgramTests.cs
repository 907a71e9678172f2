/*
 * The constructor logs in as "ana" before every test, on that test's own StandIn. The stub's
 * EjecutarSQL needs a session user, and it returns that user as the first item of its answer. Each
 * test then checks that an IKNmIcnit program call reaches the server with its arguments and that
 * the server's answer comes back.
 */
using System;
using System.IO;
using Xunit;

namespace KNmIcnitBD.Tests
{
    /// <summary>
    /// The program calls of IKNmIcnit, after a login.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        readonly StandIn standIn = new StandIn();

        IKNmIcnit App
        {
            get { return standIn.App; }
        }

        public ProgramTests()
        {
            standIn.Login("ana");
        }

        [Fact]
        public void Generic_DBNullInput_SendsOneEmptyItem()
        {
            object dataOut;
            // Generic takes an object. DBNull.Value is expected to reach the stub as one empty
            // item, which the stub echoes back, and its count of 1 is returned.
            Assert.Equal(1, App.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerTime()
        {
            // The stub runs in this process and returns DateTime.Now, so a window of one minute
            // either side leaves room for the round trip.
            Assert.InRange(App.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCalls_ReachServerWithTheirArguments()
        {
            // This stores "01" as the session's company, which EjecutarSQL returns as the second
            // item.
            App.AsignaEmpresa(new object[] { "01" });
            object dataOut;
            string error;
            Assert.Equal(0, App.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "01", "select 1" }, (object[])dataOut);

            // ActualizarSalidas returns nothing, so the test checks the line the stub prints to
            // the console of this same process. The finally block puts the console back even if
            // the call throws.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                App.ActualizarSalidas("NOM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas(NOM001)", printed.ToString());

            App.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "p=1", "A", "ana", out dataOut);
            // Each path is type/user/code?params, for example "A" + "/" + "ana" + "/" + "NOM001" +
            // "?" + "p=1".
            Assert.Equal(new object[] { "A/ana/NOM001?p=1", "A/ana/NOM002?p=1" }, (object[])dataOut);
            // The stub returns the number of items, here 2.
            Assert.Equal(2, App.GenerarRMT(new object[] { "r1", "r2" }));
        }

        [Fact]
        public void EjecutarSQL_EmptyTextGivesServerText_ProgresoFollowsProcesar()
        {
            object dataOut;
            string error;
            Assert.Equal(1, App.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Texto SQL vacío", error);

            // Procesar stores the three items in the session and Progreso reports { 3, 3 }. Called
            // without Procesar first, Progreso would give { 0, 0 }, because the session's items
            // start empty.
            Assert.Equal(0, App.Procesar(new object[] { "a", "b", "c" }, out dataOut, out error));
            Assert.Equal(new object[] { 3 }, (object[])dataOut);
            Assert.Equal(0, App.Progreso(new object[] { "" }, out dataOut, out error));
            Assert.Equal(new object[] { 3, 3 }, (object[])dataOut);
        }

        public void Dispose()
        {
            standIn.Dispose();
        }
    }
}
