/*
 * Exposes a COM-visible object that forwards its calls to a session-based WCF service channel and
 * turns the service's exceptions into COMException, so COM clients see one error type.
 * Set_Appserver builds the channel from two strings and has to run first. ProgramLogin then
 * records its input, which InicializaServer later replays with the stored strings to build a new
 * channel and log in again. Some operations retry once through InicializaServer after a
 * CommunicationException, a few also after a TimeoutException, and the rest only report the
 * failure, often with a fixed inactivity message. Dispose closes or aborts the channel depending
 * on its state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;


namespace KNmPaincBD
{
    /// <summary>
    /// COM contract for the operations outside the data-provider set. Each method maps to the WCF
    /// operation of the same name, and the class casts its object parameters to the object[] the
    /// service expects.
    /// </summary>
    [Guid("D4F8F01D-6D29-4DE5-A93A-468D8A338EC5")]
    [ComVisible(true)]
    public interface IKNmPainc
    {
        void Set_Appserver(string valueA, string valueB);
        
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, 
                                       string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// COM class that implements both the contract above and the Midas.IAppServer members (the AS_
    /// methods) by delegating to the WCF channel in com. It keeps the last connection arguments and
    /// login input so a failed call can reconnect and try again.
    /// </summary>
    [Guid("70091233-6F63-469E-98A1-9106A31E2913")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPaincBD.KNmPainc")]
    public class KNmPainc : IKNmPainc, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs. A call made before then fails
        /// with a NullReferenceException, which the final catch of each method turns into a
        /// COMException.
        /// </summary>
        private ServiceReference.IKNmPaincWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, replayed by InicializaServer when a call
        /// reconnects.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login; nothing else reads it.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Error text from a replayed login, used as the message when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, kept so InicializaServer can build a new
        /// channel to the same service.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        
        /// <summary>
        /// Text reported instead of the exception's own message for timeouts and, in several
        /// methods, for communication failures. It tells the user the inactivity time was exceeded
        /// and asks them to sign in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmPainc() { }

        private void InicializaServer()
        {
            // A new channel is built first so the login below, and the retried call after it,
            // don't use the channel that just failed.
            Set_Appserver(g_valueA, g_valueB);
            // A result of 1 aborts the reconnect with the login's error text. ProgramLogin also
            // returns 1 for its own communication and timeout errors; any other result counts as
            // success.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
    
        /// <summary>
        /// Stores the two arguments for later reconnects and replaces com with the Channel of a new
        /// ServiceWrapper built from them. The previous channel is not closed here.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmPaincWCF>(valueA,valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Retries once after both communication and timeout failures.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            
            try
            {
                result = com.AS_ApplyUpdates(  ProviderName,  Delta,  MaxErrors, out  ErrorCount, ref  OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant rather than an empty one.
                if (result == null)
                    return DBNull.Value;
                else 
                    return result;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler has to come
                // before the next one. Otherwise a service-side fault would trigger a reconnect
                // and a second attempt instead of being reported.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs outside the try. If reconnecting or the second call fails, that
                // exception reaches the caller without being converted.
                this.InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (Exception e)
            {
                // The exception's type name is put directly in front of its message with no
                // separator, e.g. "System.InvalidCastException" followed by the text.
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objDatos;
            // DBNull becomes a one-element array {""}; any other value must already be an
            // object[]. The cast is outside the try, so another type raises an
            // InvalidCastException that is not converted.
            if (!(Data is DBNull))
                objDatos = (object[])Data;
            else
            {
                objDatos = new object[1];
                objDatos[0] = "";
            }

            try
            { 
                return com.AS_DataRequest(ProviderName, objDatos);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, objDatos);
            }
            catch (TimeoutException e)
            {
                // Unlike AS_ApplyUpdates, a timeout here is not retried. It is reported as the
                // type name followed by the inactivity message.
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Neither failure kind is retried here. A communication error is reported with its own
        /// message.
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
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure only; timeouts are reported with the
        /// inactivity message.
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
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Same retry policy as AS_GetParams: reconnect once on a communication failure, report
        /// timeouts.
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
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives CommandText as a string, so null is replaced by an empty one.
            if (CommandText == null) 
                CommandText = "";

            object[] arrParams;

            // Params is wrapped so the service always gets an array. DBNull becomes "" and then
            // {""}; an object[] passes through unchanged; any other value such as 5 becomes {5}.
            if (Params is DBNull)
                Params = "";

            if (Params is object[] && !(Params is DBNull))
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call. Values the
                // service wrote back into arrParams are not handed back.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // A timeout is also retried here, like in AS_ApplyUpdates and EjecutarSQL.
                this.InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure only.
        /// </summary>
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
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Converts DBNull input to {""} as AS_DataRequest does, but retries nothing.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objNoticia;
            if (pDataIN is DBNull)
            {
                objNoticia = new object[1];
                objNoticia[0] = "";
            }
            else
                objNoticia = (object[])pDataIN;                        
    
            try
            {
                int Result;
                object[] arrDataOut;
                Result = com.Generic(objNoticia, out arrDataOut);
                pDataOUT = arrDataOut;
                return Result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures are not retried here. They are reported as the type name
                // followed by the inactivity message.
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Logs in through the current channel and, unlike the other operations, returns connection
        /// and timeout errors as a result instead of throwing them.
        /// </summary>
        public int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                int Result;
                // The input is stored before the call, so even a failed login leaves it available
                // for InicializaServer to replay.
                g_data_in = p_data_in;
                Object[] arrDataOut;
                Result = com.ProgramLogin((object[])p_data_in, out arrDataOut, out p_txtError);
                p_data_out = arrDataOut;
                return Result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // The result 1 comes with the exception message, and p_data_out becomes the
                // integer 0 rather than an array. Callers, including InicializaServer, must check
                // the result.
                p_data_out =  0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                // Unexpected errors keep only their message here, without the type-name prefix
                // used elsewhere.
                throw new COMException(e.Message);
            }
       }

        /// <summary>
        /// This method and the ones below it separate the type name from the message with two
        /// spaces.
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
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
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
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. Any other type fails the cast inside the try and is
        /// reported as an InvalidCastException with its type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] arrDataOut;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOut);
                pDataOUT = arrDataOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Casts the input to object[]; both failure kinds are reported, not retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same conversions as GenerarRMT, with no return value.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException((e.GetType()).FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after both communication and timeout failures, and the out values come from
        /// whichever attempt finishes.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataOut;
                int Result = com.EjecutarSQL((object[])pDataIN, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return Result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object[] arrDataOut;
                int Result = com.EjecutarSQL((object[])pDataIN, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return Result;
            }
            catch (TimeoutException )
            {
                this.InicializaServer();
                object[] arrDataOut;
                int Result = com.EjecutarSQL((object[])pDataIN, out arrDataOut, out pStError);
                pDataOUT = arrDataOut;
                return Result;
            }
            catch (Exception e)
            {
                throw new COMException((e.GetType()).FullName + "  " + e.Message);
            }

        }


        /// <summary>
        /// Releases the channel if one was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
