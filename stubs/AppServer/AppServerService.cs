// Stand-in for the application server, which can't be had here: it runs no SQL and no program,
// it answers each call from what it received and prints one line a call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmIcnitBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance a session: it keeps the session's user, company and items to process. The
    /// MIDAS data packets, one a provider name, are shared by all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, object> Packets = new Dictionary<string, object>();

        string User;
        string Company;
        object[] Items = new object[0];

        /// <summary>
        /// Prints the operation and its arguments, an array as its items in braces.
        /// </summary>
        static void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Text)) + ")");
        }

        static string Text(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "{ " + string.Join(", ", items.Select(Text)) + " }";
        }

        static string First(object[] data)
        {
            return data == null || data.Length == 0 ? "" : Convert.ToString(data[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Packets)
                Packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object packet;
            lock (Packets)
                if (!Packets.TryGetValue(ProviderName, out packet))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
            // The whole packet is one record set: RecsOut is its size in bytes.
            RecsOut = packet is byte[] ? ((byte[])packet).Length : 0;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (Packets)
                return string.Join(",", Packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            pDataOUT = null;
            if (First(pDataIN) == "")
            {
                pStError = "Usuario no indicado";
                return 1;
            }
            User = First(pDataIN);
            pDataOUT = new object[] { User };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)(pStTipUsua + "/" + pStCodUsua + "/" + code + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            Company = First(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = User == null ? "No hay una sesión iniciada" : First(pDataIN) == "" ? "Texto SQL vacío" : "";
            if (pStError != "")
                return 1;
            pDataOUT = new object[] { User, Company, First(pDataIN) };
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Procesar", pDataIn);
            Items = pDataIn;
            pDataOut = new object[] { Items.Length };
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("Progreso", pDataIn);
            // Processing finishes at once: items done and items in all are both the count.
            pDataOut = new object[] { Items.Length, Items.Length };
            pStError = "";
            return 0;
        }
    }
}
