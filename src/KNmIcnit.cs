/*
 * Exposes a COM object whose IAppServer methods and remaining IKNmIcnit methods each forward to a
 * WCF session channel held in com, converting COM variants to the object arrays the service
 * contract expects. Set_Appserver must run before any other call, since each forwarding method
 * dereferences com. ProgramLogin records its input so that, when a call loses its connection,
 * several methods can rebuild the channel and log in again through InicializaServer, then repeat
 * the call once. Service faults and most other errors reach the COM caller as COMException, while
 * ProgramLogin and Procesar return 0 with error text on lost connections and timeouts. Dispose
 * closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KactusDiscovery;
using Midas;
using KNmIcnitBD.ServiceReference;

namespace KNmIcnitBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("109A8304-42B0-465A-BA36-8B9BC808A9A2")]
    [ProgId("KNmIcnitBD.KNmIcnit")]
    public class KNmIcnit : KNmIcnitBD.IKNmIcnit, IAppServer, IDisposable
    {
        #region "Appserver_Methods"
        /// <summary>
        /// Text appended to the exception type name when a call times out or, in some methods,
        /// loses its connection; it tells the user the inactivity time was exceeded and asks them
        /// to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Channel to the service, created by Set_Appserver and replaced on each reconnect; it
        /// stays null until Set_Appserver runs.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// Login input kept by ProgramLogin and replayed by InicializaServer; g_data_out and
        /// g_Txterror only receive the results of that replayed login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, reused by InicializaServer to rebuild the same
        /// channel.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// Rebuilds the channel from the stored arguments and repeats the last login. Only a login
        /// result of 1 counts as failure here; ProgramLogin returns 0 on a lost connection or
        /// timeout, so such a failure during reconnect does not throw and the caller's retry then
        /// runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object lc_aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop hands over as a Null
                // variant instead of an empty one.
                return lc_aux == null ? DBNull.Value : lc_aux;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so its clause must come
                // first; faults reported by the service are passed on without reconnecting.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A lost connection is retried once on a fresh channel. The retry runs inside this
                // catch block, so anything it throws propagates as it is, not wrapped by the
                // clauses below.
                InicializaServer();
                object lc_aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return lc_aux == null ? DBNull.Value : lc_aux;
            }
            catch (TimeoutException e)
            {
                // No retry: the server may already have applied the delta.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error is reported with its type name joined directly to its message,
                // with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string, and a DBNull Params becomes an empty
            // string that the next step wraps.
            CommandText = CommandText == null ? "" : CommandText;
            Params = Params is DBNull ? "" : Params;
            object[] lt_Params;

            // The service expects an array: an object[] is sent unchanged and any other value is
            // wrapped in a one-element array. For example Params = 5 gives {5}, and DBNull gives
            // {""}.
            if (Params is object[] && Params != DBNull.Value)
                lt_Params = (object[])Params;
            else
            {
                lt_Params = new object[1];
                lt_Params[0] = Params;
            }

            try
            {
                object lc_aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lt_Params, ref OwnerData);
                // Params is reset to an empty string, so whatever the service wrote back into
                // lt_Params does not reach the caller.
                Params = "";
                return lc_aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object lc_aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lt_Params, ref OwnerData);
                Params = "";
                return lc_aux;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is handled like a lost connection:
                // reconnect and repeat the call once.
                InicializaServer();
                object lc_aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lt_Params, ref OwnerData);
                Params = "";
                return lc_aux;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lt_Data;

            // Only DBNull is replaced, by {""}; any other Data is cast to object[], so a non-array
            // value throws InvalidCastException before the try and is not turned into a
            // COMException.
            if (!(Data is DBNull))
                lt_Data = (object[])Data;
            else
            {
                lt_Data = new object[1];
                lt_Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, lt_Data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lt_Data);
            }
            catch (TimeoutException e)
            {
                // Timeouts are not retried; the caller gets the type name followed by the
                // session-expired Message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern: one reconnect and retry on a lost connection, no
        /// retry on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference to the service, so the caller sees any value the
        /// service writes back; the retry passes whatever the failed attempt left in it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ calls, a lost connection here is not retried; its message is passed
        /// on as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Stores the connection arguments so a later reconnect can rebuild the channel the same
        /// way. Each call aborts the channel it had before and replaces it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort drops the old channel at once, without the graceful close that Dispose
            // attempts.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Later code casts com to IClientChannel, so the channel must implement that interface
            // as well as IAppServerService.
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The raw input is saved before the cast so InicializaServer can replay the same
                // login; it stays saved even if this call then fails.
                g_data_in = p_data_in;
                object[] pDataIN = (System.Object[])p_data_in;
                object[] pDataOUT;
                int aux = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection is not thrown: the method returns 0, sets the error text and
                // puts a boxed 0 in p_data_out in place of an array. A timeout below is handled
                // the same way.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Any other error, including a p_data_in that is not an object[], becomes a
                // COMException carrying only the message.
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataInNew;

            // DBNull is sent as the one-element array {""}; any other value must be an object[],
            // or the cast throws before the try.
            if (pDataIN is DBNull)
            {
                DataInNew = new object[1];
                DataInNew[0] = "";
            }
            else
                DataInNew = (object[])pDataIN;

            try
            {
                object[] pDataOutNew;
                int data = com.Generic(DataInNew, out pDataOutNew);
                pDataOUT = pDataOutNew;
                return data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: both a lost connection and a timeout are reported as the
                // session-expired Message after the exception type name.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the date and time reported by the service; none of its errors lead to a
        /// reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the exception type name and the text are separated by two spaces.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }


        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array pArrPrograma is reported as a
                // COMException, unlike in Generic.
                object[] DataInNew = (System.Object[])pArrPrograma;
                object[] pDataOutNew;
                com.BuscarPathProgramaArreglo(DataInNew, pStParams, pStTipUsua, pStCodUsua, out pDataOutNew);
                pDataOUT = pDataOutNew;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // GenerarRMT and AsignaEmpresa share this shape: cast inside the try, no
                // reconnect, errors wrapped with the two-space separator.
                object[] DataInNew = (System.Object[])pDataIN;
                return com.GenerarRMT(DataInNew);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] DataInNew = (System.Object[])pDataIN;
                com.AsignaEmpresa(DataInNew);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] DataInNew = (System.Object[])pDataIN;
                object[] pDataOutNew;

                int data = com.EjecutarSQL(DataInNew, out pDataOutNew, out pStError);
                pDataOUT = pDataOutNew;
                return data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the input is cast again because DataInNew from the try block
                // is out of scope here; the statement is then sent a second time.
                InicializaServer();
                object[] DataInNew = (System.Object[])pDataIN;
                object[] pDataOutNew;

                int data = com.EjecutarSQL(DataInNew, out pDataOutNew, out pStError);
                pDataOUT = pDataOutNew;
                return data;
            }
            catch (TimeoutException e)
            {
                // No retry: the server may already have executed the statement.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                // Any other error, including a pDataIN that is not an object[], reaches the caller
                // as a COMException.
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] DataInNew = (System.Object[])pDataIn;
                object[] pDataOutNew;

                int data = com.Procesar(DataInNew, out pDataOutNew, out pStError);
                pDataOut = pDataOutNew;
                return data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Like ProgramLogin, a lost connection or timeout is reported through the return
                // value 0, pStError and a boxed 0 in pDataOut, and the channel is never rebuilt.
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] DataInNew = (System.Object[])pDataIn;
                object[] pDataOutNew;

                int data = com.Progreso(DataInNew, out pDataOutNew, out pStError);
                pDataOut = pDataOutNew;
                return data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] DataInNew = (System.Object[])pDataIn;
                object[] pDataOutNew;

                int data = com.Progreso(DataInNew, out pDataOutNew, out pStError);
                pDataOut = pDataOutNew;
                return data;
            }
            catch (TimeoutException)
            {
                // Unlike EjecutarSQL, Progreso also reconnects and repeats the call once on a
                // timeout.
                InicializaServer();
                object[] DataInNew = (System.Object[])pDataIn;
                object[] pDataOutNew;

                int data = com.Progreso(DataInNew, out pDataOutNew, out pStError);
                pDataOut = pDataOutNew;
                return data;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region "Dispose_Methods"

        /// <summary>
        /// Does nothing if Set_Appserver never ran, because a null channel is skipped.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed cleanly, so it is aborted; any other state is
                // closed normally, and aborted if closing fails.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                {
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (Exception)
                    {
                        ((IClientChannel)com).Abort();
                        // The channel is aborted first, then the original close exception still
                        // reaches the caller of Dispose.
                        throw;
                    }
                }
            }
        }

        #endregion
    }
}
