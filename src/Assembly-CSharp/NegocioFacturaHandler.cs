/*
 * Shows the items of the invoice held in DataManager as a paged grid of pricing rows, then
 * validates them and sends the priced rows to the API. PopulateItemList resets per-invoice state
 * and requests the latest deals for the branch and the invoice's product codes. NegociosRecibidos
 * sets up paging and draws the first page. Only the current page's rows exist as objects, so
 * ActualizarPagina copies the shown rows into cacheFilas before rebuilding and restores cached
 * values into new rows. The bulk Apply methods and the validation reach every row through
 * TodasLasFilas, which walks all pages and then returns to the starting one.
 */
using SimpleFileBrowser;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class NegocioFacturaHandler : MonoBehaviour
{
    Documento facturaConsultada = new Documento();
    /// <summary>
    /// Assigned the document's own ListaItem.Items list object, not a copy; its order sets row
    /// numbering and which items fall on each page.
    /// </summary>
    private List<Item> itemsEnFactura = new List<Item>();
    /// <summary>
    /// Rows of the current page only, rebuilt on every page change, so a reference taken from here
    /// is stale after ActualizarPagina runs.
    /// </summary>
    List<FilaNegocioFactura> FilasUI = new List<FilaNegocioFactura>();
    [SerializeField] private int elementosPorPagina = 50;

    // ✅ Caché para guardar datos sin escribirlos en el input
    private class DatosFilaCache
    {
        /// <summary>
        /// Snapshot of one row's values; percentages are kept as float and cast to decimal when
        /// restored, while money amounts stay decimal.
        /// </summary>
        public float Flete;
        public decimal FleteValor;
        public float LeyRep;
        public decimal LeyRepValor;
        public float Credito;
        public float Variacion;
        public float Margen;
        public decimal PrecioFinal;
        public decimal PrecioUnitario;
        public decimal CostoTotal;
        public decimal Sugerido;
    }
    /// <summary>
    /// Keyed by product id, so items sharing a Codigo share one entry; entries survive page changes
    /// and are cleared only in PopulateItemList.
    /// </summary>
    private Dictionary<int, DatosFilaCache> cacheFilas = new Dictionary<int, DatosFilaCache>();

    [Header("Porcentajes")]
    [Space]

    public TMP_InputField flete_porcentaje_Input;    
    public TMP_InputField credito_porcentaje_Input;
    public TMP_InputField leyRep_porcentaje_Input;
    public TMP_InputField margen_porcentaje_Input;
    public TMP_InputField variacion_porcentaje_Input;

    [Header("Valores")]
    [Space]
    [SerializeField] Campo Flete_field;
    [SerializeField] Campo LeyRep_field;
    [SerializeField] TMP_Text Output_Text;
    [SerializeField] TMP_Text NumeroDocumento_Text;
    [SerializeField] TMP_Text EmisorDocumento_Text;
    List<NegocioFacturaCargaViewModel> CargaDePrecios = new List<NegocioFacturaCargaViewModel>();
    NegociosPorSucursalYProductosViewModel NegociosAConsultar = new NegociosPorSucursalYProductosViewModel();

    public FilaNegocioFactura filaNegocio;

    [Header("Paginacion Servicios")]
    [Space]
    [SerializeField] TMP_Text paginaActualText;
    [SerializeField] TMP_Text TotalPaginasText;
    [SerializeField] TMP_Text totalElementosText;
    [SerializeField] Button botonPaginaSiguiente;
    [SerializeField] Button botonPaginaAnterior;
    private Paginacion paginacion;

    public Transform ItemsTransform;

    [Header("Eventos")]
    [Space]
    public GameEventStringSO Modal;

    /// <summary>
    /// Built by ValidadCargaNegocio and shown by CargarPreciosDeFacturaDeCompra when validation
    /// fails.
    /// </summary>
    private string warning;

    public GameEventSO OffCargaScreen;
    public GameEventSO OnCargaScreen;
    public Color oddColor;
    public Color evenColor;

    public TabNavigation navigation;
    private void OnEnable()
    {
        // These listeners are removed again in OnDisable, so disabling and re-enabling the object
        // does not stack duplicate handlers.
        botonPaginaSiguiente.onClick.AddListener(SiguientePagina);
        botonPaginaAnterior.onClick.AddListener(PaginaAnterior);
    }

    private void OnDisable()
    {
        botonPaginaSiguiente.onClick.RemoveListener(SiguientePagina);
        botonPaginaAnterior.onClick.RemoveListener(PaginaAnterior);
    }

    //para llenado dinamico de ui
    public void PopulateItemList()
    {
        
        itemsEnFactura = DataManager.Instance.documentoConsultado.ListaItem.Items;
        NumeroDocumento_Text.text = DataManager.Instance.documentoConsultado.NumeroDocumento.ToString();
        EmisorDocumento_Text.text = DataManager.Instance.documentoConsultado.NombreEmisor.ToString();
        // The price list, cache and row list are reset together so a newly consulted invoice
        // restores nothing from the previous one.
        CargaDePrecios = new List<NegocioFacturaCargaViewModel>();
        cacheFilas.Clear();
        FilasUI.Clear();

        // An empty invoice only logs an error; no request is made and the grid is left as it was.
        if (itemsEnFactura.Count > 0)
        {
            SolicitarNegocios();
        }
        else
        {
            Debug.LogError("factura con items vacia");
        }


    }

    public void SolicitarNegocios()
    {
        //SolicitarNegocios por idsucursal y idProductos

        NegociosAConsultar.IdSucursal = DataManager.Instance.sucursalActual.id;
        foreach (Item item in itemsEnFactura)
        {
            NegociosAConsultar.IdProductos.Add(item.Codigo.Value);
        }
        // Only issues the request; paging and drawing of the rows happen in NegociosRecibidos.
        ApiController.Instance.ObtenerUltimosNegocios(NegociosAConsultar);
    }

    public void NegociosRecibidos()
    {
        // Paging is sized from the invoice's item count and starts at page 1.
        InicializarPaginacion(itemsEnFactura.Count);
        ActualizarPagina();
    }

    // ✅ Guarda en caché TODOS los inputs
    public void ActualizarPagina()
    {
        // Before the old rows are destroyed, each visible row's values are copied into cacheFilas,
        // so edits, including those made by bulk actions through TodasLasFilas, survive the page
        // change.
        foreach (FilaNegocioFactura fila in FilasUI)
        {
            DatosFilaCache datos = new DatosFilaCache
            {
                Flete = fila.GetFletePorcentaje(),
                FleteValor = fila.GetFleteValor(),
                LeyRep = fila.GetLeyRepPorcentaje(),
                LeyRepValor = fila.GetLeyRepValor(),
                Credito = fila.GetCreditoPorcentaje(),
                Variacion = fila.GetVariacionPorcentaje(),
                Margen = float.TryParse(fila.margen_Input.text, NumberStyles.Float, new CultureInfo("es-CL"), out float m) ? m : 0,
                PrecioFinal = fila.GetPrecioFinal(),
                PrecioUnitario = fila.GetPrecioUnitario(),
                CostoTotal = fila.GetCostoTotal(),
                Sugerido = fila.sugerido_Input != null ? decimal.Parse(fila.sugerido_Input.text.Replace(".", "").Replace(",", ""))  : 0,
            };
            cacheFilas[fila.idProducto] = datos;
        }

        // Child 0 of ItemsTransform is kept; only the previous page's rows are destroyed.
        LimpiarLista(ItemsTransform);

        botonPaginaAnterior.interactable = !paginacion.EsPrimeraPagina();
        botonPaginaSiguiente.interactable = !paginacion.EsUltimaPagina();

        FilasUI.Clear();

        // Nueva lógica de impresión de elementos en UI
        for (int i = paginacion.ObtenerIndiceInicio(); i < Mathf.Min(paginacion.ObtenerIndiceFinal(), itemsEnFactura.Count); i++)
        {
            Item item = itemsEnFactura[i];
            int idProducto = item.Codigo.Value;
            FilaNegocioFactura nuevaFila = Instantiate(filaNegocio, ItemsTransform);
            // The row shows its position in the whole invoice, counted from 1, not its position on
            // the page.
            int number = i + 1;

            PopularDatosItem(nuevaFila, item, number);

            // Rows never shown before have no cache entry and keep the values PopularDatosItem
            // set.
            if (cacheFilas.TryGetValue(idProducto, out DatosFilaCache datos))
            {
                // Restaurar porcentajes usando setters originales
                nuevaFila.SetFletePorcentaje((decimal)datos.Flete);
                nuevaFila.SetFleteValor(datos.FleteValor);
                nuevaFila.SetLeyRepPorcentaje((decimal)datos.LeyRep);
                nuevaFila.SetLeyRepValor(datos.LeyRepValor);
                nuevaFila.SetCreditoPorcentaje((decimal)datos.Credito);
                nuevaFila.SetVariacionPorcentaje((decimal)datos.Variacion);

                // Final price and margin are each written as text and then passed to their update
                // method, final price first.
                nuevaFila.precioFinal_Input.text = datos.PrecioFinal.ToString("N0", new CultureInfo("es-CL"));
                nuevaFila.updatePrecioFinal(nuevaFila.precioFinal_Input.text);

                nuevaFila.margen_Input.text = datos.Margen.ToString("N1", new CultureInfo("es-CL"));
                nuevaFila.updateMargen(nuevaFila.margen_Input.text);

                // Restaurar readonly
                nuevaFila.PrecioUnitario_Input.text = datos.PrecioUnitario.ToString("N0", new CultureInfo("es-CL"));
                nuevaFila.CostoTotal_Input.text = datos.CostoTotal.ToString("N0", new CultureInfo("es-CL"));
                nuevaFila.sugerido_Input.text = datos.Sugerido.ToString("N0", new CultureInfo("es-CL"));
            }

            // The handler link and navigation are set on every new row, cached or not.
            nuevaFila.Handler = this;
            nuevaFila.AgregarNavegacion();
            FilasUI.Add(nuevaFila);
        }

        ActualizarTextoPaginacion();
    }

    public void LimpiarLista(Transform content)
    {
        // Destroys every child from index 1 up and keeps the first; Unity defers Destroy to the
        // end of the frame, so childCount does not shrink during the loop.
        if (content.childCount > 1)
        {
            for (int i = 1; i < content.childCount; i++)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }


    private void PopularDatosItem(FilaNegocioFactura f, Item i, int index)
    {
        // Fills a new row from the invoice item and from DataManager's stored current final price
        // and previous net invoice cost for this product id.
        int idProducto = i.Codigo.Value;

        f.SetId(idProducto);
        f.idProducto = idProducto;
        f.Number_Text.text = index.ToString();
        f.SetCodigoInterno(i.CodigoInterno);
        f.SetDescripcion(i.Descripcion);
        f.SetPrecioUnitario(i.PrecioUnitario);
        f.MostrarPrecioFinalActual(DataManager.Instance.ObtenerPrecioFinal(idProducto));
        f.MostrarPrecioUnitarioAnterior(DataManager.Instance.ObtenerCostoFacturaNeto(idProducto));
    }

    public void InicializarPaginacion(int total)
    {
        // Always restarts at page 1.
        paginacion = new Paginacion(total, elementosPorPagina, 1);
        totalElementosText.text = total.ToString();
    }

    public void SiguientePagina()
    {
        // ActualizarPagina caches the rows being left before drawing the new page.
        paginacion.SiguientePagina();
        ActualizarPagina();
    }

    public void PaginaAnterior()
    {
        paginacion.PaginaAnterior();
        ActualizarPagina();
    }

    private void ActualizarTextoPaginacion()
    {
        paginaActualText.text = paginacion.PaginaActual.ToString();
        TotalPaginasText.text = paginacion.TotalPaginas.ToString();
    }

    // Las filas de todas las páginas, empezando por la actual; al terminar se vuelve a ella
    private IEnumerable<FilaNegocioFactura> TodasLasFilas()
    {
        // Yields nothing until paging has been set up.
        if (paginacion == null) yield break;
        int pagina = paginacion.PaginaActual;
        try
        {
            for (int p = 0; p < paginacion.TotalPaginas; p++)
            {
                // Pages are visited in a cycle that starts at the current one: with 3 pages and
                // current page 2, p = 0, 1, 2 gives (2-1+p)%3+1 = 2, 3, 1.
                paginacion.IrAPagina((pagina - 1 + p) % paginacion.TotalPaginas + 1);
                // The current page is already drawn, so only later pages are rebuilt. Each rebuild
                // caches the rows of the page just yielded, which keeps the changes the caller
                // made to them.
                if (p > 0) ActualizarPagina();
                // Pages change lazily, only as the caller pulls rows.
                foreach (FilaNegocioFactura fila in FilasUI) yield return fila;
            }
        }
        finally
        {
            // Also runs when the caller stops early, as ValidadCargaNegocio does by returning
            // inside its loop. Redrawing here caches the last visited page's rows and shows the
            // starting page again.
            if (paginacion.PaginaActual != pagina)
            {
                paginacion.IrAPagina(pagina);
                ActualizarPagina();
            }
        }
    }

    // Actualiza campos generales
    public void ApplyFleteToAll()
    {
        // Porcentaje
        float fletePorcentajeValor = 0f;
        // Validar que el campo 'valor' contenga texto
        if (float.TryParse(flete_porcentaje_Input.text, NumberStyles.Float, CultureInfo.CurrentCulture, out fletePorcentajeValor))
        {
            // Iterar sobre todos los FilaNegocioFactura y asignar el valor
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.SetFletePorcentaje((decimal)fletePorcentajeValor);
            }
        }

        //Valores
        float fletePesoValor = 0f;

        // Validar que el campo 'valor' contenga texto
        if (float.TryParse(Flete_field.GetValue(), NumberStyles.Float, CultureInfo.CurrentCulture, out fletePesoValor))
        {
            // Iterar sobre todos los FilaNegocioFactura y asignar el valor
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.SetFleteValor((decimal)fletePesoValor);
            }
        }
    }

    public void ApplyLeyRepToAll()
    {
        //Porcentaje
        float leyRepPorcentajeValor = 0f;

        // Validar que el campo 'valor' contenga texto
        if (float.TryParse(leyRep_porcentaje_Input.text, NumberStyles.Float, CultureInfo.CurrentCulture, out leyRepPorcentajeValor))
        {
            // Iterar sobre todos los FilaNegocioFactura y asignar el valor
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.SetLeyRepPorcentaje((decimal)leyRepPorcentajeValor);
            }
        }

        // valor
        float leyRepPesoValor = 0f;

        // Validar que el campo 'valor' contenga texto
        if (float.TryParse(LeyRep_field.GetValue(), NumberStyles.Float, CultureInfo.CurrentCulture, out leyRepPesoValor))
        {
            // Iterar sobre todos los FilaNegocioFactura y asignar el valor
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.SetLeyRepValor((decimal)leyRepPesoValor);
            }
        }
    }
    public void ApplyCreditoToAll()
    {
        float creditoValor = 0f;

        // Validar que el campo 'valor' contenga texto
        if (float.TryParse(credito_porcentaje_Input.text, NumberStyles.Float, CultureInfo.CurrentCulture, out creditoValor))
        {
            // Iterar sobre todos los FilaNegocioFactura y asignar el valor
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.SetCreditoPorcentaje((decimal)creditoValor);
            }
        }
    }
    public void ApplyMargenToAll()
    {
        float margenValor = 0f;

        // The margin is written as Chilean-format text, so 25.5 becomes "25,50", and each row then
        // recomputes its value from it through AutoCalcularValor.
        if (float.TryParse(margen_porcentaje_Input.text, NumberStyles.Float, CultureInfo.CurrentCulture, out margenValor))
        {
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.margen_Input.text = margenValor.ToString("N2", new CultureInfo("es-CL"));
                fila.AutoCalcularValor();
            }
        }
    }

    public void CargarSugeridoComoPrecioFinalEnTodos()
    {
        // Runs the row's own copy of the suggested price into the final price on every page.
        foreach (var fila in TodasLasFilas())
        {
            fila.CargarSugeridoComoPrecioFinal();
        }
    }

    public void ApplyVariacionToAll()
    {
        float variacionValor = 0f;

        // Validar que el campo 'valor' contenga texto
        if (float.TryParse(variacion_porcentaje_Input.text, NumberStyles.Float, CultureInfo.CurrentCulture, out variacionValor))
        {
            // Iterar sobre todos los FilaNegocioFactura y asignar el valor
            foreach (FilaNegocioFactura fila in TodasLasFilas())
            {
                fila.SetVariacionPorcentaje((decimal)variacionValor);
            }
        }
    }

    public void LimpiarListaItems()
    {
        // Same effect as LimpiarLista applied to ItemsTransform.
        if (ItemsTransform.childCount > 1)
        {
            for (int i = 1; i < ItemsTransform.childCount; i++)
            {
                Destroy(ItemsTransform.GetChild(i).gameObject);
            }
        }
    }

    public void CargarPreciosDeFacturaDeCompra()
    {
        // Validation also rebuilds CargaDePrecios, so the list sent is the one just built from all
        // pages.
        if (ValidadCargaNegocio())
        {
            ApiController.Instance.CargarNegocioFactura(CargaDePrecios);
        }
        else
        {
            // Trailing spaces and periods are trimmed and one period is added, so a message ending
            // in "total. " ends in "total.".
            warning = warning.TrimEnd(' ', '.') + ".";
            Modal.Raise(warning);
            OffCargaScreen.Raise();
        }
    }

    /// <summary>
    /// Rebuilds warning and CargaDePrecios from every row on all pages. It stops at the first row
    /// whose final price is 0 or below its total cost; the list then holds only earlier rows and
    /// warning names that row's internal code. With no rows it returns true and an empty list.
    /// </summary>
    public bool ValidadCargaNegocio()
    {
        bool isValid = true;
        warning = "Revisar los siguientes valores : ";
        CargaDePrecios.Clear();
        foreach (FilaNegocioFactura fila in TodasLasFilas())
        {
            NegocioFacturaCargaViewModel negocioCarga = new NegocioFacturaCargaViewModel();
            negocioCarga.IdProducto = fila.idProducto;
            negocioCarga.IdSucursal = DataManager.Instance.sucursalActual.id;
            negocioCarga.Flete = fila.GetFleteValor();
            negocioCarga.FletePorcentaje = fila.GetFletePorcentaje();
            negocioCarga.LeyRep = fila.GetLeyRepValor();
            negocioCarga.LeyRepPorcentaje = fila.GetLeyRepPorcentaje();
            negocioCarga.CreditoPorcentaje = fila.GetCreditoPorcentaje();
            negocioCarga.CostoFacturaNeto = fila.GetPrecioUnitario();
            negocioCarga.CostoTotal = fila.GetCostoTotal();
            negocioCarga.VariacionPorcentaje = fila.GetVariacionPorcentaje();

            // The zero check comes first, so a zero price is reported as zero even when the total
            // cost is above 0.
            if (fila.GetPrecioFinal() == 0)
            {
                warning += $" el precio de {fila.codigoInterno} no puede ser 0. ";
                isValid = false;
                return isValid;
            }
            if (fila.GetPrecioFinal() < fila.GetCostoTotal())
            {
                warning += $" el precio final de {fila.codigoInterno} no puede ser menor a su costo total. ";
                isValid = false;
                return isValid;
            }

            // Final price, IVA and net are filled in only after both checks pass.
            negocioCarga.PrecioFinal = fila.GetPrecioFinal();
            negocioCarga.Iva = fila.GetIVA();
            negocioCarga.Neto = fila.GetNeto();
            CargaDePrecios.Add(negocioCarga);
        }

        return isValid;
    }
}
