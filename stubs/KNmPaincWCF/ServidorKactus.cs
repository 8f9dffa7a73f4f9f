// Stand-in for the Kactus application server: the WCF service behind IKNmPaincWCF, hosted on
// net.tcp. Every answer is computed from what it was sent or has stored.

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KNmPaincBD.ServiceReference;

namespace KNmPaincWCF
{
    // Mono sólo envía al cliente el mensaje de una FaultException con IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IKNmPaincWCF
    {
        // Una sola tabla para todas las sesiones: proveedor -> último paquete, y sus parámetros.
        private static readonly ConcurrentDictionary<string, object> paquetes = new ConcurrentDictionary<string, object>();
        private static readonly ConcurrentDictionary<string, object> parametros = new ConcurrentDictionary<string, object>();
        private bool logueado;

        public static ServiceHost Abrir(string direccion, string servicio)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmPaincWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + direccion + "/" + servicio);
            KactusDiscovery.TiposConocidos.Aplicar(endpoint);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? args[0] : "127.0.0.1:8090", args.Length > 1 ? args[1] : "KNmPaincWCF");
            Console.WriteLine("Servidor Kactus en " + host.Description.Endpoints[0].Address + " (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }

        private void Sesion()
        {
            if (!logueado)
                throw new FaultException("La sesión no ha iniciado: ejecute ProgramLogin");
        }

        private object Paquete(string ProviderName)
        {
            Sesion();
            object paquete;
            if (!paquetes.TryGetValue(ProviderName, out paquete))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return paquete;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (usuario == "")
            {
                pStError = "Usuario no válido";
                return 1;
            }
            logueado = true;
            pDataOUT = new object[] { usuario, DateTime.Now };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object paquete = Paquete(ProviderName);
            parametros[ProviderName] = Params;
            OwnerData = CommandText;
            RecsOut = paquete is Array ? ((Array)paquete).Length : 1;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", paquetes.Keys.OrderBy(nombre => nombre));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            object valor;
            parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            parametros[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(programa => (object)("Kactus/" + programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            Console.WriteLine("AsignaEmpresa: " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            string sentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { sentencia };
            pStError = sentencia == "" ? "Sentencia SQL vacía" : "";
            return sentencia == "" ? 1 : 0;
        }
    }
}
