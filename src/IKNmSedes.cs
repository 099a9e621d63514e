/*
 * Declares the COM-visible interface, with a fixed GUID, for the operations KNmSedes offers
 * besides IAppServer. Parameters are typed object so COM callers can pass variants, which KNmSedes
 * mostly casts to object arrays before calling the service.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KNmSedesBD
{
    [ComVisible(true)]
    [Guid("AC0636E3-F7B1-4021-B543-D79DCBC06B52")]
    public interface IKNmSedes
    {
         void Set_Appserver(string valueA, string valueB);
         int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
         int Generic(object pDataIN, out object pDataOUT);
         DateTime BuscarFechaServidor();
         void ActualizarSalidas(string pStCodProg);
         void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
         int GenerarRMT(object pDataIN);
         void AsignaEmpresa(object pDataIN);
         int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
