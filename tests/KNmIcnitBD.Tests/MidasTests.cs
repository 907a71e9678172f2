/*
 * KNmIcnit is called through Midas.IAppServer, and each test has its own StandIn. The tests check
 * how values are converted on the way: a null answer, the Params argument, and a DBNull.Value
 * argument.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using Xunit;

namespace KNmIcnitBD.Tests
{
    /// <summary>
    /// The MIDAS IAppServer calls the desktop application makes on KNmIcnit.
    /// </summary>
    public class MidasTests : IDisposable
    {
        readonly StandIn standIn = new StandIn();

        IAppServer Midas
        {
            get { return standIn.App; }
        }

        [Fact]
        public void AS_GetRecords_ReturnsAppliedPacket_UnknownProviderGivesServerText()
        {
            object owner = null;
            int count;
            // The stub returns null, so a null answer reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, Midas.AS_ApplyUpdates("clientes", new byte[] { 1, 2, 3 }, 0, out count, ref owner));

            object parameters = DBNull.Value;
            // Both DBNull.Value and an array passed as Params are expected back as an empty
            // string.
            Assert.Equal(new byte[] { 1, 2, 3 }, Midas.AS_GetRecords("clientes", -1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal("", parameters);
            parameters = new object[] { "p" };
            Midas.AS_GetRecords("clientes", -1, out count, 0, "", ref parameters, ref owner);
            Assert.Equal("", parameters);

            // The FaultException text raised by the stub becomes the COMException message, word
            // for word.
            COMException e = Assert.Throws<COMException>(() => Midas.AS_GetRecords("nadie", -1, out count, 0, null, ref parameters, ref owner));
            Assert.Equal("Proveedor desconocido: nadie", e.Message);
        }

        [Fact]
        public void OtherCalls_ReachServerAndBringBackItsAnswer()
        {
            object owner = null;
            int count;
            Midas.AS_ApplyUpdates("facturas", new byte[] { 9 }, 0, out count, ref owner);
            // Packets is static and shared by every host in the process, so other tests may have
            // added providers too. That is why the check is Contains rather than Equal.
            Assert.Contains("facturas", ((string)Midas.AS_GetProviderNames()).Split(','));
            Assert.Equal("facturas", Midas.AS_GetParams("facturas", ref owner));
            Assert.Equal(7, Midas.AS_RowRequest("facturas", 7, 0, ref owner));
            // The stub answers Data.Length + ":" + the joined items. "1:" means DBNull.Value
            // reached the server as an array of one item that prints as empty.
            Assert.Equal("1:", Midas.AS_DataRequest("facturas", DBNull.Value));

            object parameters = null;
            // The stub writes CommandText into Params, and the test expects it to come back
            // through the ref argument.
            Midas.AS_Execute("facturas", "delete from facturas", ref parameters, ref owner);
            Assert.Equal("delete from facturas", parameters);
        }

        public void Dispose()
        {
            standIn.Dispose();
        }
    }
}
