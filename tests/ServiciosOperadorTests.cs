/*
 * Drives the operator services screen through the shared scene and checks its text, rows and CSV
 * export against a seed built at run time. The constructor hands the base class a temporary copy
 * of the stub data whose services are dated relative to today, so the default period always has
 * data. Each test first loads operator 7 and then acts by named UI actions. Only services in state
 * 4 count toward the count and totals, while every service in the period is listed in ascending
 * time order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ServiciosOperadorTests : ConEscena
{
    static readonly DateTime hoy = DateTime.Today;
    /// <summary>
    /// Last day of the previous month: the first of this month minus one day, so for a mid-March
    /// today it is the last day of February.
    /// </summary>
    static readonly DateTime mesPasado = new DateTime(hoy.Year, hoy.Month, 1).AddDays(-1);

    /// <summary>
    /// The base class receives the path of the temporary seed file, not the data itself.
    /// </summary>
    public ServiciosOperadorTests() : base(SemillaConFechasDeHoy()) { }

    // Servicios del operador 7 en la sucursal 1 con fechas de este mes y del anterior.
    static string SemillaConFechasDeHoy()
    {
        // Only the serviciosRealizados array is replaced; the rest of the stub data, such as
        // operators and branches, is kept as read from disk.
        JObject datos = JObject.Parse(File.ReadAllText(Path.Combine(Raiz, "stubs/ApiServer/datos.json")));
        datos["serviciosRealizados"] = JArray.FromObject(new[]
        {
            new { id = 101, idOT = 1, idServicio = 1, idOperador = 7, idSucursal = 1, fecha = hoy.AddHours(10), idEstadoServicio = 4, valorServicio = 25000, nombreServicio = "Cambio de aceite" },
            new { id = 102, idOT = 1, idServicio = 2, idOperador = 7, idSucursal = 1, fecha = hoy.AddHours(8), idEstadoServicio = 4, valorServicio = 40000, nombreServicio = "Cambio de pastillas" },
            new { id = 103, idOT = 2, idServicio = 1, idOperador = 7, idSucursal = 1, fecha = hoy.AddHours(9), idEstadoServicio = 2, valorServicio = 25000, nombreServicio = "Cambio de aceite" },
            new { id = 104, idOT = 2, idServicio = 3, idOperador = 7, idSucursal = 1, fecha = mesPasado.AddHours(12), idEstadoServicio = 4, valorServicio = 18000, nombreServicio = "Alineación" },
        });
        // A new temporary file on each construction keeps every test's seed independent of the
        // others.
        string archivo = Path.GetTempFileName();
        File.WriteAllText(archivo, datos.ToString());
        return archivo;
    }

    ServiciosOperadorHandler Servicios => escena.Servicios;
    string[] Nombres() => Filas<FilaServicoOperador>(Servicios.ServiciosContent).Select(f => f.Nombre.text).ToArray();

    [Fact]
    public void MuestraLosServiciosDelMesConTotalesYBonosDeLosRealizados()
    {
        Accion("ServiciosOperadorHandler.SolicitarServiciosPorOperador 7");

        string pantalla = escena.Mostrar(Servicios);
        Assert.Contains("NombreColaborador_Text: Juan Pérez\n  CodColaborador_Text: 7", pantalla);
        // The count and total cover only ids 101 and 102 in state 4: 25000 + 40000 = 65000, so the
        // in-progress 103 is listed but not counted.
        Assert.Contains("CantidadServicios_Text: Servicios realizados : 2\n  MontoTotalServicios_Text: Monto total : 65.000\n  MontoTotalBonos_Text: Monto total en bonos : 8.250", pantalla);
        // Rows run by time (08:00, 09:00, 10:00), and 104 from last month is outside the default
        // period.
        Assert.Equal(new[] { "Cambio de pastillas", "Cambio de aceite", "Cambio de aceite" }, Nombres());
        var fila = Filas<FilaServicoOperador>(Servicios.ServiciosContent)[1];
        // Row 1 is id 103 at 09:00, showing the state text, a thousands-separated value and a
        // dd-MM-yyyy HH:mm date.
        Assert.Equal(("En Progreso", "25.000", hoy.ToString("dd-MM-yyyy") + " 09:00"), (fila.Estado.text, fila.Valor.text, fila.Fecha.text));
    }

    [Fact]
    public void ElPeriodoTecleadoCuentaLaFechaFinalEntera()
    {
        Accion("ServiciosOperadorHandler.SolicitarServiciosPorOperador 7");
        // Start and end on the same day still find 104 at 12:00, so the end date covers the whole
        // day rather than stopping at midnight.
        Accion($"ServiciosOperadorHandler.datePickerInicio.Fecha_Input = {mesPasado:dd-MM-yyyy}");
        Accion($"ServiciosOperadorHandler.datePickerFin.Fecha_Input = {mesPasado:dd-MM-yyyy}");
        Accion("ServiciosOperadorHandler.botonFiltrarFechas");
        Assert.Equal(new[] { "Alineación" }, Nombres());
        Assert.Contains("Monto total en bonos : 1.500", escena.Mostrar(Servicios));

        Accion("ServiciosOperadorHandler.datePickerInicio.Fecha_Input = 01-01-2020");
        Accion("ServiciosOperadorHandler.datePickerFin.Fecha_Input = 31-01-2020");
        Accion("ServiciosOperadorHandler.botonFiltrarFechas");
        Assert.Empty(Nombres());
        Assert.Contains("OutText: 0 Servicos proporcioando por el Colaborador entre las fechas seleccionadas.", escena.Mostrar(Servicios));

        // An unparsable start date makes the filter restore the last valid start value instead of
        // keeping the typed text.
        Accion("ServiciosOperadorHandler.datePickerInicio.Fecha_Input = ayer");
        Accion("ServiciosOperadorHandler.botonFiltrarFechas");
        Assert.Equal("01-01-2020", Servicios.datePickerInicio.Fecha_Input.text);
    }

    [Fact]
    public void UnOperadorSinServiciosLoDice()
    {
        // Branch 2 with operator 8 has no seeded services, which gives the empty-list message.
        Datos.sucursalActual.id = 2;
        Accion("ServiciosOperadorHandler.SolicitarServiciosPorOperador 8");

        Assert.Contains("OutText: 0 Servicios proporcionados por el colaborador.", escena.Mostrar(Servicios));
    }

    [Fact]
    public void ExportaLosServiciosFiltradosConSuLineaDeTotales()
    {
        Accion("ServiciosOperadorHandler.botonExportarCSV");
        // Exporting before any services are loaded shows a modal instead of writing a file.
        Assert.Equal("No hay servicios filtrados para exportar.", UltimoModal);

        Accion("ServiciosOperadorHandler.SolicitarServiciosPorOperador 7");
        Datos.ObtenerServicioPorId(2).BonificacionPorcentaje = 2.5;
        var cultura = CultureInfo.CurrentCulture;
        // Under es-CL the percentage is still written as 2.5 with a point, and the finally block
        // restores the culture so later tests are unaffected.
        CultureInfo.CurrentCulture = new CultureInfo("es-CL");
        try { Accion("ServiciosOperadorHandler.botonExportarCSV"); }
        finally { CultureInfo.CurrentCulture = cultura; }

        // The name uses the collaborator with spaces turned into underscores and the period from
        // the first of the month to today in yyyyMMdd.
        string nombre = $"Servicios_Juan_Pérez_{new DateTime(hoy.Year, hoy.Month, 1):yyyyMMdd}_{hoy:yyyyMMdd}.csv";
        Assert.Equal("Archivo generado: " + nombre, UltimoModal);
        string archivo = Path.Combine(Application.persistentDataPath, nombre);
        string[] lineas = File.ReadAllLines(archivo);
        File.Delete(archivo);
        Assert.Equal("Colaborador:,Juan Pérez", lineas[0]);
        Assert.Equal("\"Cambio de pastillas\",40000,60,3000,2.5,5000", lineas[4]);
        // The totals row leaves two columns empty and repeats 65000 and the 8250 in bonuses shown
        // on screen.
        Assert.Equal("TOTALES,65000,90,,,8250", lineas.Last());
    }
}
