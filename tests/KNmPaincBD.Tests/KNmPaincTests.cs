// Cada llamada de KNmPainc hecha como lo hace el cliente COM, contra el servidor de stubs/KNmPaincWCF.

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPaincBD;
using KNmPaincWCF;
using Xunit;

namespace KNmPaincBD.Tests
{
    public class ServidorFixture : IDisposable
    {
        public const string Direccion = "127.0.0.1:8091";
        private readonly ServiceHost host = ServidorKactus.Abrir(Direccion, "KNmPaincWCF");

        public void Dispose() { host.Close(); }
    }

    public class KNmPaincTests : IClassFixture<ServidorFixture>
    {
        /// <summary>
        /// Returns a KNmPainc that is already connected and logged in. The caller owns it and must
        /// dispose it, as each test does with using.
        /// </summary>
        private static KNmPainc Conectado(string direccion = ServidorFixture.Direccion)
        {
            KNmPainc kactus = new KNmPainc();
            kactus.Set_Appserver(direccion, "KNmPaincWCF");
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
            return kactus;
        }

        /// <summary>
        /// ServidorKactus runs in this same process, so its Console.WriteLine output lands in the
        /// captured writer. The finally block puts the previous writer back even when accion
        /// throws.
        /// </summary>
        private static string Consola(Action accion)
        {
            TextWriter anterior = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try { accion(); }
            finally { Console.SetOut(anterior); }
            return salida.ToString();
        }

        [Fact]
        public void Set_Appserver_conecta_con_el_servidor_de_la_direccion_dada()
        {
            using (KNmPainc kactus = new KNmPainc())
            {
                kactus.Set_Appserver(ServidorFixture.Direccion, "KNmPaincWCF");
                // Client and server share one machine clock, so the server date must fall within
                // the last minute.
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
                // Calling Set_Appserver again on the same object repoints it to port 8099, where
                // nothing listens, so the next call must throw.
                Assert.ThrowsAny<Exception>(() =>
                {
                    kactus.Set_Appserver("127.0.0.1:8099", "KNmPaincWCF");
                    kactus.BuscarFechaServidor();
                });
            }
        }

        [Fact]
        public void ProgramLogin_devuelve_0_y_los_datos_o_1_y_el_error_del_servidor()
        {
            using (KNmPainc kactus = new KNmPainc())
            {
                kactus.Set_Appserver(ServidorFixture.Direccion, "KNmPaincWCF");
                object datos;
                string error;
                // The empty user is refused before any session starts. The following login with
                // "ana" on the same object then succeeds.
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
                Assert.Equal("Usuario no válido", error);
                Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal("ana", ((object[])datos)[0]);
                // The server's DateTime survives the trip as a DateTime inside the object array.
                Assert.IsType<DateTime>(((object[])datos)[1]);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords_guardan_y_leen_el_paquete_del_proveedor()
        {
            using (KNmPainc kactus = Conectado())
            {
                Midas.IAppServer appServer = kactus;
                int errores, registros;
                object ownerData = null, parametros = DBNull.Value;
                // The server returns null here, and the caller receives DBNull.Value.
                Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Empleados", new object[] { "Ana", "Luis" }, 0, out errores, ref ownerData));
                Assert.Equal(0, errores);

                // RecsOut is the length of the stored array: { "Ana", "Luis" } gives 2.
                Assert.Equal(new object[] { "Ana", "Luis" }, appServer.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData));
                Assert.Equal(2, registros);
                // The server copies CommandText into OwnerData, and a null CommandText comes back
                // as an empty string.
                Assert.Equal("", ownerData);
                // The DBNull.Value sent as Params was stored on the server as { "" }.
                Assert.Equal(new object[] { "" }, appServer.AS_GetParams("Empleados", ref ownerData));

                // A scalar Params is stored on the server as the one-element array { "x" }, while
                // the ref variable itself comes back as an empty string.
                parametros = "x";
                appServer.AS_GetRecords("Empleados", -1, out registros, 0, "SELECT", ref parametros, ref ownerData);
                Assert.Equal("SELECT", ownerData);
                Assert.Equal("", parametros);
                Assert.Equal(new object[] { "x" }, appServer.AS_GetParams("Empleados", ref ownerData));
            }
        }

        [Fact]
        public void Las_otras_llamadas_de_proveedor_devuelven_lo_que_responde_el_servidor()
        {
            using (KNmPainc kactus = Conectado())
            {
                Midas.IAppServer appServer = kactus;
                int errores;
                object ownerData = null, parametros = new object[] { 7, "b" };
                appServer.AS_ApplyUpdates("Cargos", new object[] { "Jefe" }, 0, out errores, ref ownerData);
                // Contains rather than Equal is needed because the provider table is static and
                // shared by all sessions. Providers from other tests, such as "Empleados" or
                // "Reinicio", can appear in the comma-joined list.
                Assert.Contains("Cargos", (string)appServer.AS_GetProviderNames());
                appServer.AS_Execute("Cargos", "UPDATE", ref parametros, ref ownerData);
                // AS_Execute stored these params under "Cargos", and AS_GetParams returns them
                // unchanged.
                Assert.Equal(new object[] { 7, "b" }, appServer.AS_GetParams("Cargos", ref ownerData));
                Assert.Equal("fila", appServer.AS_RowRequest("Cargos", "fila", 1, ref ownerData));
                Assert.Equal(new object[] { "d" }, appServer.AS_DataRequest("Cargos", new object[] { "d" }));
                // A DBNull.Value Data arrives as { "" } and is echoed back as it arrived.
                Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("Cargos", DBNull.Value));
            }
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            using (KNmPainc kactus = Conectado())
                Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void Generic_devuelve_el_resultado_y_los_datos_del_servidor()
        {
            using (KNmPainc kactus = Conectado())
            {
                object datos;
                Assert.Equal(2, kactus.Generic(new object[] { "a", 1 }, out datos));
                Assert.Equal(new object[] { "a", 1 }, datos);
                // DBNull.Value reaches the server as { "" }, so the result is its length, 1, and
                // the same array comes back.
                Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);
            }
        }

        [Fact]
        public void ActualizarSalidas_y_AsignaEmpresa_llegan_al_servidor()
        {
            using (KNmPainc kactus = Conectado())
            {
                // The assertions check what the server printed, since ActualizarSalidas and
                // AsignaEmpresa return nothing.
                Assert.Contains("ActualizarSalidas: NMPAINC", Consola(() => kactus.ActualizarSalidas("NMPAINC")));
                Assert.Contains("AsignaEmpresa: 01,Empresa", Consola(() => kactus.AsignaEmpresa(new object[] { "01", "Empresa" })));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_y_GenerarRMT_devuelven_la_respuesta_del_servidor()
        {
            using (KNmPainc kactus = Conectado())
            {
                object rutas;
                kactus.BuscarPathProgramaArreglo(new object[] { "NMPAINC", "NMLIQUI" }, "", "U", "admin", out rutas);
                // The server maps each program name to "Kactus/" + name + ".exe", keeping the
                // order.
                Assert.Equal(new object[] { "Kactus/NMPAINC.exe", "Kactus/NMLIQUI.exe" }, rutas);
                // GenerarRMT answers with the number of elements sent: three here.
                Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_devuelve_resultado_datos_y_error_del_servidor()
        {
            using (KNmPainc kactus = Conectado())
            {
                object datos;
                string error;
                Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                Assert.Equal(new object[] { "SELECT 1" }, datos);
                Assert.Equal("", error);
                // An empty statement gives 1 and a message, instead of throwing.
                Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("Sentencia SQL vacía", error);
            }
        }

        [Fact]
        public void Los_errores_llegan_al_cliente_como_COMException()
        {
            // This object never logs in, so its server session has logueado false. The
            // FaultException text arrives unchanged as the COMException Message.
            using (KNmPainc kactus = new KNmPainc())
            {
                kactus.Set_Appserver(ServidorFixture.Direccion, "KNmPaincWCF");
                object datos;
                Assert.Equal("La sesión no ha iniciado: ejecute ProgramLogin", Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out datos)).Message);
            }
            using (KNmPainc kactus = Conectado())
            {
                int registros;
                object ownerData = null, parametros = "";
                // "NoExiste" was never stored through AS_ApplyUpdates, so looking up its package
                // fails.
                Assert.Equal("Proveedor desconocido: NoExiste", Assert.Throws<COMException>(() => kactus.AS_GetRecords("NoExiste", -1, out registros, 0, "", ref parametros, ref ownerData)).Message);
                // A string sent where an array is expected surfaces as a COMException whose
                // message starts with the InvalidCastException type name.
                Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => kactus.GenerarRMT("no es arreglo")).Message);
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KNmPainc kactus = Conectado();
            kactus.Dispose();
            // After Dispose, the closed channel's ObjectDisposedException is named in the
            // COMException message.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Tras_reiniciar_el_servidor_vuelve_a_iniciar_sesion_y_repite_la_llamada()
        {
            // A separate port, so closing and reopening this host never disturbs the fixture's
            // server on 8091.
            const string direccion = "127.0.0.1:8092";
            ServiceHost host = ServidorKactus.Abrir(direccion, "KNmPaincWCF");
            using (KNmPainc kactus = Conectado(direccion))
            {
                int errores, registros = 0;
                object ownerData = null, parametros = "", datos;
                string error;
                // Each call is wrapped as Func<object> so the loop can restart the host before
                // invoking it. The int from EjecutarSQL is boxed and is never null.
                Func<object>[] llamadas =
                {
                    () => kactus.AS_ApplyUpdates("Reinicio", new object[] { "A", "B" }, 0, out errores, ref ownerData),
                    () => kactus.AS_GetRecords("Reinicio", -1, out registros, 0, "", ref parametros, ref ownerData),
                    () => kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error),
                };
                foreach (Func<object> llamada in llamadas)
                {
                    // A restart drops the server session, which starts again with logueado false.
                    // A non-null result therefore requires KNmPainc to reconnect and log in again
                    // before repeating the call.
                    host.Close();
                    host = ServidorKactus.Abrir(direccion, "KNmPaincWCF");
                    Assert.NotNull(llamada());
                }
                // The package { "A", "B" } outlives the restarts because the provider table is
                // static in this process, so AS_GetRecords still counts 2.
                Assert.Equal(2, registros);

                // With the host closed and not reopened, ProgramLogin reports the failure as 1
                // with a non-empty error instead of throwing.
                host.Close();
                Assert.Equal(1, kactus.ProgramLogin(new object[] { "admin", "clave" }, out datos, out error));
                Assert.NotEqual("", error);
            }
        }
    }
}
