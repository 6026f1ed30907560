/*
 * Declares the contract that COM clients see for the address setup, login, date, SQL and generic
 * operations. A fixed interface GUID identifies it, and most data crosses as untyped object values
 * that the implementation casts to object arrays.
 */
namespace KNmAutodBD
{
    using Midas;
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), Guid("47C0DE40-CA7D-4E07-906B-F4AD35B44D3B")]
    public interface IKNmAutod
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
