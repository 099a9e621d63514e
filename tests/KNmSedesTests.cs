/*
 * Runs KNmSedes end to end against an in-process AppServerStub over net.tcp. One Servidor fixture
 * is opened on a free loopback port and shared by every test in the class. Each test connects
 * through Conectar under its own user names, then checks both the values the client returns and
 * the lines left in the stub's static Registro. Registro and the stub's stored data are static, so
 * they survive Reabrir and carry over from test to test. For that reason the log assertions count
 * exact lines whose user and provider names appear in only one test.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using AppServer;
using KNmSedesBD;
using Xunit;

namespace KNmSedesBD.Tests
{
    /// <summary>
    /// xUnit builds this once for the whole test class and disposes it after the last test, so
    /// every test and every Reabrir reuse the same port.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly int Puerto;
        public ServiceHost Host;

        public Servidor()
        {
            // Port 0 makes the OS choose a free loopback port. The listener is stopped straight
            // away so that the service host can bind that same number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Host = AppServerStub.Abrir(Puerto);
        }

        /// <summary>
        /// Aborting the host drops every open session. Clients then hold channels to a server that
        /// no longer knows them, while the static data in the stub stays.
        /// </summary>
        public void Reabrir()
        {
            Host.Abort();
            Host = AppServerStub.Abrir(Puerto);
        }

        public void Dispose()
        {
            Host.Abort();
        }
    }

    public class KNmSedesTests : IClassFixture<Servidor>
    {
        private readonly Servidor servidor;
        /// <summary>
        /// Shared by all ref OwnerData arguments in a test, since the client and stub pass it by
        /// reference.
        /// </summary>
        private object owner;

        public KNmSedesTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Each KNmSedes opens its own session. The stub creates one instance per session, so the
        /// user name logged in here is what later Registro lines show inside the brackets.
        /// </summary>
        private KNmSedes Conectar(string usuario)
        {
            KNmSedes sedes = new KNmSedes();
            sedes.Set_Appserver("localhost", servidor.Puerto.ToString());
            object salida;
            string error;
            Assert.Equal(0, sedes.ProgramLogin(new object[] { usuario }, out salida, out error));
            return sedes;
        }

        /// <summary>
        /// Counts exact line matches under the same lock the stub takes when it appends. A format
        /// change in the stub's Registrar breaks these equalities.
        /// </summary>
        private static int Registrados(string linea)
        {
            lock (AppServerStub.Registro)
            {
                return AppServerStub.Registro.Count(l => l == linea);
            }
        }

        private object Leer(KNmSedes sedes, string proveedor, ref object parametros, string comando = "")
        {
            int leidas;
            return sedes.AS_GetRecords(proveedor, -1, out leidas, 0, comando, ref parametros, ref owner);
        }

        private void Aplicar(KNmSedes sedes, string proveedor, object filas)
        {
            int errores;
            // The stub's AS_ApplyUpdates returns null. The test expects the client to hand that
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, sedes.AS_ApplyUpdates(proveedor, filas, 0, out errores, ref owner));
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error()
        {
            KNmSedes sedes = Conectar("ana");
            object salida;
            string error;
            Assert.Equal(0, sedes.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            // An empty user makes the stub return 1 with its error text.
            Assert.Equal(1, sedes.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void Datos_del_proveedor_van_y_vuelven()
        {
            KNmSedes sedes = Conectar("luis");
            object filas = new object[] { new object[] { 1, "Cali" }, new object[] { 2, "Pasto" } };
            Aplicar(sedes, "ciudades", filas);
            Assert.Contains("ciudades", ((string)sedes.AS_GetProviderNames()).Split(','));
            int leidas;
            object parametros = DBNull.Value;
            // Counts the rows of an array payload: the two rows stored by Aplicar give 2.
            Assert.Equal(filas, sedes.AS_GetRecords("ciudades", -1, out leidas, 0, "", ref parametros, ref owner));
            Assert.Equal(2, leidas);
            // "vacio" has no stored data, so the stub throws a FaultException. The test expects it
            // to reach the caller as a COMException that still names the provider.
            COMException e = Assert.Throws<COMException>(() => Leer(sedes, "vacio", ref parametros));
            Assert.Contains("vacio", e.Message);
        }

        [Fact]
        public void AS_GetRecords_normaliza_Params_y_CommandText()
        {
            KNmSedes sedes = Conectar("reglas");
            Aplicar(sedes, "reglas", 1);
            object parametros = DBNull.Value;
            // A null command text and DBNull parameters are expected to reach the stub as "" and
            // an array holding one "". Those values then come back through the ref argument.
            Leer(sedes, "reglas", ref parametros, null);
            Assert.Equal(new object[] { "" }, parametros);
            // A lone 5 is expected to be wrapped as [5]. An array is expected to pass through
            // unchanged, which the next assertion checks on the ref value.
            parametros = 5;
            Leer(sedes, "reglas", ref parametros);
            parametros = new object[] { 1, "x" };
            Leer(sedes, "reglas", ref parametros);
            Assert.Equal(new object[] { 1, "x" }, parametros);
            Assert.Equal(1, Registrados("AS_GetRecords [reglas] \"reglas\" -1 0 \"\" [\"\"]"));
            Assert.Equal(1, Registrados("AS_GetRecords [reglas] \"reglas\" -1 0 \"\" [5]"));
            Assert.Equal(1, Registrados("AS_GetRecords [reglas] \"reglas\" -1 0 \"\" [1, \"x\"]"));
        }

        [Fact]
        public void Execute_GetParams_RowRequest_y_DataRequest()
        {
            KNmSedes sedes = Conectar("pedro");
            object parametros = new object[] { "x", 3 };
            sedes.AS_Execute("ejecutar", "update", ref parametros, ref owner);
            Assert.Equal(new object[] { "x", 3 }, sedes.AS_GetParams("ejecutar", ref owner));
            Assert.Equal(new object[] { 7 }, sedes.AS_RowRequest("ejecutar", new object[] { 7 }, 1, ref owner));
            // DBNull is expected to become an array holding one "", which the stub echoes back.
            Assert.Equal(new object[] { "" }, sedes.AS_DataRequest("ejecutar", DBNull.Value));
            Assert.Equal(new object[] { 8 }, sedes.AS_DataRequest("ejecutar", new object[] { 8 }));
            // A non-array value is expected to fail on the client with an InvalidCastException,
            // surfaced as a COMException.
            COMException e = Assert.Throws<COMException>(() => sedes.AS_DataRequest("ejecutar", 5));
            Assert.Contains("System.InvalidCastException", e.Message);
        }

        [Fact]
        public void Llamadas_propias_del_servidor()
        {
            KNmSedes sedes = Conectar("marta");
            object salida;
            string error;
            // Generic is expected to apply the same DBNull rule as AS_DataRequest.
            Assert.Equal(0, sedes.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.InRange(sedes.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            sedes.ActualizarSalidas("P01");
            sedes.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(1, Registrados("ActualizarSalidas [marta] \"P01\""));
            Assert.Equal(1, Registrados("AsignaEmpresa [marta] [\"E1\"]"));
            sedes.BuscarPathProgramaArreglo(new object[] { "prog" }, "", "A", "marta", out salida);
            Assert.Equal(new object[] { "prog" }, salida);
            Assert.Equal(3, sedes.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.Equal(0, sedes.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void Sesion_caida_reconecta_solo_donde_se_espera()
        {
            KNmSedes lector = Conectar("caida1");
            KNmSedes sql = Conectar("caida2");
            KNmSedes generico = Conectar("caida3");
            KNmSedes ejecutor = Conectar("caida4");
            KNmSedes login = Conectar("caida5");
            Aplicar(lector, "caida", new object[] { 9 });
            // All five clients now hold sessions the server has dropped. The provider data stored
            // under "caida" outlives the reopen because the stub keeps it in a static dictionary.
            servidor.Reabrir();

            object parametros = DBNull.Value;
            Assert.Equal(new object[] { 9 }, Leer(lector, "caida", ref parametros));
            // Two login lines for caida1: one from Conectar and one from the client logging in
            // again after the drop. Both show an empty user because each new session starts with
            // usuario set to "".
            Assert.Equal(2, Registrados("ProgramLogin [] [\"caida1\"]"));
            object salida;
            string error;
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 2" }, out salida, out error));
            Assert.Equal(2, Registrados("ProgramLogin [] [\"caida2\"]"));
            // Generic and AS_Execute are expected not to reconnect, so the dropped session
            // surfaces as a COMException.
            Assert.Throws<COMException>(() => generico.Generic(new object[] { 1 }, out salida));
            Assert.Throws<COMException>(() => ejecutor.AS_Execute("caida", "", ref parametros, ref owner));
            // ProgramLogin is expected not to retry either. It still returns 0, sets the output to
            // 0 and puts the failure text in the error instead of throwing.
            Assert.Equal(0, login.ProgramLogin(new object[] { "caida5" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        // Mono leaves a channel Opened when its session drops, so the test faults it by hand.
        private static IClientChannel Fallar(KNmSedes sedes)
        {
            BindingFlags privado = BindingFlags.NonPublic | BindingFlags.Instance;
            // Reads the private field com of KNmSedes, which holds the client channel. Renaming
            // that field breaks this helper.
            IClientChannel canal = (IClientChannel)typeof(KNmSedes).GetField("com", privado).GetValue(sedes);
            RealProxy proxy = RemotingServices.GetRealProxy(canal);
            // The channel is a transparent proxy. Its RealProxy keeps the underlying communication
            // object in a private field named channel, and only that object can be put into the
            // Faulted state.
            object interno = proxy.GetType().GetField("channel", privado).GetValue(proxy);
            typeof(CommunicationObject).GetMethod("Fault", privado).Invoke(interno, null);
            Assert.Equal(CommunicationState.Faulted, canal.State);
            return canal;
        }

        [Fact]
        public void Dispose_cierra_o_aborta_el_canal()
        {
            // After Dispose on a healthy channel, any further call is expected to fail as a
            // COMException.
            KNmSedes viva = Conectar("viva");
            viva.Dispose();
            Assert.Throws<COMException>(() => viva.BuscarFechaServidor());
            KNmSedes caida = Conectar("caida");
            IClientChannel canal = Fallar(caida);
            caida.Dispose();
            // A faulted channel cannot be closed normally; Abort also moves it to Closed. This
            // state therefore shows that Dispose handled the faulted case without throwing.
            Assert.Equal(CommunicationState.Closed, canal.State);
        }
    }
}
