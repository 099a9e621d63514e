// Stand-in for the application server that KNmSedes reaches over IKNmSedesWCF, which can't be had
// here. It answers in memory from what it is sent, and records every call it gets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmSedesBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStub : IKNmSedesWCF
    {
        public static readonly List<string> Registro = new List<string>();
        private static readonly Dictionary<string, object> Datos = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();
        private string usuario = "";

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/IKNmSedesWCF; Enter para terminar");
            Console.ReadLine();
            host.Abort();
        }

        public static ServiceHost Abrir(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStub));
            KactusDiscovery.KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKNmSedesWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmSedesWCF"));
            host.Open();
            return host;
        }

        private void Registrar(string operacion, params object[] valores)
        {
            string linea = operacion + " [" + usuario + "] " + string.Join(" ", valores.Select(Texto));
            lock (Registro)
            {
                Registro.Add(linea);
            }
            Console.WriteLine(linea);
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
            {
                return "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
            }
            if (valor is string)
            {
                return "\"" + valor + "\"";
            }
            return valor == null ? "null" : valor.ToString();
        }

        private static void Guardar(Dictionary<string, object> tabla, string ProviderName, object valor)
        {
            lock (tabla)
            {
                tabla[ProviderName] = valor;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            Guardar(Datos, ProviderName, Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            object datos;
            lock (Datos)
            {
                if (!Datos.TryGetValue(ProviderName, out datos))
                {
                    throw new FaultException("El proveedor " + ProviderName + " no tiene datos");
                }
            }
            object[] filas = datos as object[];
            RecsOut = filas != null ? filas.Length : 1;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (Datos)
            {
                return string.Join(",", Datos.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            object valor;
            lock (Parametros)
            {
                Parametros.TryGetValue(ProviderName, out valor);
            }
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params);
            Guardar(Parametros, ProviderName, Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", (object)pDataIN);
            string user = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (user == "")
            {
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
