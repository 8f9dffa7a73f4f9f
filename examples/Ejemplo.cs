// La parte del cliente COM: crea KNmPaincBD.KNmPainc, se conecta, inicia sesión y hace unas llamadas.
// Argumentos: [host:puerto] [servicio] [usuario] [clave]

using System;
using KNmPaincBD;

class Ejemplo
{
    static void Main(string[] args)
    {
        KNmPainc servidor = new KNmPainc();
        // The same KNmPainc object is used through two interfaces: IKNmPainc for the Kactus calls
        // and Midas.IAppServer for the provider calls.
        IKNmPainc kactus = servidor;
        Midas.IAppServer appServer = servidor;
        kactus.Set_Appserver(args.Length > 0 ? args[0] : "127.0.0.1:8090", args.Length > 1 ? args[1] : "KNmPaincWCF");

        object datos;
        string error;
        // The array carries user and password. ServidorKactus answers 0 and fills datos, or
        // answers 1 with a message in error when the user is empty.
        int resultado = kactus.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "admin", args.Length > 3 ? args[3] : "clave" }, out datos, out error);
        Console.WriteLine("ProgramLogin: " + resultado + " " + error);
        if (resultado == 0)
        {
            Console.WriteLine("Datos: " + string.Join(", ", (object[])datos));
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());

            int errores, registros;
            // DBNull.Value as parametros reaches the server as a one-element array holding an
            // empty string, as the tests check through AS_GetParams.
            object ownerData = null, parametros = DBNull.Value;
            // This stores the two names as the package of provider "Empleados". The AS_GetRecords
            // call below reads the same package back, so registros comes out as 2.
            appServer.AS_ApplyUpdates("Empleados", new object[] { "Ana", "Luis" }, 0, out errores, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
            object paquete = appServer.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " registros: " + string.Join(", ", (object[])paquete));

            resultado = kactus.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(", ", (object[])datos) + " " + error);
        }
        // Dispose closes the channel, and any later call on servidor fails with a COMException.
        servidor.Dispose();
    }
}
