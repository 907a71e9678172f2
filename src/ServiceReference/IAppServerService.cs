using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace KNmIcnitBD.ServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmIcnitWCF", SessionMode = SessionMode.Required)]
    public interface IAppServerService
    {
        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AS_Execute", ReplyAction = "http://kactus/IKNmIcnitWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmIcnitWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/Generic", ReplyAction = "http://kactus/IKNmIcnitWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmIcnitWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmIcnitWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmIcnitWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmIcnitWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmIcnitWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmIcnitWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/Procesar", ReplyAction = "http://kactus/IKNmIcnitWCF/ProcesarResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmIcnitWCF/Progreso", ReplyAction = "http://kactus/IKNmIcnitWCF/ProgresoResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
