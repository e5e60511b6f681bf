/*
 * Declares the COM-visible interface, under a fixed GUID, that COM clients use to reach KEd3pcoe.
 * Object-typed parameters carry COM variants that the implementation casts to the arrays the
 * service contract expects.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using KEd3pcoeBD.ServiceReference;


namespace KEd3pcoeBD
{
    [Guid("2D612C73-C794-4A7C-97CC-8D6BD1107A4E")]
    [ComVisible(true)]
    public interface IKEd3pcoe
    {
        /// <summary>
        /// Must be called before any other member, because it creates the service channel they all
        /// use.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
        
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
    }
}
