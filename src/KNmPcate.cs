/*
 * Exposes a remote service to COM clients: each public method forwards its arguments over one
 * shared service channel and turns failures into COMException. Set_Appserver builds that channel
 * from two values and keeps them, and ProgramLogin keeps its input, so InicializaServer can later
 * rebuild the channel and log in again. Several methods call InicializaServer on a communication
 * error, some also on a timeout, and then repeat the call once; the rest only rethrow.
 * Set_Appserver has to run before any other call, and Dispose closes or aborts the channel it
 * left.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPcateBD
{
    /// <summary>
    /// AutoDual gives COM clients a class interface in addition to IKNmPcate, and COM registration
    /// uses the ProgId and Guid to create instances.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("EC404F05-261E-47A9-80E1-F045215740C5")]
    [ProgId("KNmPcateBD.KNmPcate")]
    public class KNmPcate : KNmPcateBD.IKNmPcate, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text placed after the exception type name when a call gives up on a timeout, and in the
        /// database methods on communication errors too. For example, a timeout in AS_GetParams
        /// yields "System.TimeoutException" followed directly by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
        #region Constructorcito
        public KNmPcate()
        {}

        /// <summary>
        /// Reconnect step used by the retrying methods before they repeat a failed call.
        /// </summary>
        private void InicializaServer()
        {
            // Rebuilds the channel from the values that the last Set_Appserver call stored.
            Set_Appserver(g_valueA, g_valueB);
            // Replays the last ProgramLogin input on the new channel, and a result of 1 ends the
            // retry with a COMException carrying the service's error text. A communication or
            // timeout failure inside ProgramLogin comes back as 0, so it does not stop here, and
            // the caller's repeated call runs next.
            if (ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(this.g_Txterror);
        }
        public void Set_Appserver(string valueA, string valueB)
        {
            // Kept so that InicializaServer can rebuild the same connection later.
            g_valueA = valueA;
            g_valueB = valueB;
            KactusDiscovery.ServiceWrapper<KNmPcateBD.ServiceReference.IKNmPcateWCF> WCF;
            WCF = new KactusDiscovery.ServiceWrapper<KNmPcateBD.ServiceReference.IKNmPcateWCF>(valueA, valueB);
            // The previous channel, often broken when a reconnect gets here, is aborted so its
            // connection is not left open.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Every later call goes through this channel, and it is cast to IClientChannel
            // wherever Abort, Close or State is needed.
            com = WCF.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel throws on Close, so it is aborted instead, and a channel in any
        /// other state gets a graceful Close.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
        }
        #endregion

        #region Variables globales
        /// <summary>
        /// Null until Set_Appserver runs. A call through it before then throws
        /// NullReferenceException, which the last catch clause of each method turns into a
        /// COMException.
        /// </summary>
        private KNmPcateBD.ServiceReference.IKNmPcateWCF com;
        /// <summary>
        /// Last input given to ProgramLogin, which InicializaServer replays after a reconnect. It
        /// stays null if ProgramLogin was never called.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login, and g_Txterror becomes the
        /// exception message when that replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;
        #endregion

        #region IAppServer
        /// <summary>
        /// Catch order matters here. FaultException derives from CommunicationException, so it has
        /// to come first, or a service fault would trigger a reconnect and retry instead of being
        /// reported.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnObj;
            try
            {
                returnObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller gets a null variant
                // rather than nothing.
                if (returnObj == null)
                    return DBNull.Value;
                else
                    return returnObj;
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException)
            {
                // Reconnects and repeats the call once. An exception from this repeat is not
                // caught by the sibling catch clauses, so it reaches the caller as the .NET
                // exception itself, not as a COMException.
                InicializaServer();
                returnObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnObj == null)
                    return DBNull.Value;
                else
                    return returnObj;
            }
            catch (System.TimeoutException)
            {
                // Unlike the AS_ methods further down, a timeout here also reconnects and retries
                // once.
                InicializaServer();
                returnObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnObj == null)
                    return DBNull.Value;
                else
                    return returnObj;
            }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service takes Params as an object[], so the COM values are normalized first. A
            // null CommandText becomes "", DBNull becomes "", and any non-array is wrapped, so
            // DBNull gives [""] and a single value 7 gives [7].
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] o;
            // An array coming from COM is sent as it is.
            if (Params is object[])
                o = (object[])Params;
            else
            {
                o = new object[1];
                o[0] = Params;
            }
            object returnObj;

            try
            {
                returnObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                // Params is reset to "" after the call, so whatever the service writes back into o
                // is not returned; only RecsOut, OwnerData and the result flow back.
                Params = "";
                return returnObj;
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                returnObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return returnObj;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                returnObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return returnObj;
            }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] o;
            // Anything other than DBNull has to be an object[] already. This cast runs before the
            // try, so a wrong type reaches the caller as InvalidCastException rather than
            // COMException.
            if (!(Data is DBNull))
                o = (object[])Data;
            else
            {
                // DBNull is replaced by a one-element array holding an empty string.
                o = new object[1];
                o[0] = "";
            }

            try { return com.AS_DataRequest(ProviderName, o); }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException)
            {
                // Retries once after a reconnect, but only for communication errors; a timeout is
                // reported with the inactivity text and is not retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry rule as AS_DataRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry rule as AS_DataRequest, and OwnerData is passed
                // back by reference from whichever attempt succeeds.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry rule as AS_DataRequest.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Never reconnects. Communication errors are passed on with their own message, and
        /// timeouts with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        #endregion

        #region wcf method
        /// <summary>
        /// A result of 1 is what InicializaServer treats as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays this input even if the call
                // then fails.
                g_data_in = p_data_in;
                object[] oBUS_NmPcate = (object[])p_data_in;
                object[] oBUS_NmPcate_a;
                int returnValue = com.ProgramLogin(oBUS_NmPcate, out oBUS_NmPcate_a, out p_txtError);
                p_data_out = oBUS_NmPcate_a;
                return returnValue;
            }
            catch(FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex)
            {
                // This method does not reconnect, because InicializaServer itself calls it.
                // Communication and timeout errors return 0 with the error text, and p_data_out
                // holds a boxed 0 rather than an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch(System.TimeoutException ex) 
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.Message); }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Lo_Param;
            // DBNull becomes [""]. Any other value has to be an object[], and that cast runs
            // outside the try, so a wrong type escapes as InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                Lo_Param = new object[1];
                Lo_Param[0] = "";
            }
            else
                Lo_Param = (object[])pDataIN;
            try
            {
                object[] Lo_ResParam;
                // No reconnect here: communication and timeout errors both become the type name
                // plus the inactivity text.
                int intEjecuto = com.Generic(Lo_Param, out Lo_ResParam);
                pDataOUT = Lo_ResParam;
                return intEjecuto;
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// From here on, messages put two spaces between the type name and the text. For example, a
        /// timeout gives "System.TimeoutException", two spaces, then the inactivity text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // A failure is only reported as a COMException, with no reconnect.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // naming InvalidCastException.
                object[] oBUS_NmPcate = (object[])pArrPrograma;
                object[] oBUS_NmPcate_a;
                com.BuscarPathProgramaArreglo(oBUS_NmPcate, pStParams, pStTipUsua, pStCodUsua, out oBUS_NmPcate_a);
                pDataOUT = oBUS_NmPcate_a;
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] oBUS_NmPcate = (object[])pDataIN;
                // Returns the service's integer unchanged, and a non-array input is reported as a
                // COMException.
                return com.GenerarRMT(oBUS_NmPcate);
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] oBUS_NmPcate = (object[])pDataIN;
                // Nothing comes back on success, and any failure surfaces only as a COMException.
                com.AsignaEmpresa(oBUS_NmPcate);
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch (CommunicationException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.TimeoutException ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A non-array input fails inside the try and is reported as a COMException, not
                // retried.
                object[] oBUS_NmPcate = (object[])pDataIN;
                object[] oBUS_NmPcate_a;
                int returnValue = com.EjecutarSQL(oBUS_NmPcate, out oBUS_NmPcate_a, out pStError);
                pDataOUT = oBUS_NmPcate_a;
                return returnValue;
            }
            catch (FaultException bad_generic_ex) { throw new System.Runtime.InteropServices.COMException(bad_generic_ex.Message); }
            catch(CommunicationException)
            {
                // Reconnects and repeats once on a communication error or a timeout, like
                // AS_ApplyUpdates. The cast is redone because the try block's locals are out of
                // scope here, and an exception from this repeat escapes unwrapped.
                InicializaServer();
                object[] oBUS_NmPcate = (object[])pDataIN;
                object[] oBUS_NmPcate_a;
                int returnValue = com.EjecutarSQL(oBUS_NmPcate, out oBUS_NmPcate_a, out pStError);
                pDataOUT = oBUS_NmPcate_a;
                return returnValue;
            }
            catch (System.TimeoutException)
            {
                // The timeout path repeats the same single reconnect and retry.
                InicializaServer();
                object[] oBUS_NmPcate = (object[])pDataIN;
                object[] oBUS_NmPcate_a;
                int returnValue = com.EjecutarSQL(oBUS_NmPcate, out oBUS_NmPcate_a, out pStError);
                pDataOUT = oBUS_NmPcate_a;
                return returnValue;
            }
            catch (System.Exception ex) { throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        #endregion
    }
}
