// The start: mono example/bin/Debug/net48/Example.exe [api url] [session file]. Builds the scene, prints the
// screens, then reads one action a line from standard input (the screen and mouse of the real program):
//   Screen.path args...   clicks that Button, or calls that public method with the arguments
//   Screen.path = value   types into that input field, picks that dropdown option, sets that toggle or field
//   tab                   presses Tab
// ApiController.method args calls the back end directly; its Modal messages are printed.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const BindingFlags Miembros = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Main(string[] args)
    {
        var escena = new Escena(args.Length > 0 ? args[0] : "http://localhost:5000/", args.Length > 1 ? args[1] : "example/sesion.json");
        int vistos = MostrarModales(escena, 0);
        foreach (Component pantalla in escena.Pantallas.Values) Console.Write(escena.Mostrar(pantalla));

        string linea;
        while ((linea = Console.ReadLine()) != null)
        {
            linea = linea.Trim();
            if (linea == "" || linea.StartsWith("#")) continue;
            Console.WriteLine("> " + linea);
            Component pantalla = null;
            try { pantalla = Ejecutar(escena, linea); }
            catch (Exception ex) { Console.WriteLine("Error: " + (ex.InnerException ?? ex).Message); }
            Host.RunLoop();
            vistos = MostrarModales(escena, vistos);
            if (pantalla != null) Console.Write(escena.Mostrar(pantalla));
        }
    }

    static int MostrarModales(Escena escena, int vistos)
    {
        foreach (string m in escena.Modales.Skip(vistos)) Console.WriteLine("Modal: " + m);
        return escena.Modales.Count;
    }

    public static Component Ejecutar(Escena escena, string linea)
    {
        if (linea == "tab")
        {
            Input.PressKey(KeyCode.Tab);
            return null;
        }
        int igual = linea.IndexOf('=');
        string[] partes = (igual < 0 ? linea : linea.Substring(0, igual)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string[] ruta = partes[0].Split('.');
        Component pantalla = ruta[0] == nameof(ApiController) ? escena.Api : null;
        if (pantalla == null && !escena.Pantallas.TryGetValue(ruta[0], out pantalla))
            throw new ArgumentException("Pantalla desconocida: " + ruta[0] + " (" + string.Join(", ", escena.Pantallas.Keys) + ")");

        object dueño = pantalla;
        for (int i = 1; i < ruta.Length - 1; i++) dueño = Paso(dueño, ruta[i]);
        string ultimo = ruta[ruta.Length - 1];

        if (igual >= 0)
        {
            string valor = linea.Substring(igual + 1).Trim();
            object campo = Paso(dueño, ultimo);
            switch (campo)
            {
                case TMP_InputField input: input.ActivateInputField(); input.text = valor; break;
                case TMP_Dropdown dropdown: dropdown.value = int.Parse(valor); break;
                case Toggle toggle: toggle.isOn = bool.Parse(valor); break;
                default:
                    FieldInfo f = Campo(dueño.GetType(), ultimo);
                    f.SetValue(dueño, Convert.ChangeType(valor, f.FieldType));
                    break;
            }
            return pantalla;
        }

        if (ruta.Length > 1 && Campo(dueño.GetType(), ultimo) != null && Paso(dueño, ultimo) is Button boton)
        {
            if (boton.interactable) boton.onClick.Invoke();
            else Console.WriteLine("Botón deshabilitado: " + ultimo);
            return pantalla;
        }
        string[] argumentos = partes.Skip(1).ToArray();
        MethodInfo metodo = dueño.GetType().GetMethods()
            .FirstOrDefault(m => m.Name == (ruta.Length > 1 ? ultimo : "") && m.GetParameters().Length == argumentos.Length)
            ?? throw new ArgumentException($"No hay método {ultimo} con {argumentos.Length} argumentos");
        metodo.Invoke(dueño, metodo.GetParameters().Select((p, i) => Convert.ChangeType(argumentos[i], p.ParameterType)).ToArray());
        return pantalla;
    }

    static FieldInfo Campo(Type tipo, string nombre)
    {
        for (; tipo != null; tipo = tipo.BaseType)
        {
            FieldInfo f = tipo.GetField(nombre, Miembros);
            if (f != null) return f;
        }
        return null;
    }

    // Un paso de la ruta: un campo, o el índice de una fila dentro del contenido de una lista.
    static object Paso(object dueño, string paso)
    {
        if (dueño is Transform lista && int.TryParse(paso, out int indice))
            return lista.GetChild(indice).gameObject.GetComponent<MonoBehaviour>();
        FieldInfo f = Campo(dueño.GetType(), paso) ?? throw new ArgumentException("No hay campo " + paso + " en " + dueño.GetType().Name);
        return f.GetValue(dueño);
    }
}
