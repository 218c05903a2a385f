/*
 * Exposes a remote application server to COM clients by forwarding each call to a WCF service
 * channel. Each member takes loosely typed COM arguments, turns DBNull or single values into the
 * object arrays the service contract expects, and calls the channel held in com. Every failure is
 * rethrown as a COMException, and some members rebuild the channel and log in again before
 * repeating the call once. Set_Appserver must run first, because it creates the channel, and
 * ProgramLogin must run before a reconnect, because InicializaServer replays the login input that
 * ProgramLogin stores.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
namespace KBiEmpdoBD
{
    /// <summary>
    /// COM clients bind to this interface through this GUID and, when early bound, through the
    /// order of its members, so changing either changes what already registered clients see.
    /// </summary>
    [Guid("0406EEF6-B3F9-465B-8EF5-3CC7C5234444")]
    [ComVisible(true)]
    public interface IKBiEmpdo
    {
        /// <summary>
        /// The other members call the channel that this creates, so it has to be called before any
        /// of them.
        /// </summary>
        void Set_Appserver(String host, String port);
        /// <summary>
        /// InicializaServer treats a result of 1 as a failed login and reads the reason from
        /// p_txtError.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
            void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual also exposes the class's own members, including the AS_ members that are not on
    /// IKBiEmpdo, to both early and late bound clients, and the ProgId lets a client create the
    /// object by name.
    /// </summary>
    [Guid("73F6F6DB-6962-4165-8F7D-647E05DE8197"),
   
    ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KBiEmpdoBD.KBiEmpdo")]
    public class KBiEmpdo : IKBiEmpdo, Midas.IAppServer, IDisposable
    {
        #region Manejo Conexión
        /// <summary>
        /// This is null until Set_Appserver runs, and it is replaced on every Set_Appserver,
        /// including reconnects. A call made while it is null raises a NullReferenceException,
        /// which the last catch of each member turns into a COMException.
        /// </summary>
        ServiceReference.IKBiEmpdoWCF com;
        /// <summary>
        /// This text follows the exception type name in the errors raised for timeouts and for some
        /// communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// This holds the input of the last ProgramLogin call so that InicializaServer can repeat
        /// that login after a reconnect. g_data_out and g_Txterror only receive the results of that
        /// repeated login.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;
         
        /// <summary>
        /// This rebuilds the channel from the stored host and port, then logs in again with the
        /// stored input. Without the new login, the new channel would have no session state for the
        /// calls that are repeated after it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // ProgramLogin returns 0 instead of throwing when the server cannot be reached. A
            // reconnect that still cannot reach the server therefore returns normally, and the
            // repeated call that follows raises the error.
            if (ProgramLogin(g_data_in, out  g_data_out, out  g_Txterror) == 1)
            {
                // Mensaje Error 
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
#endregion Manejo Conexión
        /// <summary>
        /// Keeps the host and port so InicializaServer can rebuild the same channel after a
        /// connection loss. The previous channel is aborted, as its connection may already be lost.
        /// </summary>
        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // Only the channel is kept. It is cast to IClientChannel in this method and in
            // Dispose, so it must implement that interface.
            com = new ServiceWrapper<ServiceReference.IKBiEmpdoWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
#region Interfaces Nuevas
        /// <summary>
        /// The retrying members below repeat the call once after a reconnect. A second failure
        /// inside a catch block is not caught again and reaches the caller as it is. After a
        /// timeout, AS_ApplyUpdates and EjecutarSQL reconnect but do not repeat the call, because
        /// the server may already have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object return_val;

            try
            {
                return_val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors,
                        out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM client receives a Null
                // variant instead of an empty one.
                if (return_val == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return return_val;
                }

            }
            catch (FaultException exc)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one. Otherwise a fault reported by the server would cause a
                // reconnect and a second attempt. Only the server's message is passed on, without
                // a type name.
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return_val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors,
                        out ErrorCount, ref OwnerData);
                if (return_val == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return return_val;
                }
            }
            catch (TimeoutException exc)
            {
                // If the new login fails, the COMException from InicializaServer reaches the
                // caller in place of the timeout message below.
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                // The client receives the exception's type name followed directly by its message.
                // This includes a NullReferenceException raised when Set_Appserver has not been
                // called.
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object return_val;
            
            // handle all the null or empty value parameters here
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";

            object[] myParams;
            // An object[] is passed through as it is, and any other single value is wrapped. For
            // example, 5 becomes [5].
            if (Params is object[])
            {
                myParams = (object[])Params;
            }
            else
            {
                myParams = new object[1];
                myParams[0] = Params;
            }

            try
            {
                return_val = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                Options, CommandText, ref myParams, ref OwnerData);

                // The client's Params is always set back to "", so any change the server makes to
                // myParams is not returned through the ref argument.
                Params = "";

                return return_val;
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return_val = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                Options, CommandText, ref myParams, ref OwnerData);

                Params = "";

                return return_val;
            }
            catch (TimeoutException)
            {
                // This is the only member that repeats its call after a timeout as well as after a
                // communication failure.
                InicializaServer();

                return_val = com.AS_GetRecords(ProviderName, Count, out RecsOut,
                Options, CommandText, ref myParams, ref OwnerData);

                Params = "";

                return return_val;
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIn = new object[1];

            // A Data that is neither DBNull nor an object[] fails this cast before the try. The
            // resulting InvalidCastException is therefore not reformatted by the catches below.
            if (!(Data is System.DBNull))
            {
                dataIn = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array [""].
                dataIn[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (TimeoutException exc)
            {
                // No reconnect is made here, so the next call uses the same channel.
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // There are no arguments to convert, and the server's result is returned
                // unchanged, including null.
                return com.AS_GetProviderNames();
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so the server's changes to it reach the COM
                // client.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded unconverted, unlike Data in AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                // Unlike the other AS_ members, a communication failure here is not followed by a
                // reconnect, and only the exception's message is passed on.
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }
#endregion
        #region Interfaces Viejas
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // This is stored before the cast and the call, so a later reconnect replays this
                // input even if this login fails.
                g_data_in = p_data_in;
                // A non-array argument throws InvalidCastException here. The last catch turns it
                // into a COMException.
                Object[] oaT_Parameters = (object[])p_data_in;

                object[] dataOUT;
                int resultado = com.ProgramLogin(oaT_Parameters, out dataOUT, out p_txtError);
                p_data_out = dataOUT;

                return resultado;
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                // Communication failures and timeouts are reported through the result and
                // p_txtError rather than by throwing. p_data_out receives a boxed 0 because out
                // arguments must be set on every path that returns.
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN = new object[1];

            // DBNull becomes [""], as in AS_DataRequest. Any other value is cast outside the try,
            // so a non-array value raises InvalidCastException unwrapped.
            if (pDataIN is System.DBNull)
            {
                dataIN[0] = "";
            }
            else
            {
                dataIN = (object[])pDataIN;
            }

            try
            {
                object[] dataOUT;
                int resultado = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;

                return resultado;
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                // No reconnect is made. The client sees the exception type name followed by the
                // inactivity message.
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                // From here on, two spaces separate the type name from the message, unlike in the
                // members above.
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The code is forwarded unchanged. A failure is rethrown without a reconnect.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument reaches the client as a
                // COMException from the last catch.
                object[] oaT_Parameters = (object[])pArrPrograma;
                object[] datOUT;
                com.BuscarPathProgramaArreglo(oaT_Parameters, pStParams, pStTipUsua, pStCodUsua, out datOUT);
                pDataOUT = datOUT;
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, an invalid argument becomes a COMException from
                // the last catch.
                object[] oaT_Parameters = (object[])pDataIN;

                return com.GenerarRMT(oaT_Parameters);
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The call returns nothing, so the only outcome the client sees is whether an
                // exception is raised.
                object[] oaT_Parameters = (object[])pDataIN;
                 com.AsignaEmpresa(oaT_Parameters);
                }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] oaT_Parameters = (object[])pDataIN;
                object[] o_data_out;
                int resultado = com.EjecutarSQL(oaT_Parameters, out o_data_out, out pStError);
                pDataOUT = o_data_out;
                return resultado;
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException)
            {
                // The locals of the try block are out of scope in this catch, so the repeated call
                // below casts pDataIN again. If that second call fails, the exception reaches the
                // caller as it is.
                InicializaServer();

                // Como la conexión se reestablecio rehago el envio del proceso
                object[] oaT_Parameters = (object[])pDataIN;
                object[] o_data_out;
                int resultado = com.EjecutarSQL(oaT_Parameters, out o_data_out, out pStError);
                pDataOUT = o_data_out;
                return resultado;
            }
            catch (TimeoutException exc)
            {
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // com keeps the closed channel, so later calls fail until Set_Appserver creates a
                // new one.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
