/*
 * Declares the COM contract, under a fixed GUID, that COM clients use to set up the connection and
 * make the database calls. KNmPcate implements it by forwarding each member to a service channel,
 * which Set_Appserver must create before any other call.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPcateBD
{
    [ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("8F25AD17-5D11-4792-B77D-6DD0DA1BEE23")]
    public interface IKNmPcate
    {
        void Set_Appserver(string valueA, string valueB);
       
        //Funciones BD
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }

}
