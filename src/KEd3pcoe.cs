/*
 * Exposes a COM object that forwards calls from COM clients to a WCF service through one
 * IKEd3pcoeWCF channel held in com. Set_Appserver must run first to build that channel, and
 * ProgramLogin records its input so InicializaServer can later rebuild the channel and replay the
 * login. Methods cast COM variants to the object arrays the contract expects, call the service,
 * and wrap most failures in COMException. Some methods reconnect and retry once after a
 * CommunicationException or TimeoutException, while others report the failure at once or return 0
 * with the error text.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using KEd3pcoeBD.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace KEd3pcoeBD
{
    /// <summary>
    /// The fixed GUID and ProgId let COM clients create the class by name, and AutoDual exposes its
    /// public members through a dual interface.
    /// </summary>
    [Guid("8D11227C-1A0C-48AF-B5B1-821EABF2482C")]
    [ProgId("KEd3pcoeBD.KEd3pcoe")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KEd3pcoe : IKEd3pcoe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text reported for communication or time-out failures in methods that do not retry,
        /// appended right after the exception's type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        

        /// <summary>
        /// Channel proxy built by Set_Appserver; it is null until then, so calls made earlier fail.
        /// </summary>
        IKEd3pcoeWCF com;

        /// <summary>
        /// Input of the most recent ProgramLogin call, replayed by InicializaServer when it
        /// reconnects.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; the caller never sees it.
        /// </summary>
        object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Rebuilds the channel from the stored host and port and repeats the stored login, so it
        /// only works after Set_Appserver and ProgramLogin have each run once.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A login that fails for communication reasons returns 0 rather than 1, so no
            // exception is thrown here and the caller goes on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);

        }


        /// <summary>
        /// Forwards the update to the service and reconnects once on communication or time-out
        /// failure.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object res;

            try
            {
                // A null result becomes DBNull.Value, which COM receives as a Null variant instead
                // of an empty reference.
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else
                    return res;
            }
            catch(FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first; faults sent by the service are reported and not retried.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only one retry is made. An exception thrown inside this catch clause is not
                // handled by the sibling clauses, so it reaches the caller as the raw WCF
                // exception, not as a COMException.
                InicializaServer();
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else
                    return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else
                    return res;
            }
            catch (Exception exc)
            {
                // The type name and the message are joined with no separator.
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before calling the service, then retries once after
        /// reconnecting on communication or time-out failure.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // A Null variant becomes an empty string, so it is then wrapped like any other single
            // value: DBNull gives objParams = [""].
            if (Params is System.DBNull)
                Params = "";
            Object[] objParams;
            // An array passes through unchanged, for example two parameters stay a two-element
            // array; any other value is wrapped in a one-element array.
            if ( (Params is object[]) && !(Params is System.DBNull) )
                objParams = (object[])Params;
            else
            {
                objParams = new object[1];
                objParams[0] = Params;
            }

            object objresponse;
            try
            {
                objresponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                // The caller's ref Params is reset to an empty string after every successful call,
                // so any values the service returns in objParams are not passed back.
                Params = "";
                return objresponse;
            }
            catch(FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                objresponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return objresponse;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                objresponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return objresponse;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// A Null variant becomes [""], and other input is cast to an array; only communication
        /// failures lead to a reconnect and retry.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            if (Data is System.DBNull)
            {
                objData = new object[1];
                objData[0]="";
            }
            else
                objData = (object[])Data;

            try      
            {
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch(FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (TimeoutException excTimeOut)
            {
                // Time-outs are not retried here; the text is the type name followed directly by
                // Message.
                throw new COMException(excTimeOut.GetType().FullName + Message);
            }
            catch(Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Returns the service's provider names, reconnecting and retrying once only on a
        /// communication failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch(FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames, with OwnerData passed through by reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames: one retry on a communication failure, no
        /// retry on a time-out.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// No failure is retried here: communication errors report their own message, and time-outs
        /// report Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch(FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                throw new COMException(excCom.Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Logs in on the service and stores the input for later reconnects.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object [] objRes;
            try
            {
                // The input is stored before the cast, so it is recorded even when the cast then
                // fails.
                g_data_in = p_data_in;
				object[] data_in = (object[]) p_data_in;
                int nResultado = com.ProgramLogin(data_in, out objRes, out p_txtError);
                p_data_out = objRes;

                return nResultado;
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                // Communication and time-out failures are not thrown: the method returns 0, sets
                // the output to 0 and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = excCom.Message;
                return 0;
            }
            catch (TimeoutException excTimeOut)
            {
                p_data_out = 0;
                p_txtError = excTimeOut.Message;
                return 0;
            }

            catch (Exception exc)
            {
                // Unlike most other methods, only the message is reported here, without the type
                // name.
                throw new COMException(exc.Message);
            }
        }

        /// <summary>
        /// A Null variant becomes [""]; otherwise the input must be an array. Communication
        /// failures and time-outs are reported with Message and not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objRes;
            object[] objParams;
            
            
            if (pDataIN is System.DBNull)
            {
                objParams = new object[1];
                objParams[0] = "";
            }
            else
                objParams = (object[])pDataIN;

            try
            {
                int nResultado = com.Generic(objParams, out objRes);
                pDataOUT = objRes;
                return nResultado;
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch(CommunicationException excCom)
            {
                throw new COMException(excCom.GetType().FullName + Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + Message);
            }
            catch(Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        
        /// <summary>
        /// Returns the server's date; every failure is rethrown as COMException and none is
        /// retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                 return com.BuscarFechaServidor();
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                // From this method on, the type name and the text are separated by two spaces.
                throw new COMException(excCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Sends the program code to the service; failures are wrapped in COMException with no
        /// retry.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                throw new COMException(excCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Casts the program argument to an array and returns the service's array through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object [] objRes;
                // The cast is inside the try block, so a non-array argument ends in the general
                // catch as a COMException.
                object [] objArrPrograma = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(objArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objRes);
                pDataOUT = objRes;
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                throw new COMException(excCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Casts the input to an array and returns the service's integer result; failures are not
        /// retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objArrParams = (object[])pDataIN;
                return com.GenerarRMT(objArrParams);
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                throw new COMException(excCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Casts the input to an array and forwards it; failures are not retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objParams = (object[])pDataIN;
                com.AsignaEmpresa(objParams);
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                throw new COMException(excCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excTimeOut)
            {
                throw new COMException(excTimeOut.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                  throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        
        /// <summary>
        /// Runs the request on the service and reconnects and retries once on communication or
        /// time-out failure.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objParams = (object[])pDataIN;
                object[] objArrParams;
                int nResultado = com.EjecutarSQL(objParams, out objArrParams, out pStError);
                pDataOUT = objArrParams;
                return nResultado;
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                // The retry repeats the cast and the call, so pDataOUT and pStError come only from
                // the second attempt. An exception thrown here is not caught by the sibling
                // clauses.
                InicializaServer();
                object[] objParams = (object[])pDataIN;
                object[] objArrParams;
                int nResultado = com.EjecutarSQL(objParams, out objArrParams, out pStError);
                pDataOUT = objArrParams;
                return nResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] objParams = (object[])pDataIN;
                object[] objArrParams;
                int nResultado = com.EjecutarSQL(objParams, out objArrParams, out pStError);
                pDataOUT = objArrParams;
                return nResultado;
            }

            catch (Exception exc)
            {
                    throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        
        /// <summary>
        /// Same retry scheme as EjecutarSQL: one reconnect and repeat after a communication or
        /// time-out failure.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] objRes;
                object[] objArrParams = (object[])pDataIn;
                int nResultado = com.Progreso(objArrParams, out objRes, out pStError);
                pDataOut = objRes;
                return nResultado;
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException)
            {
                // If InicializaServer throws because the replayed login returned 1, that
                // COMException reaches the caller and the call is not repeated.
                InicializaServer();
                object[] objRes;
                object[] objArrParams = (object[])pDataIn;
                int nResultado = com.Progreso(objArrParams, out objRes, out pStError);
                pDataOut = objRes;
 
                return nResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] objRes;
                object[] objArrParams = (object[])pDataIn;
                int nResultado = com.Progreso(objArrParams, out objRes, out pStError);
                pDataOut = objRes;
 
                return nResultado;
            }

            catch (Exception exc)
            {
                 throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

		/// <summary>
		/// Same calling pattern as Progreso, but failures are reported to the caller instead of
		/// retried.
		/// </summary>
		public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] objArrParams = (object[])pDataIn;
                object[] objRes;
                int nResultado = com.Procesar(objArrParams, out objRes, out pStError);
                pDataOut = objRes;
                return nResultado;
            }
            catch (FaultException excFault)
            {
                throw new COMException(excFault.Message);
            }
            catch (CommunicationException excCom)
            {
                // Like ProgramLogin, communication and time-out failures return 0, set the output
                // to 0 and put the exception text in pStError.
                pDataOut = 0;
                pStError = excCom.Message;
                return 0;
            }
            catch (TimeoutException excTimeOut)
            {
                pDataOut = 0;
                pStError = excTimeOut.Message;
                return 0;
            }
			
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Replaces the channel and then aborts the previous one, which may already be broken, so
        /// Close could fail on it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Host and port are kept so InicializaServer can rebuild the channel later.
            g_host = host;
            g_port = port;
            IKEd3pcoeWCF previous = com;
            // The new channel is assigned to com before the old one is aborted, so com never
            // refers to an aborted channel.
            com = new ServiceWrapper<IKEd3pcoeWCF>(host, port).Channel;
            if (previous != null)
                ((IClientChannel)previous).Abort();
        }
        
        void OnChannelFaulted(object sender, EventArgs e)
        {}
        /// <summary>
        /// Releases the channel. com is not cleared, so later calls still use the closed or aborted
        /// channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close throws on a faulted WCF channel, so a faulted channel is aborted instead;
                // otherwise Close lets the session end in an orderly way.
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
