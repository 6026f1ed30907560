/*
 * Exposes a COM object that forwards each service operation, from both IKNmAutod and
 * Midas.IAppServer, to a WCF channel created by Set_Appserver. COM-shaped arguments such as DBNull
 * or a scalar are reshaped into the object arrays that the service contract takes, and WCF
 * failures are rethrown as COMException. Several provider calls and EjecutarSQL handle a lost
 * channel, and some also a timeout, by calling InicializaServer, which rebuilds the channel from
 * the saved Set_Appserver values and replays the saved ProgramLogin input before the call is
 * repeated once. Set_Appserver must therefore run before anything else, and ProgramLogin must run
 * before a reconnect can log in again. Dispose closes the channel, or aborts it if it is faulted.
 */
namespace KNmAutodBD
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM clients create this object through the fixed class GUID and the ProgId, and AutoDual
    /// exposes all public members, including the IAppServer ones, on a dual class interface.
    /// </summary>
    [ComVisible(true), Guid("3382AD24-58C2-486C-AE12-FE9764B4F88D"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmAutodBD.KNmAutod")]
    public class KNmAutod : IKNmAutod, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The proxy for the remote service, replaced by each Set_Appserver call and null until the
        /// first one; a call made before then throws NullReferenceException inside its try, and the
        /// general catch turns that into a COMException.
        /// </summary>
        private ServiceReference.IKNmAutodWCF com;
        /// <summary>
        /// Holds the last login input, which ProgramLogin stores before calling the service so that
        /// InicializaServer can replay it even when that login failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// The output and error text of a replayed login are written here by InicializaServer, and
        /// the error text decides whether the replay counts as a failure.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Both address values from the last Set_Appserver call are kept here and passed to the
        /// channel factory again on every reconnect.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// This text is appended to the exception type name when a lost channel or a timeout is
        /// reported instead of retried, and it asks the user to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Sends a delta to the service. This is one of the three calls that reconnect and retry
        /// after both a lost channel and a timeout.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller gets a null variant
                // instead of an empty reference.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // a fault means the service did answer, so only its message is passed on and no
                // reconnect is tried.
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry after reconnecting is not inside any try, so if it fails as well, that
                // raw exception reaches the COM caller instead of a COMException.
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (Exception exception2)
            {
                // The type name and the message are joined with no separator, for example
                // "System.InvalidCastException" immediately followed by the message text.
                throw new COMException(exception2.GetType().FullName + exception2.Message);
            }
        }

        /// <summary>
        /// Does not reconnect: a lost channel or a timeout is reported as the exception type name,
        /// two spaces and the fixed relogin message.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// A DBNull argument becomes the one-element array {""}; any other value must already be an
        /// object array, because the cast runs before the try and a wrong type throws
        /// InvalidCastException straight to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            if (!(Data is DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[] { "" };
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, data);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a lost channel triggers a reconnect and retry here, while a timeout is
                // reported with the relogin message and no separator.
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Does not reconnect on any failure, and for a lost channel it passes on the communication
        /// exception's own message rather than the relogin text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once after a lost channel; a timeout is reported instead.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once after a lost channel; a timeout is reported instead.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// Before the call, a null CommandText becomes "", and Params is turned into an array:
        /// DBNull becomes {""}, a scalar such as 5 becomes {5}, and an existing object array is
        /// passed unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] objArray;
            if (Params is object[])
            {
                objArray = (object[])Params;
            }
            else
            {
                objArray = new object[] { Params };
            }
            try
            {
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                // Params is reset to "" after each successful call, so whatever the service writes
                // back into the array never reaches the COM caller.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // A timeout is handled like a lost channel: the code reconnects, logs in again and
                // repeats the request once.
                this.InicializaServer();
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception exception2)
            {
                throw new COMException(exception2.GetType().FullName + exception2.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once after a lost channel; a timeout is reported with the relogin
        /// message.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (Exception exception3)
            {
                throw new COMException(exception3.GetType().FullName + exception3.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so input that is not an object array surfaces as a
        /// COMException carrying the InvalidCastException type name. There is no reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// The service's output array is handed back through the untyped out parameter; a lost
        /// channel or timeout is reported, not retried.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objArray;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objArray);
                pDataOUT = objArray;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time as the service reports it; a lost channel or timeout
        /// is reported, not retried.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the address values saved by Set_Appserver and logs in again
        /// with the data saved by the last ProgramLogin. Both calls must have run first, or there
        /// is nothing to replay. A login result of 1 is a failure and is raised with the server's
        /// error text, and so is a result of 0 with error text, which is a lost channel or timeout.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_valueA, this.g_valueB);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1 || !string.IsNullOrEmpty(this.g_Txterror))
            {
                // InicializaServer runs inside a catch block, so this exception goes straight to
                // the COM caller of the retrying method, and the sibling catch clauses of that try
                // never see it.
                throw new COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// pStError is filled by the service. This call reconnects and retries once after either a
        /// lost channel or a timeout, casting the input again each time.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objArray;
                int result = this.com.EjecutarSQL((object[])pDataIN, out objArray, out pStError);
                pDataOUT = objArray;
                return result;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                object[] objArray;
                int result = this.com.EjecutarSQL((object[])pDataIN, out objArray, out pStError);
                pDataOUT = objArray;
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] objArray;
                int result = this.com.EjecutarSQL((object[])pDataIN, out objArray, out pStError);
                pDataOUT = objArray;
                return result;
            }
            catch (Exception exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + exception2.Message);
            }
        }

        /// <summary>
        /// A lost channel or timeout is reported with the relogin message and not retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + "  " + exception4.Message);
            }
        }

        /// <summary>
        /// A DBNull argument becomes {""}, and any other value is cast outside the try. A lost
        /// channel or timeout is reported with the relogin message and no separator, never retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            if (pDataIN is DBNull)
            {
                data = new object[] { "" };
            }
            else
            {
                data = (object[])pDataIN;
            }
            try
            {
                object[] objArray;
                int result = this.com.Generic(data, out objArray);
                pDataOUT = objArray;
                return result;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                throw new COMException(exception2.GetType().FullName + Message);
            }
            catch (TimeoutException exception3)
            {
                throw new COMException(exception3.GetType().FullName + Message);
            }
            catch (Exception exception4)
            {
                throw new COMException(exception4.GetType().FullName + exception4.Message);
            }
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// A lost channel or a timeout is not thrown here. The method returns 0 with the exception
        /// message in p_txtError, which is how InicializaServer detects a transport failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the service call, so a later reconnect replays it
                // even if this attempt fails.
                this.g_data_in = p_data_in;
                object[] pDataOUT;
                int result = this.com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception2)
            {
                // After a transport failure, the output is a boxed integer 0, not an array.
                p_data_out = 0;
                p_txtError = exception2.Message;
                return 0;
            }
            catch (TimeoutException exception3)
            {
                p_data_out = 0;
                p_txtError = exception3.Message;
                return 0;
            }
            catch (Exception exception4)
            {
                // Unlike the other methods, the message is passed on without the exception type
                // name.
                throw new COMException(exception4.Message);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // These values are kept so that InicializaServer can rebuild the same channel after a
            // communication failure. The channel it replaces is aborted, since it may be faulted.
            this.g_valueA = valueA;
            this.g_valueB = valueB;
            if (this.com != null)
            {
                ((System.ServiceModel.IClientChannel)this.com).Abort();
            }
            // Abort in this method and both Abort and Close in Dispose cast this channel to
            // IClientChannel, so the wrapper's channel has to support that interface.
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmAutodWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// A faulted channel is aborted because it cannot be closed gracefully, while any other
        /// state gets a normal Close; com is left set afterwards.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)this.com).Close();
                }
            }
        }
    }
}
