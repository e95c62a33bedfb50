// The host's part that Unity plays in the real program: builds the scene of the four screens with the
// stand-in's scene loader, wires what a scene holds (prefabs, list headers, inspector values, listeners),
// fills DataManager from the session file, and prints a screen.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Keeps the loaded components in public fields and exposes the four screens in Pantallas, so a
/// command's first path segment can be looked up by type name.
/// </summary>
public class Escena
{
    public readonly ApiController Api;
    public readonly DataManager Datos;
    public readonly StockHandler Stock;
    public readonly ServiciosOperadorHandler Servicios;
    public readonly PagoHandler Pago;
    public readonly NegocioFacturaHandler NegocioFactura;
    /// <summary>
    /// Receives every string raised on Api.Modal, in order; Program prints only the entries past
    /// the count it has already seen.
    /// </summary>
    public readonly List<string> Modales = new List<string>();
    /// <summary>
    /// Keyed by type name, for example "PagoHandler"; ToDictionary throws on a duplicate key, and
    /// the four screen types here are distinct.
    /// </summary>
    public readonly Dictionary<string, Component> Pantallas;

    public Escena(string apiUrl, string archivoSesion)
    {
        Host.NewScene();
        Api = Host.LoadScene<ApiController>();
        Api.DEFAULT_API = apiUrl;
        Datos = Host.LoadScene<DataManager>();
        Stock = Host.LoadScene<StockHandler>();
        Servicios = Host.LoadScene<ServiciosOperadorHandler>();
        Pago = Host.LoadScene<PagoHandler>();
        NegocioFactura = Host.LoadScene<NegocioFacturaHandler>();
        Pantallas = new Component[] { Stock, Servicios, Pago, NegocioFactura }.ToDictionary(p => p.GetType().Name);

        // Los prefabs de las filas son assets: quedan fuera de la escena.
        var prefabs = new GameObject("Prefabs");
        // The row prefabs are moved under an inactive parent, so they are inactive in the
        // hierarchy and are no longer children of their screen; Describir skips them on both
        // counts.
        prefabs.SetActive(false);
        foreach (Component prefab in new Component[] { Stock.filaStock, Servicios.filaServicoOperador, Pago.filaImporte, NegocioFactura.filaNegocio })
            prefab.transform.SetParent(prefabs.transform);
        // Each list content gets a "Encabezado" child at index 0, which is why Describir starts
        // printing rows at index 1.
        foreach (Transform contenido in new[] { Stock.ColumnTransform, Servicios.ServiciosContent, Pago.importesContent, NegocioFactura.ItemsTransform })
            new GameObject("Encabezado").transform.SetParent(contenido);

        // Valores del inspector
        foreach (Component pantalla in Pantallas.Values)
        {
            // Each screen type must declare public fields named evenColor and oddColor; otherwise
            // GetField returns null and SetValue throws.
            pantalla.GetType().GetField("evenColor").SetValue(pantalla, new Color(1, 1, 1));
            pantalla.GetType().GetField("oddColor").SetValue(pantalla, new Color(0.9f, 0.9f, 0.9f));
        }
        // The order matters: FilaImporte.GetTipoPago returns the index plus one, so "Efectivo" at
        // 0 becomes type 1 and "Vale vista" at 5 becomes type 6.
        Pago.filaImporte.TipoPago_Dropdown.AddOptions(new List<string> { "Efectivo", "Débito", "Crédito", "Transferencia", "Cheque", "Vale vista" });
        Pago.PosHandler.Afecto_Toggle.isOn = true;

        Escuchar(Api.StockRecibido, Stock.ActualizarStock);
        Escuchar(Api.CategoriasRecibidas, Stock.ActualizarDropdowns);
        Escuchar(Api.ServiciosOperadorRecibidos, Servicios.ServiciosOperadorRecibido);
        Escuchar(Api.NegociosRecibidos, NegocioFactura.NegociosRecibidos);
        // Uses the same pattern as Escuchar, but for the string event: the object stays inactive
        // until Event and Response are assigned, and each message is appended to Modales.
        var modal = new GameObject("Modal");
        modal.SetActive(false);
        var oyenteModal = modal.AddComponent<GameEventStringListener>();
        oyenteModal.Event = Api.Modal;
        oyenteModal.Response = new StringEvent();
        oyenteModal.Response.AddListener(Modales.Add);
        modal.SetActive(true);

        // Datos wakes here and sets DataManager.Instance before the session JSON is loaded into
        // it; the screens are activated only afterwards, so they start with filled data.
        Api.gameObject.SetActive(true);
        Datos.gameObject.SetActive(true);
        // Json.NET overwrites the DataManager fields whose names match the session file's
        // properties and leaves the rest as they were.
        JsonConvert.PopulateObject(File.ReadAllText(archivoSesion), Datos);
        foreach (Component pantalla in Pantallas.Values) pantalla.gameObject.SetActive(true);
        Host.RunLoop();
    }

    /// <summary>
    /// Gives each event its own GameObject, named after the event, carrying a GameEventListener
    /// whose Response calls respuesta.
    /// </summary>
    static void Escuchar(GameEventSO evento, UnityAction respuesta)
    {
        var go = new GameObject(evento.name);
        go.SetActive(false);
        var oyente = go.AddComponent<GameEventListener>();
        oyente.Event = evento;
        oyente.Response = new UnityEvent();
        oyente.Response.AddListener(respuesta);
        go.SetActive(true);
    }

    /// <summary>Each non-empty text, input and dropdown with its field's name; each list row on one line.</summary>
    public string Mostrar(Component pantalla)
    {
        var sb = new StringBuilder("== " + pantalla.GetType().Name + "\n");
        Describir(pantalla, "", sb);
        return sb.ToString();
    }

    /// <summary>
    /// Keeps only active components that are direct children of comp. A Transform field is treated
    /// as a list and printed row by row, a widget with a text value prints that value, and any
    /// other component is walked recursively under the prefix "Field.".
    /// </summary>
    static void Describir(Component comp, string prefijo, StringBuilder sb)
    {
        foreach (FieldInfo f in Host.Campos(comp.GetType(), true))
        {
            // The explicit == null uses Unity's overloaded comparison, so a destroyed component
            // also counts as null even though the pattern match succeeds.
            if (!(f.GetValue(comp) is Component valor) || valor == null || !valor.gameObject.activeInHierarchy
                || valor.transform.parent != comp.transform) continue;
            string nombre = prefijo + f.Name;
            if (valor is Transform lista)
            {
                for (int i = 1; i < lista.childCount; i++)
                    sb.Append($"  {nombre}[{i}] ").AppendLine(Fila(lista.GetChild(i).gameObject.GetComponent<MonoBehaviour>()));
            }
            else if (Valor(valor) is string texto)
            {
                // Text spanning several lines keeps its later lines indented four spaces under the
                // field name.
                if (texto != "") sb.AppendLine($"  {nombre}: {texto.Replace("\n", "\n    ")}");
            }
            else Describir(valor, nombre + ".", sb);
        }
    }

    /// <summary>
    /// Joins a row's non-empty values with " | ". Values from fields whose name contains "Input"
    /// get a name prefix, so Abono_Input holding "5.000" prints as "Abono_Input=5.000", while a
    /// dropdown prints as "Efectivo (0)".
    /// </summary>
    static string Fila(MonoBehaviour fila) =>
        string.Join(" | ", Host.Campos(fila.GetType(), true)
            .Select(f => (f.Name, texto: f.GetValue(fila) is Component c && c != null ? Valor(c) : null))
            .Where(v => !string.IsNullOrEmpty(v.texto))
            .Select(v => v.Name.Contains("Input") ? $"{v.Name}={v.texto}" : v.texto));

    /// <summary>
    /// Returns null for anything that is not a leaf widget, which makes Describir recurse. An empty
    /// string marks a leaf with nothing to show, such as an image or an enabled button.
    /// </summary>
    static string Valor(Component c)
    {
        switch (c)
        {
            case TMP_Text t: return t.text;
            case TMP_InputField i: return i.text;
            // For a dropdown, shows the selected option's text and index, for example "Débito
            // (1)"; with no options it shows nothing.
            case TMP_Dropdown d: return d.options.Count == 0 ? "" : $"{d.options[d.value].text} ({d.value})";
            case Toggle t: return t.isOn ? "[x]" : "[ ]";
            case Button b: return b.interactable ? "" : "(deshabilitado)";
            case Image _: return "";
            default: return null;
        }
    }
}
