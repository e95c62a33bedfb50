/*
 * Sends JSON requests to the API at DEFAULT_API, turns the replies into model objects kept in
 * DataManager.Instance's lists, and raises a GameEvent so listeners know the data is ready. Public
 * methods start coroutines, and most run through EnviarSolicitud, which builds the request with
 * CreateRequestData and waits for it. It then parses the reply with SimpleJSON and either shows
 * the server's error through Modal or runs a per-call callback. Both the error and success
 * branches then raise OffCargaScreen. Each list-filling callback clears its DataManager list
 * before adding, so a successful reply replaces the earlier data rather than adding to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public partial class ApiController
{
    /// <summary>
    /// Set in Awake, so it stays null until an ApiController has awoken; a second instance
    /// overwrites it.
    /// </summary>
    public static ApiController Instance;

    [SerializeField] public string DEFAULT_API = "http://localhost:5000/";

    /// <summary>
    /// Relative paths without a leading slash, joined to DEFAULT_API by plain concatenation.
    /// </summary>
    private const string TRAER_OT_ID = "api/OrdenTrabajo/TraerPorId";
    private const string ALTA_OT = "api/OrdenTrabajo/AltaOModificacion";
    private const string TRAER_OTS_DIA = "api/OrdenTrabajo/TraerDiaActual";
    private const string TRAER_OTS_SEMANA = "api/OrdenTrabajo/TraerSemanaActual";
    private const string TRAER_OTS = "api/OrdenTrabajo/TraerTodas";
    private const string TRAER_OPERADORES = "api/OperadorServicio/TraerPorOrdenTrabajo";
    private const string TRAER_SERVICIOS_OPERADOR = "api/OperadorServicio/TraerPorOperador";
    private const string TRAER_SERVICIOS_REALIZADOS = "api/OperadorServicio/TraerRealizadosPorOperadorYSucursal";
    private const string ALTA_VEHICULO = "api/Vehiculo/AltaOModificacion";
    private const string TRAER_VEHICULO_PATENTE = "api/Vehiculo/TraerPorPatente";
    private const string TRAER_VEHICULO_ID = "api/Vehiculo/TraerPorId";
    private const string TRAER_DOCUMENTOS_TIPOS = "api/Documento/TraerPorTipos";
    private const string TRAER_CATEGORIAS = "api/Categoria/Listar";
    private const string TRAER_ULTIMOS_STOCK = "api/Stock/TraerTodosLosUltimos";
    private const string TRAER_ULTIMOS_NEGOCIOS = "api/Negocio/TraerUltimosPorSucursalYProductos";
    private const string CARGAR_NEGOCIO_FACTURA = "api/Negocio/CargarNegocioFactura";
    private const string REGISTRAR_PAGO = "api/Pago/RegistrarYActualizarDocumento";

    /// <summary>
    /// The member name becomes the HTTP method through ToString, so names must match HTTP verbs
    /// exactly.
    /// </summary>
    public enum RequestType { GET, POST }

    /// <summary>
    /// Listeners read the received data from DataManager rather than from the event; only the
    /// string events carry text, and Modal shows messages and errors.
    /// </summary>
    [Header("Eventos")]
    public GameEventStringSO Modal;
    public GameEventStringSO RespuestaConsultaPatente;
    public GameEventSO OffCargaScreen;
    public GameEventSO OrdenRecibida;
    public GameEventSO OrdenModificacionOAltaExitoso;
    public GameEventSO OrdenesRecibidas;
    public GameEventSO OperadoresRecibidos;
    public GameEventSO ServiciosOperadorRecibidos;
    public GameEventSO VehiculoModificacionOAltaExitoso;
    public GameEventSO VehiculoRecibido;
    public GameEventSO DocumentosRecibidos;
    public GameEventSO StockRecibido;
    public GameEventSO CategoriasRecibidas;
    public GameEventSO NegociosRecibidos;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Every request carries a JSON body and a JSON Content-Type; a null body is serialized as an
    /// empty object, "{}".
    /// </summary>
    private UnityWebRequest CreateRequestData(string url, RequestType type, object body)
    {
        UnityWebRequest request = new UnityWebRequest(url, type.ToString());
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body ?? new object())));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        return request;
    }

    /// <summary>
    /// Runs as a coroutine on this MonoBehaviour, so it needs the component to be active.
    /// </summary>
    public void ObtenerOTPorId(int idOrdenTrabajo)
    {
        StartCoroutine(ObtenerOTPorIdAPI(idOrdenTrabajo));
    }

    private Item ConvertirJSONAItem(JSONNode product)
    {
        // Missing numeric or boolean fields come out as 0 or false. The money fields are parsed as
        // text with the invariant culture, so "12.5" gives 12.5m on any machine, while "12,5",
        // null or a missing field gives 0m.
        return new Item
        {
            Id = product["id"].AsInt,
            IdTipoItem = product["idTipoItem"].AsInt,
            Codigo = product["codigo"].AsInt,
            CodigoInterno = product["codigoInterno"],
            Descripcion = product["descripcion"],
            Cantidad = product["cantidad"].AsInt,
            PrecioUnitario = decimal.TryParse(product["precioUnitario"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var precioParsed) ? precioParsed : 0m,
            DescuentoUnitario = decimal.TryParse(product["descuentoUnitario"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var descuentoPorUnidad) ? descuentoPorUnidad : 0m,
            DescuentoTotal = decimal.TryParse(product["descuentoTotal"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var descuento) ? descuento : 0m,
            ValorTotal = decimal.TryParse(product["valorTotal"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var valorTotal) ? valorTotal : 0m,
            Estado = product["estado"].AsBool,
            IdUbicacionStock = product["idUbicacionStock"].AsInt
        };
    }

    // Forma común de las llamadas nuevas: POST, respuesta SimpleJSON, Modal si falla y OffCargaScreen al terminar.
    private IEnumerator EnviarSolicitud(string endpoint, object body, Action<JSONNode> alRecibir)
    {
        // The URL is DEFAULT_API plus the endpoint, and every call here is a POST, even plain list
        // queries.
        UnityWebRequest request = CreateRequestData(DEFAULT_API + endpoint, RequestType.POST, body);

        // The coroutine resumes only after the request has finished, so the reply text below is
        // complete.
        yield return request.SendWebRequest();

        try
        {
            // An empty reply parses to null, and a reply that is not a JSON object fails the cast;
            // both end in the catch below.
            JSONObject o = (JSONObject)JSON.Parse(request.downloadHandler.text);

            if (!o["success"].AsBool)
            {
                Modal.Raise(o["error"]);
            }
            else
            {
                alRecibir(o);
            }
            // Raised after the callback, so if the callback throws, this line is skipped and the
            // catch raises it instead; either way it fires once.
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            // Parse errors, an unexpected reply shape and exceptions thrown inside a callback all
            // end up here, with the endpoint named in the message.
            Modal.Raise("Error en " + endpoint + ": " + ex.Message);
            OffCargaScreen.Raise();
        }

        // Reached on both paths, because the catch handles every exception from the block above.
        request.Dispose();
    }

    /// <summary>
    /// Returns EnviarSolicitud's enumerator without starting it, so the caller must pass it to
    /// StartCoroutine.
    /// </summary>
    private IEnumerator ObtenerDocumentosPorTiposAPI(int idSucursal, List<int> idsTipoDocumento)
    {
        var requestData = new DocumentosPorTiposViewModel { IdSucursal = idSucursal, IdsTipoDocumento = idsTipoDocumento };
        return EnviarSolicitud(TRAER_DOCUMENTOS_TIPOS, requestData, o =>
        {
            // Runs only on a successful reply, so a failed call leaves the earlier documents in
            // place.
            DataManager.Instance.documentosConsultados.Clear();
            // If objetoGenerico is missing or not an array, AsArray is null and the foreach
            // throws. The catch then reports it, with the list already cleared and
            // DocumentosRecibidos not raised.
            foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
            {
                JSONNode d = item.Value;
                // Total goes through a double before becoming decimal, unlike the item amounts,
                // which are parsed straight from text.
                Documento documento = new Documento
                {
                    Id = d["id"].AsInt,
                    NumeroDocumento = d["numeroDocumento"].AsInt,
                    IdTipoDocumento = d["idTipoDocumento"].AsInt,
                    IdSucursal = d["idSucursal"].AsInt,
                    NombreEmisor = d["nombreEmisor"],
                    Total = (decimal)d["total"].AsDouble,
                    Pagado = d["pagado"].AsBool,
                    ListaItem = new ListaItem { IdListaItem = d["listaItem"]["idListaItem"].AsInt }
                };
                // Each line item of the document is converted with the same rules as
                // ConvertirJSONAItem uses elsewhere.
                foreach (KeyValuePair<string, JSONNode> producto in d["listaItem"]["items"].AsArray)
                {
                    documento.ListaItem.Items.Add(ConvertirJSONAItem(producto.Value));
                }
                DataManager.Instance.documentosConsultados.Add(documento);
            }
            DocumentosRecibidos.Raise();
        });
    }

    /// <summary>
    /// A null body is sent as "{}", so this asks for the whole stock list without filters.
    /// </summary>
    public void TraerTodosLosUltimosStock()
    {
        StartCoroutine(EnviarSolicitud(TRAER_ULTIMOS_STOCK, null, o =>
        {
            DataManager.Instance.stockProductos.Clear();
            foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
            {
                JSONNode s = item.Value;
                // DateTime.Parse uses the current culture and throws on a missing or malformed
                // date. That stops the loop with the list partly filled and StockRecibido not
                // raised.
                DataManager.Instance.stockProductos.Add(new Stock
                {
                    Id = s["id"].AsInt,
                    IdProducto = s["idProducto"].AsInt,
                    IdSucursal = s["idSucursal"].AsInt,
                    IdUbicacionStock = s["idUbicacionStock"].AsInt,
                    Cantidad = s["cantidad"].AsInt,
                    StockCritico = s["stockCritico"].AsInt,
                    FechaModificacion = DateTime.Parse(s["fechaModificacion"])
                });
            }
            StockRecibido.Raise();
        }));
    }

    /// <summary>
    /// Categories are rebuilt from scratch together with their nested subcategories.
    /// </summary>
    public void ListarCategorias()
    {
        StartCoroutine(EnviarSolicitud(TRAER_CATEGORIAS, null, o =>
        {
            DataManager.Instance.categorias.Clear();
            foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
            {
                Categoria categoria = new Categoria { Id = item.Value["id"].AsInt, Nombre = item.Value["nombre"] };
                // A category without a subcategorias array makes this foreach throw, so the whole
                // reply is reported as an error.
                foreach (KeyValuePair<string, JSONNode> sub in item.Value["subcategorias"].AsArray)
                {
                    categoria.Subcategorias.Add(new Subcategoria { Id = sub.Value["id"].AsInt, Nombre = sub.Value["nombre"] });
                }
                DataManager.Instance.categorias.Add(categoria);
            }
            CategoriasRecibidas.Raise();
        }));
    }

    /// <summary>
    /// The view model is posted as the filter, and each match keeps only product, branch, net
    /// invoice cost and final price.
    /// </summary>
    public void ObtenerUltimosNegocios(NegociosPorSucursalYProductosViewModel negocios)
    {
        StartCoroutine(EnviarSolicitud(TRAER_ULTIMOS_NEGOCIOS, negocios, o =>
        {
            DataManager.Instance.ultimosNegocios.Clear();
            foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
            {
                JSONNode n = item.Value;
                DataManager.Instance.ultimosNegocios.Add(new Negocio
                {
                    IdProducto = n["idProducto"].AsInt,
                    IdSucursal = n["idSucursal"].AsInt,
                    CostoFacturaNeto = (decimal)n["costoFacturaNeto"].AsDouble,
                    PrecioFinal = (decimal)n["precioFinal"].AsDouble
                });
            }
            NegociosRecibidos.Raise();
        }));
    }

    /// <summary>
    /// Nothing is stored and no data event fires. The server's mensaje goes to Modal on success,
    /// and its error goes to Modal on failure.
    /// </summary>
    public void CargarNegocioFactura(List<NegocioFacturaCargaViewModel> cargaDePrecios)
    {
        StartCoroutine(EnviarSolicitud(CARGAR_NEGOCIO_FACTURA, cargaDePrecios, o => Modal.Raise(o["mensaje"])));
    }

    /// <summary>
    /// Same pattern as CargarNegocioFactura: the user sees only the server's message or error, and
    /// OffCargaScreen closes the loading screen.
    /// </summary>
    public void RegistrarPagoYActualizarDocumento(PagoViewModel pago)
    {
        StartCoroutine(EnviarSolicitud(REGISTRAR_PAGO, pago, o => Modal.Raise(o["mensaje"])));
    }
}
