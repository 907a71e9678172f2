/*
 * Declares the COM-visible set of application calls that KNmIcnit implements alongside IAppServer:
 * setting up the server channel, logging in, and passing object arrays to generic, SQL, processing
 * and progress calls. Set_Appserver has to come first, because each other call goes through the
 * channel it creates.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KNmIcnitBD
{
    [ComVisible(true)]
    [Guid("DA99B593-B03D-4AB2-9017-90A38C6B840F")]
    public interface IKNmIcnit
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int Procesar(object pDataIn, out object pDataOut, out string pStError);

        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
