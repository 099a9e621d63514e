/*
 * Exposes to COM a client that forwards Midas IAppServer calls and a set of further operations to
 * a WCF service through the proxy held in com. Set_Appserver must run first to build that proxy,
 * and ProgramLogin should follow, since it records the login input that InicializaServer later
 * replays. On a CommunicationException or TimeoutException some methods reconnect, log in again
 * through InicializaServer and repeat the call once, while others report the failure as a
 * COMException carrying Message. Other failures are mostly rethrown as COMException, and Dispose
 * closes or aborts the channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
//Agregada para el Service Discovery
namespace KNmSedesBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("3221B980-C52D-40BA-B3A4-B6A73259B740")]
    [ProgId("KNmSedesBD.KNmSedes")]
    public class KNmSedes : IAppServer, IKNmSedes, IDisposable
    {
        /// <summary>
        /// Text used as the COMException message for timeouts that are not retried and for
        /// communication failures in several methods; it asks the user to log in again after
        /// inactivity.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Service proxy built by Set_Appserver; it stays null until then, so any service call made
        /// first fails. Set_Appserver and Dispose cast it to IClientChannel to abort or close it.
        /// </summary>
        KNmSedesBD.ServiceReference.IKNmSedesWCF com;
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer; g_data_out
        /// and g_Txterror only receive that replay's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Arguments of the last Set_Appserver call, kept so InicializaServer can build a new
        /// channel with the same settings.
        /// </summary>
        string g_valueA;
        string g_valueB;
        /// <summary>
        /// Creates no channel; Set_Appserver has to be called before any service method.
        /// </summary>
        public KNmSedes()
        {
        }
        //Para reconectar Automaticamente si hay un timeout
        private void InicializaServer()
        {
            // Rebuilds the channel with the stored values, aborting the old one, then logs in
            // again with the stored input. A login result of 1 is treated as failure and raised
            // with the service's error text. A communication failure during this login makes
            // ProgramLogin return 0, so nothing is thrown here and the caller's repeat runs on the
            // new channel.
            Set_Appserver(g_valueA,g_valueB);
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region IAppServer Members

        /// <summary>
        /// Sends the delta to the service and returns its result, replacing null with DBNull.Value
        /// so COM receives a null variant. A communication failure or timeout triggers one
        /// reconnect and login through InicializaServer and a single repeat of the call; if that
        /// repeat fails, its exception leaves the method without the COMException wrapping of the
        /// first attempt.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // Si obj es nulo, se devuelve un campo de datos nulo.
                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }
            }
            //En caso de haber un evento de Excepcion
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch has to come
                // first; a service-side fault is passed on with its own message and never causes a
                // reconnect.
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return obj;
                }
            }
            catch (Exception e)
            {
                // Any other exception, such as a null reference when no channel exists yet,
                // becomes a COMException whose text is the exception type name followed directly
                // by its message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// The contract needs an object array, so the inputs are normalized first: a null
        /// CommandText becomes an empty string, a DBNull Params becomes "", and any non-array value
        /// is wrapped. For example, Params = 5 is sent as {5} and Params = DBNull as {""}, while an
        /// existing array is passed on unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] ObjParams;
            if (!(Params is object[]))
            {
                ObjParams = new object[1];
                ObjParams[0] = Params;
            }
            else
            {
                ObjParams = (object[])Params;
            }
            try
            {
                // RecsOut and OwnerData are filled straight from the service; because Params is
                // then replaced by the array, a caller that passed a scalar gets a one-element
                // array back.
                object dataSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParams, ref OwnerData);
                // The parameter values the service returns go back to the caller.
                Params = ObjParams;
                return dataSalida;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same reconnect and single repeat as AS_ApplyUpdates, reusing the already
                // normalized ObjParams.
                InicializaServer();
                object dataSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParams, ref OwnerData);
                Params = ObjParams;
                return dataSalida;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object dataSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParams, ref OwnerData);
                Params = ObjParams;
                return dataSalida;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Data must be an object array or DBNull; DBNull is sent as {""}, and any other type fails
        /// the cast and comes back as a COMException. ObjParams is declared before the try so the
        /// repeat after a communication failure resends the same array. Unlike AS_ApplyUpdates, a
        /// timeout here is not retried and is reported with Message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ObjParams = null;
            try
            {
                if (!(Data is DBNull))
                {
                    ObjParams = (object[])Data;
                }
                else
                {
                    ObjParams = new object[1];
                    ObjParams[0] = "";
                }
                return com.AS_DataRequest(ProviderName, ObjParams);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ObjParams);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Asks the service for its provider names; only a communication failure leads to a
        /// reconnect and one repeat, while a timeout is reported with Message.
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
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Returns the provider's parameters with OwnerData passed both ways; error handling
        /// matches AS_GetProviderNames.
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
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Forwards the row request unchanged; error handling matches AS_GetProviderNames, so only
        /// communication failures are retried.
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
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Runs a command on the provider with Params and OwnerData passed both ways. No failure is
        /// retried: a communication failure is reported with its own message, and a timeout with
        /// the type name and Message.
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
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        /// <summary>
        /// Stores both values before building the channel, so a later InicializaServer rebuilds
        /// with the same settings. Calling it again replaces the current channel.
        /// </summary>
        public void Set_Appserver(string valueA,string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // A reconnect replaces a channel whose session may be gone, so the old one is aborted.
            if (this.com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The wrapper receives both values unchanged; its Channel becomes the proxy used by
            // every later call.
            KactusDiscovery.ServiceWrapper<KNmSedesBD.ServiceReference.IKNmSedesWCF> wrapper = new KactusDiscovery.ServiceWrapper<KNmSedesBD.ServiceReference.IKNmSedesWCF>(valueA, valueB);
            this.com = wrapper.Channel;
        }
        /// <summary>
        /// Stores the input before casting it, so InicializaServer can replay it even when this
        /// login fails. p_data_in must be an object array; otherwise the cast error is raised as a
        /// COMException. On a communication failure or timeout nothing is thrown: the method
        /// returns 0 with p_data_out set to a boxed 0 and p_txtError to the exception message, so a
        /// result of 0 alone does not show whether the service was reached.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                object[] pData = (object[])p_data_in;
                object[] user_out;
                int Resp = com.ProgramLogin(pData, out user_out, out p_txtError);
                p_data_out = user_out;
                return Resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// DBNull input is sent as {""}; anything else must be an object array. The cast runs
        /// before the try, so a wrong type escapes as InvalidCastException rather than as a
        /// COMException. Nothing is retried: communication failures and timeouts are both reported
        /// with the type name and Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrDataIN;
            if (pDataIN is DBNull)
            {
                pArrDataIN = new object[1];
                pArrDataIN[0] = "";
            }
            else
            {
                pArrDataIN = (object[])pDataIN;
            }
            try
            {
                object[] pArrDataOUT;
                int Resp = com.Generic(pArrDataIN, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
                return Resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the date from the service with no retry; here and in the methods below, the type
        /// name and the message are separated by two spaces.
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
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Passes the code to the service; failures are reported as in BuscarFechaServidor, with no
        /// retry.
        /// </summary>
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
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// pArrPrograma must be an object array; a wrong type is caught by the last catch and
        /// reported as a COMException. The service's output array is handed back as pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] pArrDataOUT;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Casts the input to an object array inside the try and returns the service's result
        /// directly; no failure is retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pArrDataIN = (object[])pDataIN;
                return com.GenerarRMT(pArrDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Same shape as GenerarRMT, but with no result to return.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pArrDataIN = (object[])pDataIN;
                com.AsignaEmpresa(pArrDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Runs the request and passes back the output array, the error text and the result. A
        /// communication failure or timeout leads to one reconnect and login and a single repeat;
        /// the input is cast again because locals from the try are out of scope in a catch. An
        /// exception from the repeat leaves the method unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pArrDataIN = (object[])pDataIN;
                object[] pArrDataOUT;
                int Resp = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return Resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] pArrDataIN = (object[])pDataIN;
                object[] pArrDataOUT;
                int Resp = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return Resp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pArrDataIN = (object[])pDataIN;
                object[] pArrDataOUT;
                int Resp = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return Resp;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        //Metodo Dispose
        public void Dispose()
        {
            // Close on a faulted channel throws, so a faulted channel is aborted and any other one
            // is closed normally; when no channel was ever created, nothing is done.
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)com;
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
    }
}
