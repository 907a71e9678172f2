/*
 * Each test gets a new instance of this class, so it also gets its own StandIn: a new in-process
 * server on a new loopback port and a new KNmIcnit already pointed at it. The tests check three
 * things: how KNmIcnit reports a login that fails or cannot reach the server, how it behaves after
 * the host is stopped or restarted under a live session, and what happens once it is disposed.
 * Dispose stops the host after every test.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KNmIcnitBD.Tests
{
    /// <summary>
    /// Connecting, logging in, reconnecting after a dropped session, and disposing.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        readonly StandIn standIn = new StandIn();

        /// <summary>
        /// Calls go through IKNmIcnit, the way the desktop application makes them.
        /// </summary>
        IKNmIcnit App
        {
            get { return standIn.App; }
        }

        [Fact]
        public void ProgramLogin_ReturnsUserBack_EmptyUserGivesServerText()
        {
            object dataOut;
            string error;
            // The stub echoes the user back as the only item of pDataOUT.
            Assert.Equal(0, App.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // The stub's return code 1 and its error text reach the caller unchanged.
            Assert.Equal(1, App.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
        }

        [Fact]
        public void ProgramLogin_HostStopped_ReturnsZeroWithTransportMessage()
        {
            // Logging in first means a session exists for Stop to drop.
            standIn.Login("ana");
            standIn.Stop();
            object dataOut;
            string error;
            // The test expects 0 from ProgramLogin even though the call failed, with the
            // transport's error text put into error instead of an exception being thrown.
            Assert.Equal(0, App.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void DroppedSession_ReconnectsAndLogsInAgain_ExceptAS_Execute()
        {
            // This is the same KNmIcnit object, seen through its MIDAS interface.
            IAppServer midas = standIn.App;
            standIn.Login("ana");
            object owner = null;
            int count;
            midas.AS_ApplyUpdates("pedidos", new byte[] { 4, 5 }, 0, out count, ref owner);

            // The restart drops the session, and a new host listens on the same port.
            standIn.Restart();
            object parameters = DBNull.Value;
            // The stub's Packets is static, so the packet stored before the restart is still
            // there. Getting it back shows that KNmIcnit opened a new session.
            Assert.Equal(new byte[] { 4, 5 }, midas.AS_GetRecords("pedidos", -1, out count, 0, null, ref parameters, ref owner));
            object dataOut;
            string error;
            // A new session in the stub starts with no User, and EjecutarSQL would then return 1.
            // Getting 0 with "ana" shows that the login was sent again on the new session.
            Assert.Equal(0, App.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);

            standIn.Restart();
            // Unlike the calls above, AS_Execute on a dropped session is expected to throw rather
            // than reconnect.
            Assert.Throws<COMException>(() => midas.AS_Execute("pedidos", "delete", ref parameters, ref owner));
        }

        /// <summary>
        /// On Mono a call on a session the server dropped times out. A timed out update or SQL
        /// statement may have run on the server already, so it is not sent again.
        /// </summary>
        [Fact]
        public void TimedOutUpdateOrSQL_IsNotSentAgain()
        {
            standIn.Login("ana");
            standIn.Restart();
            object dataOut;
            string error;
            COMException e = Assert.Throws<COMException>(() => App.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.EndsWith("por favor ingrese nuevamente", e.Message);

            // After the failure, Set_Appserver is called again and the user logs in again, so the
            // second case also starts from a live session.
            App.Set_Appserver(standIn.Server, StandIn.Service);
            standIn.Login("ana");
            standIn.Restart();
            object owner = null;
            int count;
            e = Assert.Throws<COMException>(() => ((IAppServer)standIn.App).AS_ApplyUpdates("pedidos", new byte[] { 6 }, 0, out count, ref owner));
            Assert.EndsWith("por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void Dispose_ClosesChannel()
        {
            standIn.App.Dispose();
            // Once the object is disposed, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => App.BuscarFechaServidor());
        }

        public void Dispose()
        {
            standIn.Dispose();
        }
    }
}
