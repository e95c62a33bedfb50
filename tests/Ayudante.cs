/*
 * Shared scaffolding for the scene tests: ConEscena starts the stub server on a free loopback
 * port, builds the example scene against that same URL and exposes helpers to drive and inspect
 * it. Accion runs a user command line and lets the loop run; Contar and Recibir hook listeners
 * onto GameEventSO assets to observe raises. xUnit builds one instance per test and disposes it
 * afterwards, so each test gets a fresh server that Dispose stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Events;

// Levanta el back end de prueba en un puerto libre y la escena del ejemplo contra él.
public abstract class ConEscena : IDisposable
{
    /// <summary>
    /// Computed once per process and shared by every test class.
    /// </summary>
    public static readonly string Raiz = BuscarRaiz();
    protected readonly Servidor servidor;
    protected readonly Escena escena;
    protected readonly string url;

    /// <summary>
    /// datos lets a derived test supply another JSON file; null falls back to the shared stub data.
    /// </summary>
    protected ConEscena(string datos = null)
    {
        url = $"http://localhost:{PuertoLibre()}/";
        servidor = new Servidor(url, datos ?? Path.Combine(Raiz, "stubs/ApiServer/datos.json"));
        servidor.Iniciar();
        escena = new Escena(url, Path.Combine(Raiz, "example/sesion.json"));
    }

    public void Dispose() => servidor.Dispose();

    protected DataManager Datos => escena.Datos;
    /// <summary>
    /// Null while no modal has been shown, otherwise the most recent one.
    /// </summary>
    protected string UltimoModal => escena.Modales.Count == 0 ? null : escena.Modales[escena.Modales.Count - 1];

    // Ejecuta una acción como la escribe el usuario en el ejemplo y deja correr el bucle.
    protected void Accion(string linea)
    {
        Program.Ejecutar(escena, linea);
        Host.RunLoop();
    }

    // Las filas de una lista (la 0 es el encabezado).
    public static List<T> Filas<T>(Transform contenido) where T : Component
    {
        var filas = new List<T>();
        // Starts at 1 to skip the header row at child index 0.
        for (int i = 1; i < contenido.childCount; i++) filas.Add(contenido.GetChild(i).gameObject.GetComponent<T>());
        return filas;
    }

    public static int PuertoLibre()
    {
        // Port 0 lets the OS pick a free port; the listener is stopped before returning so the
        // caller can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return puerto;
    }

    // Cuenta las veces que se lanza un evento.
    public static Func<int> Contar(GameEventSO evento)
    {
        int veces = 0;
        var go = new GameObject();
        // Wired while inactive and activated last, so the listener is enabled only once Event and
        // Response are set.
        go.SetActive(false);
        var oyente = go.AddComponent<GameEventListener>();
        oyente.Event = evento;
        oyente.Response = new UnityEvent();
        oyente.Response.AddListener(() => veces++);
        go.SetActive(true);
        // The count is read when the returned function is called, not when Contar returns.
        return () => veces;
    }

    public static List<string> Recibir(GameEventStringSO evento)
    {
        var recibidos = new List<string>();
        var go = new GameObject();
        go.SetActive(false);
        var oyente = go.AddComponent<GameEventStringListener>();
        oyente.Event = evento;
        oyente.Response = new StringEvent();
        // The returned list is live: it keeps growing as the event is raised.
        oyente.Response.AddListener(recibidos.Add);
        go.SetActive(true);
        return recibidos;
    }

    static string BuscarRaiz()
    {
        // Walks up parent folders from the test binary until one holds Program.sln.
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Program.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
