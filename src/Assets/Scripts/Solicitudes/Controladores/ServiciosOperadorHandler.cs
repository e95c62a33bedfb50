/*
 * Shows the services a chosen collaborator performed at the current branch, with date filtering,
 * paging, totals and CSV export. SolicitarServiciosPorOperador asks ApiController for the data and
 * shows the collaborator. ServiciosOperadorRecibido then reads the results from DataManager,
 * resets the date range to the current month and filters. FiltrarPorFecha narrows
 * serviciosConsultados into serviciosFiltrado, ListarServicios writes totals and rebuilds
 * paginacion, and ActualizarPagina draws the current page's rows. The page buttons, the filter
 * button and the export button all act on serviciosFiltrado, so it must be filled before they show
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServiciosOperadorHandler : MonoBehaviour
{
    /// <summary>
    /// String event raised with the messages shown to the user during CSV export.
    /// </summary>
    public GameEventStringSO Modal;
    /// <summary>
    /// Set by SolicitarServiciosPorOperador. PopulateColaboradorData needs it and its Persona
    /// non-null, while the CSV export falls back to a default name when either is null.
    /// </summary>
    [Header("Producto")] [Space]
    private Colaborador ColaboradorSeleccionado;
    [SerializeField] private TMP_Text NombreColaborador_Text;
    [SerializeField] private TMP_Text CodColaborador_Text;
    [SerializeField] private TMP_Text CantidadServicios_Text;
    [SerializeField] private TMP_Text MontoTotalServicios_Text;
    [SerializeField] private TMP_Text MontoTotalBonos_Text;
    /// <summary>
    /// Row prefab; one copy is instantiated under ServiciosContent for each service on the current
    /// page.
    /// </summary>
    public FilaServicoOperador filaServicoOperador;
    /// <summary>
    /// Row parent; LimpiarLista keeps its first child and destroys the rest.
    /// </summary>
    public Transform ServiciosContent;
    [SerializeField] private TMP_Text OutText;

    [Header("Paginación")]
    [SerializeField] private TMP_Text paginaActualText;
    [SerializeField] private TMP_Text TotalPaginasText;
    [SerializeField] private TMP_Text totalElementosText;
    [SerializeField] private Button botonPaginaSiguiente;
    [SerializeField] private Button botonPaginaAnterior;
    /// <summary>
    /// Page size handed to each new Paginacion built by InicializarPaginacion.
    /// </summary>
    [SerializeField] private int elementosPorPagina = 50;
    /// <summary>
    /// Chosen from the row's index in the whole filtered list, not its index within the page.
    /// </summary>
    public Color oddColor;
    public Color evenColor;

    /// <summary>
    /// Null until ListarServicios first sees a non-empty filtered list. It is replaced on every
    /// later listing.
    /// </summary>
    private Paginacion paginacion;

    /// <summary>
    /// Same list object as DataManager.serviciosRealizadosConsultados, unfiltered; every date
    /// filter starts again from it.
    /// </summary>
    private List<ServicioRealizado> serviciosConsultados = new List<ServicioRealizado>();
    /// <summary>
    /// Date-filtered services ordered by Fecha, in every state. Totals, page rows and the CSV are
    /// all taken from this list.
    /// </summary>
    private List<ServicioRealizado> serviciosFiltrado = new List<ServicioRealizado>();

    [Header("Filtros de Fecha")]
    public DatePicker datePickerInicio;
    public DatePicker datePickerFin;
    [SerializeField] private Button botonFiltrarFechas;

    [SerializeField] private Button botonExportarCSV;


    /// <summary>
    /// Clears only the count and amount texts; ListarServicios writes the bonus total itself.
    /// </summary>
    public void LimpiarDatos()
    {
        CantidadServicios_Text.text = "";
        MontoTotalServicios_Text.text = "";
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable with the same method groups, so enabling
    /// the object again does not subscribe twice.
    /// </summary>
    private void OnEnable()
    {
        botonExportarCSV.onClick.AddListener(GenerarCSVServiciosRealizados);

        botonPaginaSiguiente.onClick.AddListener(SiguientePagina);
        botonPaginaAnterior.onClick.AddListener(PaginaAnterior);
        botonFiltrarFechas.onClick.AddListener(FiltrarPorFecha);
        LimpiarLista(ServiciosContent);
        LimpiarDatos();

        // The range runs from the first of the current month to today; on the 17th of a month it
        // is the 1st through the 17th. No filtering runs until FiltrarPorFecha is called.
        DateTime ahora = DateTime.Today;
        DateTime primerDiaMes = new DateTime(ahora.Year, ahora.Month, 1);
        datePickerInicio.SetDate(primerDiaMes);
        datePickerFin.SetDate(ahora);
    }

    private void OnDisable()
    {
        botonExportarCSV.onClick.RemoveListener(GenerarCSVServiciosRealizados);
        botonPaginaSiguiente.onClick.RemoveListener(SiguientePagina);
        botonPaginaAnterior.onClick.RemoveListener(PaginaAnterior);
        botonFiltrarFechas.onClick.RemoveListener(FiltrarPorFecha);
    }

    /// <summary>
    /// Only sends the request and shows the collaborator. The results are read later by
    /// ServiciosOperadorRecibido. DataManager.sucursalActual must already be set.
    /// </summary>
    public void SolicitarServiciosPorOperador(int id)
    {
        ApiController.Instance.ObtenerServiciosRealizadosPorOperadorYSucursal(id, DataManager.Instance.sucursalActual.id);
        ColaboradorSeleccionado = DataManager.Instance.ObtenerColaboradorPorId(id);
        PopulateColaboradorData();
    }

    public void PopulateColaboradorData()
    {
        NombreColaborador_Text.text = ColaboradorSeleccionado.Persona.nombre_completo;
        CodColaborador_Text.text = ColaboradorSeleccionado.id.ToString();
    }

    /// <summary>
    /// Reads the list DataManager holds, so it must run after the request's results are stored
    /// there.
    /// </summary>
    public void ServiciosOperadorRecibido()
    {
        serviciosConsultados = DataManager.Instance.serviciosRealizadosConsultados;
        if (serviciosConsultados.Count > 0)
        {
            // FiltrarPorFecha below replaces this list at once, filtering and sorting from
            // serviciosConsultados again.
            serviciosFiltrado = serviciosConsultados.OrderBy(s => s.Fecha).ToList();

            DateTime ahora = DateTime.Today;
            DateTime primerDiaMes = new DateTime(ahora.Year, ahora.Month, 1);

            // Resetting the pickers makes each new collaborator open on the current month,
            // whatever range was chosen before.
            datePickerInicio.SetDate(primerDiaMes);
            datePickerFin.SetDate(ahora);
            FiltrarPorFecha();
        }
        else
        {
            // Only the rows and the message change here; the totals texts and serviciosFiltrado
            // keep their earlier values.
            LimpiarLista(ServiciosContent);
            OutText.text = "0 Servicios proporcionados por el colaborador.";
        }
    }

    public void FiltrarPorFecha()
    {
        DateTime fechaInicio = datePickerInicio.GetSelectedDate();
        DateTime fechaFinInclusiva = datePickerFin.GetSelectedDate();

        // The end moves to one second before the next midnight. For an end picked as the 17th at
        // 00:00, that is the 17th at 23:59:59, so the whole end day is included. A service with a
        // null Fecha fails both lifted comparisons and is left out.
        DateTime fechaFin = fechaFinInclusiva.AddDays(1).AddSeconds(-1);

        serviciosFiltrado = serviciosConsultados
            .Where(s => s.Fecha >= fechaInicio && s.Fecha <= fechaFin)
            .OrderBy(s => s.Fecha)
            .ToList();

        ListarServicios();
    }

    public void ListarServicios()
    {
        LimpiarFormulario();
        // A deferred query, so it is enumerated again by Count, Sum and GroupBy. Only services in
        // the Realizado state count toward the totals, even though the rows list every state.
        var serviciosRealizados = serviciosFiltrado.Where(s => s.IdEstadoServicio == (int)EstadoOT.Realizado);
        CantidadServicios_Text.text = "Servicios realizados : " + serviciosRealizados.Count();
        // Formatted with es-ES group separators and no decimals, so 1234567 shows as "1.234.567".
        MontoTotalServicios_Text.text = "Monto total : " + serviciosRealizados.Sum(s => s.ValorServicio).ToString("N0", CultureInfo.GetCultureInfo("es-ES"));

        var bonosPorServicio = serviciosRealizados
            .GroupBy(s => s.IdServicio);

        // Each group's per-service bonus is multiplied by the number of realized services in it.
        // Three realized services sharing an IdServicio whose BonificacionTotal is 2000 add 6000.
        // An IdServicio missing from DataManager.servicios adds 0.
        decimal totalBonos = bonosPorServicio.Sum(g =>
        {
            var servicio = DataManager.Instance.servicios.FirstOrDefault(serv => serv.Id == g.Key);
            var bonoPorServicio = servicio?.BonificacionTotal ?? 0;

            return bonoPorServicio * g.Count();
        });

        MontoTotalBonos_Text.text = "Monto total en bonos : " + totalBonos.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));

        // With no services in range, the zero totals above stay visible, the rows were already
        // cleared by LimpiarFormulario, and paginacion keeps its old value.
        if (serviciosFiltrado.Count == 0)
        {
            OutText.text = "0 Servicos proporcioando por el Colaborador entre las fechas seleccionadas.";
            return;
        }
        OutText.text = "";
        InicializarPaginacion(serviciosFiltrado.Count);
        ActualizarPagina();
    }

    /// <summary>
    /// Rebuilds the rows of the current page from scratch. The previous and next buttons are
    /// disabled at the first and last page.
    /// </summary>
    public void ActualizarPagina()
    {
        LimpiarLista(ServiciosContent);
        if (serviciosFiltrado.Count == 0)
        {
            LimpiarFormulario();
            return;
        }
        botonPaginaAnterior.interactable = !paginacion.EsPrimeraPagina();
        botonPaginaSiguiente.interactable = !paginacion.EsUltimaPagina();

        // Min clamps the end index to the list size, so a short last page does not read past the
        // end of serviciosFiltrado.
        for (int i = paginacion.ObtenerIndiceInicio();
             i < Mathf.Min(paginacion.ObtenerIndiceFinal(), serviciosFiltrado.Count);
             i++)
        {
            ServicioRealizado servicio = serviciosFiltrado[i];

            FilaServicoOperador nuevaFila = Instantiate(filaServicoOperador, ServiciosContent);
            // The number is 1-based across the whole filtered list, so numbering continues from
            // one page to the next.
            int pos = i + 1;
            PopulateDatosServicio(pos, nuevaFila, servicio);
            nuevaFila.Background.color = (i % 2 == 0) ? evenColor : oddColor;
        }

        ActualizarTextoPaginacion();
    }

    /// <summary>
    /// Fecha.Value is present here, because rows come only from serviciosFiltrado, which
    /// FiltrarPorFecha builds without null dates.
    /// </summary>
    private void PopulateDatosServicio(int pos, FilaServicoOperador f, ServicioRealizado s)
    {
        f.SetId(s.IdOT);
        f.Numero.text = pos.ToString();
        f.Nombre.text = s.NombreServicio;
        f.Estado.text = ParsearIdEstadoServicio(s.IdEstadoServicio);
        f.Valor.text = s.ValorServicio.ToString("N0", CultureInfo.GetCultureInfo("es-ES"));
        // Shows day-month-year with 24-hour time.
        f.Fecha.text = s.Fecha.Value.ToString("dd-MM-yyyy HH:mm", CultureInfo.GetCultureInfo("es-ES"));
    }

    private void ActualizarTextoPaginacion()
    {
        paginaActualText.text = paginacion.PaginaActual.ToString();
        TotalPaginasText.text = paginacion.TotalPaginas.ToString();
    }

    public void SiguientePagina()
    {
        // The null-conditional guards a click before any listing exists. ActualizarPagina then
        // only clears the rows, since serviciosFiltrado is empty in that case.
        paginacion?.SiguientePagina();
        ActualizarPagina();
    }

    public void PaginaAnterior()
    {
        paginacion?.PaginaAnterior();
        ActualizarPagina();
    }

    /// <summary>
    /// A new Paginacion replaces the old one, so each filter discards the previous page position.
    /// </summary>
    public void InicializarPaginacion(int total)
    {
        paginacion = new Paginacion(total, elementosPorPagina, 1);

        totalElementosText.text = total.ToString();
    }

    public void LimpiarFormulario()
    {
        LimpiarLista(ServiciosContent);
        LimpiarDatos();
    }

    public void LimpiarLista(Transform content)
    {
        // Index 0 is kept, as a header or template row. Unity's Destroy takes effect only at the
        // end of the frame, so childCount does not shrink during the loop and every child from
        // index 1 on is visited.
        if (content.childCount > 1)
        {
            for (int i = 1; i < content.childCount; i++)
            {
                Destroy(content.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Maps EstadoOT values to display labels; any other value shows "-".
    /// </summary>
    private string ParsearIdEstadoServicio(int idEstadoServicio)
    {
        switch (idEstadoServicio)
        {
            case (int)EstadoOT.SinIniciar: return "Sin Iniciar";
            case (int)EstadoOT.EnProgreso: return "En Progreso";
            case (int)EstadoOT.EnPausa: return "En Pausa";
            case (int)EstadoOT.Realizado: return "Reliazado";
            default: return "-";
        }
    }

    /// <summary>
    /// Exports only the services in serviciosFiltrado whose state is Realizado, so the file can
    /// hold fewer services than the screen shows.
    /// </summary>
    public void GenerarCSVServiciosRealizados()
    {
        // An empty selection only raises a message on Modal; no file is written.
        if (serviciosFiltrado == null || serviciosFiltrado.Count == 0)
        {
            Modal.Raise("No hay servicios filtrados para exportar.");
            return;
        }

        string nombreColaborador = ColaboradorSeleccionado?.Persona?.nombre_completo ?? "Colaborador";
        DateTime fechaInicio = datePickerInicio.GetSelectedDate();
        DateTime fechaFin = datePickerFin.GetSelectedDate();

        StringBuilder csv = new StringBuilder();

        csv.AppendLine($"Colaborador:,{nombreColaborador}");
        csv.AppendLine($"Periodo:,Desde {fechaInicio:dd-MM-yyyy} hasta {fechaFin:dd-MM-yyyy}");
        csv.AppendLine();
        csv.AppendLine("Servicio,Valor,Minutos,Bono $,Bono %,Bono Total");

        decimal totalValores = 0;
        int totalMinutos = 0;
        decimal totalBonos = 0;

        foreach (var servicio in serviciosFiltrado.Where(s => s.IdEstadoServicio == (int)EstadoOT.Realizado))
        {
            // Minutes and bonuses come from the service catalog. If the lookup returns null, each
            // of them is written as 0.
            var servicioInfo = DataManager.Instance.ObtenerServicioPorId(servicio.IdServicio);

            string nombre = servicio.NombreServicio;
            decimal valor = servicio.ValorServicio;
            int minutos = servicioInfo?.Minutos ?? 0;
            decimal bonoValor = servicioInfo?.BonificacionValor ?? 0m;
            double bonoPorcentaje = servicioInfo?.BonificacionPorcentaje ?? 0f;
            decimal bonoTotal = servicioInfo?.BonificacionTotal ?? 0m;

            // The name is wrapped in quotes with inner quotes doubled, so a name containing a
            // comma or a quote stays in one cell. Invariant formatting writes "." as the decimal
            // point and no group separators, which keeps the numbers from adding extra commas.
            csv.AppendLine(FormattableString.Invariant($"\"{nombre?.Replace("\"", "\"\"")}\",{valor},{minutos},{bonoValor},{bonoPorcentaje},{bonoTotal}"));

            totalValores += valor;
            totalMinutos += minutos;
            totalBonos += bonoTotal;
        }

        csv.AppendLine();
        // The two empty fields leave the Bono $ and Bono % columns blank, so each total sits under
        // Valor, Minutos and Bono Total.
        csv.AppendLine(FormattableString.Invariant($"TOTALES,{totalValores},{totalMinutos},,,{totalBonos}"));

        // Spaces in the name become underscores and the dates are written as yyyyMMdd. A
        // collaborator named "Nombre Apellido" gives
        // "Servicios_Nombre_Apellido_<start>_<end>.csv".
        string nombreArchivo = $"Servicios_{nombreColaborador.Replace(" ", "_")}_{fechaInicio:yyyyMMdd}_{fechaFin:yyyyMMdd}.csv";
        string rutaDestino = Path.Combine(Application.persistentDataPath, nombreArchivo);

        // Overwrites any earlier file with the same name. Encoding.UTF8 writes a byte-order mark,
        // which lets spreadsheet programs detect the encoding.
        File.WriteAllText(rutaDestino, csv.ToString(), Encoding.UTF8);

        Modal.Raise($"Archivo generado: {nombreArchivo}");
        // Opens the written file with the operating system's handler for a file URL.
        Application.OpenURL($"file:///{rutaDestino}");
    }
}
