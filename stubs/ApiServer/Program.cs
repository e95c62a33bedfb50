// Stand-in for the REST back end: starts Servidor on a prefix (default http://localhost:5000/) with a seed file.
using System;
using System.IO;
using System.Threading;

public static class ProgramaApiServer
{
    public static void Main(string[] args)
    {
        string prefijo = args.Length > 0 ? args[0] : "http://localhost:5000/";
        string archivo = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos.json");
        using (var servidor = new Servidor(prefijo, archivo))
        {
            servidor.Iniciar();
            Console.WriteLine("ApiServer escuchando en " + prefijo);
            new ManualResetEvent(false).WaitOne();
        }
    }
}
