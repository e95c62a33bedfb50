using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Lists the current branch's stock in pages, filters it and exports it to CSV. stockRegistrado
/// holds every branch; stockActual is the subset on screen.
/// </summary>
public class StockHandler : MonoBehaviour
{
    public GameEventSO OnCargaScreen;
    [SerializeField] private int elementosPorPagina = 10;
    [SerializeField] public List<Stock> stockRegistrado = new List<Stock>();
    public List<Stock> stockActual = new List<Stock>();
    [SerializeField] public List<Categoria> categorias = new List<Categoria>();
    private List<Subcategoria> currentSubcategorias = new List<Subcategoria>();

    public Color oddColor;
    public Color evenColor;
    public FilaStock filaStock;
    public Transform ColumnTransform;
    [SerializeField]private TMP_Text OutConsultaText;

    [Header("Paginación")]
    [SerializeField] private TMP_Text paginaActualText;
    [SerializeField] private TMP_Text TotalPaginasText;
    [SerializeField] private TMP_Text totalElementosText;
    [SerializeField] private Button botonPaginaSiguiente;
    [SerializeField] private Button botonPaginaAnterior;
    private Paginacion paginacion;

    public UbicacionesHandler ubicacionesHandler;

    [Header("Inputs de Búsqueda")]
    public TMP_Dropdown FiltroCategorias;
    public TMP_Dropdown FiltroSubcategorias;
    public TMP_InputField searchInputField; // Se usará como campo de búsqueda general cuando lo necesites
    public TMP_InputField searchCodigo;


    /// <summary>
    /// Each dropdown starts with only "Todas" at index 0; index 0 means "no filter" everywhere
    /// below.
    /// </summary>
    void Start()
    {
        // Configuras los dropdowns y listeners
        FiltroCategorias.ClearOptions();
        FiltroCategorias.AddOptions(new List<string> { "Todas" });
        FiltroCategorias.value = 0;
        // Changing the category only rebuilds the subcategory options; it does not run the filter.
        FiltroCategorias.onValueChanged.AddListener(value => OnCategoriaChanged());

        FiltroSubcategorias.ClearOptions();
        FiltroSubcategorias.AddOptions(new List<string> { "Todas" });
        FiltroSubcategorias.value = 0;
    }
    /// <summary>
    /// Requests stock and categories every time the panel is shown.
    /// </summary>
    private void OnEnable()
    {
        SoliciartStock();
        ApiController.Instance.ListarCategorias();

        //Listeners de paginacion
        botonPaginaSiguiente.onClick.AddListener(SiguientePagina);
        // Added here and removed in OnDisable, so re-enabling the panel does not stack duplicate
        // handlers.
        botonPaginaAnterior.onClick.AddListener(PaginaAnterior);
    }

    private void OnDisable()
    {
        //Remueve Listeners de paginacion
        botonPaginaSiguiente.onClick.RemoveListener(SiguientePagina);
        botonPaginaAnterior.onClick.RemoveListener(PaginaAnterior);
    }

    public void SoliciartStock()
    {
        // The loading screen is raised before the request is sent.
        OnCargaScreen.Raise();
        ApiController.Instance.TraerTodosLosUltimosStock();
    }

    public void ActualizarStock()
    {
        stockRegistrado = DataManager.Instance.stockProductos;

        int idSucursalActual = DataManager.Instance.sucursalActual.id;
        // Filtramos el stock que corresponde a la sucursal actua
        stockActual = stockRegistrado.Where(s => s.IdSucursal == idSucursalActual).ToList();

        // Locations are refreshed before the rows that display location names.
        ubicacionesHandler.ActualizarStock();
        ListarStock();
    }

    public void ListarStock()
    {
        LimpiarLista();

        if (stockActual.Count == 0)
        {
            // An empty total still builds a paginator so the page texts can update. Both buttons
            // are disabled here because ActualizarPagina is skipped.
            InicializarPaginacion(0);
            ActualizarTextoPaginacion();
            botonPaginaAnterior.interactable = botonPaginaSiguiente.interactable = false;
            RespuestaConsulta("0 Stock encontrados.");
            return;
        }

        OutConsultaText.text = "";
        InicializarPaginacion(stockActual.Count);
        ActualizarPagina();      
    }

    public void InicializarPaginacion(int total)
    {
        // Always restarts on page 1.
        paginacion = new Paginacion(total, elementosPorPagina, 1);
        totalElementosText.text = total.ToString();
    }

    public void ActualizarPagina()
    {
        LimpiarLista();
        if (stockActual.Count == 0)
        {
            RespuestaConsulta("0 Stock encontrado.");
            return;
        }

        botonPaginaAnterior.interactable = !paginacion.EsPrimeraPagina();
        botonPaginaSiguiente.interactable = !paginacion.EsUltimaPagina();

        int inicio = paginacion.ObtenerIndiceInicio();
        // Min keeps the end index inside the list on a short last page. Example: with 23 items and
        // an end index of 30, rows 20 to 22 are drawn.
        int fin = Mathf.Min(paginacion.ObtenerIndiceFinal(), stockActual.Count);

        Debug.Log("Listar Stock");
        for (int i = inicio; i < fin; i++)
        {
            Stock s = stockActual[i];
            FilaStock nuevaFila = Instantiate(filaStock, ColumnTransform);
            
            // The numbering is one-based and continues across pages, so the first row of page 2
            // shows 11 when there are 10 per page.
            int pos = i + 1; 
            PopulateDatosStock(pos, nuevaFila, s);

            // Pintamos la fila de un color alternado
            nuevaFila.Background.color = (i % 2 == 0) ? evenColor : oddColor;
        }

        ActualizarTextoPaginacion();
    }

    private void ActualizarTextoPaginacion()
    {
        paginaActualText.text = paginacion.PaginaActual.ToString();
        TotalPaginasText.text = paginacion.TotalPaginas.ToString();
    }

    public void SiguientePagina()
    {
        paginacion.SiguientePagina();
        ActualizarPagina();
    }

    public void PaginaAnterior()
    {
        paginacion.PaginaAnterior();
        ActualizarPagina();
    }

    private void LimpiarLista()
    {
        // Starts at 1, so the first child of ColumnTransform is kept and only the rows after it
        // are destroyed. Destroy takes effect at the end of the frame, so childCount does not
        // shrink during the loop.
        for (int i = 1; i < this.ColumnTransform.childCount; i++)
        {
            Destroy(this.ColumnTransform.GetChild(i).gameObject);
        }
    }

    private void PopulateDatosStock(int pos, FilaStock f, Stock s)
    {

        f.SetId(s.Id);
        f.Numero.text = pos.ToString();
        f.Plaza.text = DataManager.Instance.ObtenerNombrePlazaPorIdSucursal(s.IdSucursal);
        f.Sucursal.text = DataManager.Instance.ObtenerNombreSucursalPorId(s.IdSucursal);
        f.NombreUbicacion.text = DataManager.Instance.ObtenerNombreUbicacionPorId(s.IdUbicacionStock);
        f.DescripcionProducto.text = DataManager.Instance.ObtenerDescripcionFacturaProductoPorId(s.IdProducto);
        f.CodIntProducto.text = DataManager.Instance.ObtenerCodigoInternoProductoPorId(s.IdProducto);
        f.Cantidad.text = s.Cantidad.ToString();
        f.CantidadCritica.text = s.StockCritico.ToString();
        f.FechaModificacion.text = s.FechaModificacion.ToString();

    }

    public void GenerarExcelStockFiltrado()
    {
        // Nothing is written when there is nothing to export.
        if (this.stockActual == null || this.stockActual.Count == 0)
        {
            Debug.LogWarning("No hay stock filtrado para exportar.");
            return;
        }

        StringBuilder csv = new StringBuilder();

        // Obtenemos la sucursal y su plaza (usamos el primer stock como referencia)
        int idSucursalActual = stockActual[0].IdSucursal;
        string plaza = DataManager.Instance.ObtenerNombrePlazaPorIdSucursal(idSucursalActual);
        string nombreSucursal = DataManager.Instance.ObtenerNombreSucursalPorId(idSucursalActual);

        // Agregamos la cabecera con Plaza y Sucursal
        csv.AppendLine("Plaza:," + plaza);
        csv.AppendLine("Sucursal:," + nombreSucursal);
        csv.AppendLine(); // Línea en blanco

        // Cabeceras
        csv.AppendLine("Cod. Interno,Codigo Proveedor,Codigo Referencia,Descripcion,Ultima Modificacion,Ubicacion,Marca,Medida,OEMs,N° Partes,Stock");

        foreach (Stock stock in stockActual)
        {
            Producto producto = DataManager.Instance.ObtenerProductoPorId(stock.IdProducto);
            if (producto == null)
            {
                Debug.LogWarning($"No se encontró producto con ID {stock.IdProducto}, se omite.");
                continue;
            }

            // Produces, for example, "'00123" so leading zeros survive.
            string codigoInterno = CsvSafe("'" + producto.CodigoInterno); // Prefijo para que Excel no lo interprete como número
            string codProveedor = CsvSafe(producto.CodigoProveedor);
            string codReferencia = CsvSafe(producto.CodigoReferencia);
            string descripcion = CsvSafe(producto.DescripcionProducto);
            // Uses a fixed format, so the date text does not depend on the system culture.
            string fecha = stock.FechaModificacion.ToString("dd/MM/yyyy HH:mm");
            string ubicacion = CsvSafe(DataManager.Instance.ObtenerNombreUbicacionPorId(stock.IdUbicacionStock));
            string cantidad = stock.Cantidad.ToString();

            // Datos nuevos
            string marca = CsvSafe(producto.IdMarca.HasValue ? DataManager.Instance.GetMarca(producto.IdMarca.Value) : "No ingresada");
            string medida = CsvSafe(!string.IsNullOrWhiteSpace(producto.Medida) ? producto.Medida : "No ingresada");

            // Duplicates are removed and the values joined with semicolons so they stay in one
            // comma-separated column. A product with no OEMs gives an empty cell.
            string oems = (producto.Oems != null && producto.Oems.Count > 0)
                ? CsvSafe(string.Join(";", producto.Oems.Distinct()))
                : "";

            string nparts = (producto.NumerosParte != null && producto.NumerosParte.Count > 0)
                ? CsvSafe(string.Join(";", producto.NumerosParte.Distinct()))
                : "";

            // Armamos línea de datos
            csv.AppendLine($"{codigoInterno},{codProveedor},{codReferencia},{descripcion},{fecha},{ubicacion},{marca},{medida},{oems},{nparts},{cantidad}");
        }

        // Guardar en archivo CSV
        string timestamp = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
        string path = Path.Combine(Application.persistentDataPath, "StockFiltrado_" + timestamp + ".csv");
        // The timestamp has one-second resolution, so two exports in the same second write to the
        // same path and the later one overwrites the earlier. Encoding.UTF8 writes a byte-order
        // mark first.
        File.WriteAllText(path, csv.ToString(), Encoding.UTF8);

        // Mostrar
        Application.OpenURL("file:///" + path);
    }

    public void RespuestaConsulta(string mensaje)
    {
        Debug.Log("RespuestaConsulta " + mensaje);
        OutConsultaText.text = mensaje;
    }

    // Método principal para aplicar filtros
    public void AplicarFiltros()
    {
        // Se obtiene el valor del filtro de código (campo específico)
        string codigoFiltro = searchCodigo.text.Trim();
        // Se obtiene el valor del filtro de búsqueda general (campo genérico)
        string busquedaGeneral = searchInputField.text.Trim().ToLower();

        // Filters always start from the branch's full stock, not from the previous result.
        int idSucursalActual = DataManager.Instance.sucursalActual.id;

        // Filtramos stockRegistrado en base a:
        // - El stock debe ser de la sucursal actual.
        // - El producto asociado (buscado en DataManager) debe existir.
        // - Se aplica el filtro de código específico (si se ingresó algo).
        // - Se aplica el filtro de búsqueda general (buscando en varios campos).
        // - Se aplica el filtro de categoría y subcategoría.
        // - Si se ingresa el caracter "*" al final de la cadena, se requiere coincidencia exacta en lugar de búsqueda parcial.
        stockActual = stockRegistrado.Where(s => s.IdSucursal == idSucursalActual)
                                     .Where(s =>
                                     {
                                         // A linear search per stock row; rows whose product is
                                         // not loaded are always excluded.
                                         var prod = DataManager.Instance.productos.FirstOrDefault(p => p.Id == s.IdProducto);
                                         if (prod == null) return false;

                                         // The code filter passes if any of the three codes
                                         // matches. Case is ignored, so it is not lowercased like
                                         // busquedaGeneral.
                                         bool coincideCodigo = string.IsNullOrEmpty(codigoFiltro) ||
                                                               FiltrarPorCriterio(prod.CodigoInterno, codigoFiltro) ||
                                                               FiltrarPorCriterio(prod.CodigoProveedor, codigoFiltro) ||
                                                               FiltrarPorCriterio(prod.CodigoReferencia, codigoFiltro);

                                         bool coincideBusqueda = string.IsNullOrEmpty(busquedaGeneral) ||
                                                                 FiltrarBusquedaGeneral(prod, busquedaGeneral);

                                         // Index 0 is "Todas", so option i maps to categorias[i -
                                         // 1]. categorias must still be the list the options were
                                         // built from.
                                         bool coincideCategoria = FiltroCategorias.value == 0 ||
                                                                  (prod.IdCategoria.HasValue && prod.IdCategoria.Value == categorias[FiltroCategorias.value - 1].Id);

                                         // currentSubcategorias is empty when the category is
                                         // "Todas", so the Count check prevents indexing into it.
                                         bool coincideSubcategoria = FiltroSubcategorias.value == 0 ||
                                                                     (prod.IdSubcategoria.HasValue && currentSubcategorias.Count > 0 &&
                                                                      prod.IdSubcategoria.Value == currentSubcategorias[FiltroSubcategorias.value - 1].Id);

                                         return coincideCodigo && coincideBusqueda && coincideCategoria && coincideSubcategoria;
                                     }).ToList();

        ListarStock();
    }

    // Limpia todos los filtros y resetea los inputs a sus valores por defecto
    public void LimpiarFiltrosDeBusqueda()
    {
        searchCodigo.text = string.Empty;       // Limpia el filtro de código
        searchInputField.text = string.Empty;   // Limpia el filtro de búsqueda general
        FiltroCategorias.value = 0;             // "Todas"
        FiltroSubcategorias.value = 0;          // "Todas"

        // Se restablece la lista de stock filtrable a toda la colección sin filtros (de la sucursal actual).
        stockActual = stockRegistrado.Where(s => s.IdSucursal == DataManager.Instance.sucursalActual.id).ToList();
        ListarStock();
    }

    /// <summary>
    /// Filtra el campo indicado. Si el filtro termina con "*", se requiere coincidencia exacta.
    /// Si no, se usa búsqueda parcial.
    /// </summary>
    private bool FiltrarPorCriterio(string campo, string filtro)
    {
        // A missing field never matches.
        if (campo == null) return false;
        if (filtro.EndsWith("*"))
        {
            // TrimEnd removes every trailing star, so "AB**" is compared as "AB".
            string exacto = filtro.TrimEnd('*');
            return campo.Equals(exacto, System.StringComparison.OrdinalIgnoreCase);
        }
        return campo.Contains(filtro, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Filtra la búsqueda general en varios campos del producto.
    /// Si el filtro termina en "*", se busca coincidencia exacta en alguno de los campos.
    /// </summary>
    private bool FiltrarBusquedaGeneral(Producto p, string filtro)
    {
        // Marca, origen, categoria and subcategoria are looked up by id for every product on every
        // filter run.
        bool coincideParcial =
            (!string.IsNullOrEmpty(p.NombreCorto) && p.NombreCorto.Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (!string.IsNullOrEmpty(p.DescripcionProducto) && p.DescripcionProducto.Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (!string.IsNullOrEmpty(p.Medida) && p.Medida.Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (p.IdMarca.HasValue && DataManager.Instance.GetMarca(p.IdMarca.Value).Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (p.IdOrigen.HasValue && DataManager.Instance.GetNombreOrigenById(p.IdOrigen.Value).Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (p.IdCategoria.HasValue && DataManager.Instance.GetCategoria(p.IdCategoria.Value).Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (p.IdSubcategoria.HasValue && p.IdCategoria.HasValue && DataManager.Instance.GetSubcategoria(p.IdCategoria.Value, p.IdSubcategoria.Value).Contains(filtro, System.StringComparison.OrdinalIgnoreCase))
            || (p.Oems != null && p.Oems.Any(oem => oem.Contains(filtro, System.StringComparison.OrdinalIgnoreCase)))
            || (p.NumerosParte != null && p.NumerosParte.Any(np => np.Contains(filtro, System.StringComparison.OrdinalIgnoreCase)));
        // When the filter ends in "*", the partial result is discarded and only an exact match
        // counts.
        if (!filtro.EndsWith("*")) return coincideParcial;
        return EsCoincidenciaExacta(p, filtro.TrimEnd('*'));
    }

    /// <summary>
    /// Verifica si alguno de los campos (NombreCorto, descripción, Medida, Marca, Origen, Categoría, Subcategoría,
    /// OEMs o NumerosParte) es igual al filtro usando String.Equals con OrdinalIgnoreCase.
    /// </summary>
    private bool EsCoincidenciaExacta(Producto p, string filtro)
    {
        return (!string.IsNullOrEmpty(p.NombreCorto) && p.NombreCorto.Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (!string.IsNullOrEmpty(p.DescripcionProducto) && p.DescripcionProducto.Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (!string.IsNullOrEmpty(p.Medida) && p.Medida.Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (p.IdMarca.HasValue && DataManager.Instance.GetMarca(p.IdMarca.Value).Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (p.IdOrigen.HasValue && DataManager.Instance.GetNombreOrigenById(p.IdOrigen.Value).Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (p.IdCategoria.HasValue && DataManager.Instance.GetCategoria(p.IdCategoria.Value).Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (p.IdSubcategoria.HasValue && p.IdCategoria.HasValue && DataManager.Instance.GetSubcategoria(p.IdCategoria.Value, p.IdSubcategoria.Value).Equals(filtro, System.StringComparison.OrdinalIgnoreCase))
               || (p.Oems != null && p.Oems.Any(oem => oem.Equals(filtro, System.StringComparison.OrdinalIgnoreCase)))
               || (p.NumerosParte != null && p.NumerosParte.Any(np => np.Equals(filtro, System.StringComparison.OrdinalIgnoreCase)));
    }

    public void ActualizarDropdowns()
    {
        // Se asume que DataManager.Instance.categorias ya está actualizado a nivel doméstico
        categorias = DataManager.Instance.categorias;

        // "Todas" goes first so that option i + 1 corresponds to categorias[i].
        List<string> opciones = new List<string> { "Todas" };
        foreach (var c in categorias)
        {
            opciones.Add(c.Nombre);
        }
        FiltroCategorias.ClearOptions();
        FiltroCategorias.AddOptions(opciones);
        FiltroCategorias.value = 0;
        // Called directly because setting value to the current index does not raise
        // onValueChanged, so the subcategories would otherwise go stale.
        OnCategoriaChanged();
    }

    public void OnCategoriaChanged()
    {
        if (FiltroCategorias.value == 0)
        {
            FiltroSubcategorias.ClearOptions();
            FiltroSubcategorias.AddOptions(new List<string> { "Todas" });
            FiltroSubcategorias.value = 0;
            // An empty list makes the subcategory filter fall back to its Count guard.
            currentSubcategorias = new List<Subcategoria>();
            return;
        }

        // Se obtiene la categoría seleccionada; el índice en el dropdown se desfasa en 1 debido a "Todas"
        Categoria catSeleccionada = categorias[FiltroCategorias.value - 1];
        // Shares the category's own list rather than copying it.
        currentSubcategorias = catSeleccionada.Subcategorias;
        List<string> opcionesSub = new List<string> { "Todas" };
        foreach (var sub in currentSubcategorias)
        {
            opcionesSub.Add(sub.Nombre);
        }
        FiltroSubcategorias.ClearOptions();
        FiltroSubcategorias.AddOptions(opcionesSub);
        FiltroSubcategorias.value = 0;
    }
    private string CsvSafe(string texto)
    {
        // Null or empty input gives an empty, unquoted cell.
        if (string.IsNullOrEmpty(texto)) return "";

        // Reemplaza salto de línea por espacio para no romper el CSV
        texto = texto.Replace("\r", " ").Replace("\n", " ");

        // Reemplaza comillas dobles por comillas dobles escapadas
        texto = texto.Replace("\"", "\"\"");

        // Envuelve en comillas por si tiene comas
        return $"\"{texto}\"";
    }
}
