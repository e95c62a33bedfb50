/*
 * Checks the stock screen's paging, code search, general search, category filters, CSV export and
 * per-location summary against a seed of twelve products. Each test changes inputs by named
 * actions and calls AplicarFiltros before reading the listed codes. In both search fields a
 * trailing asterisk turns a partial, case-insensitive match into an exact one. Exports are found
 * by comparing the persistent data folder before and after the export action.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StockTests : ConEscena
{
    StockHandler Stock => escena.Stock;
    /// <summary>
    /// Reads the internal codes of the rows on the current page in display order.
    /// </summary>
    string[] Codigos() => Filas<FilaStock>(Stock.ColumnTransform).Select(f => f.CodIntProducto.text).ToArray();

    [Fact]
    public void PaginaDeDiezEnDiezYDeshabilitaLosBotonesEnLosExtremos()
    {
        Accion("StockHandler.botonPaginaSiguiente");
        Assert.Equal(new[] { "FR-103", "AC-013" }, Codigos());
        string pantalla = escena.Mostrar(Stock);
        // Twelve products at ten per page give two pages, the second holding the last two.
        Assert.Contains("paginaActualText: 2\n  TotalPaginasText: 2\n  totalElementosText: 12", pantalla);
        Assert.Contains("botonPaginaSiguiente: (deshabilitado)", pantalla);

        Accion("StockHandler.botonPaginaAnterior");
        Assert.Equal(10, Codigos().Length);
        // Going back restores ten rows and disables the previous button on the first page.
        Assert.Contains("botonPaginaAnterior: (deshabilitado)", escena.Mostrar(Stock));
    }

    [Fact]
    public void ElCodigoBuscaParcialOExactoConAsterisco()
    {
        // Lowercase partial input matches both FA-002 and FA-0021.
        Accion("StockHandler.searchCodigo = fa-002");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FA-002", "FA-0021" }, Codigos());

        Accion("StockHandler.searchCodigo = FA-002*");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FA-002" }, Codigos());

        // The code field also searches a second reference, so REF-7004 finds FR-103.
        Accion("StockHandler.searchCodigo = REF-7004*");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FR-103" }, Codigos());
    }

    [Fact]
    public void LaBusquedaGeneralMiraVariosCamposParcialOExacto()
    {
        Accion("StockHandler.searchInputField = aceite");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FA-001", "AC-010", "AC-011", "FA-003" }, Codigos());

        Accion("StockHandler.searchInputField = aceite*");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FA-001", "FA-003" }, Codigos());

        // A partial match against the semicolon-separated number list (NP-3001;NP-3002 in the
        // export) finds FR-100.
        Accion("StockHandler.searchInputField = np-300");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FR-100" }, Codigos());

        Accion("StockHandler.searchInputField = inexistente");
        Accion("StockHandler.AplicarFiltros");
        Assert.Empty(Codigos());
        Assert.Contains("OutConsultaText: 0 Stock encontrados.", escena.Mostrar(Stock));
    }

    [Fact]
    public void FiltraPorCategoriaYSubcategoriaYLimpiaLosFiltros()
    {
        // Index 0 of each dropdown is Todas, so category value 3 selects Frenos and refills the
        // subcategory options.
        Assert.Equal(new[] { "Todas", "Filtros", "Lubricantes", "Frenos" }, Stock.FiltroCategorias.options.Select(o => o.text));
        Accion("StockHandler.FiltroCategorias = 3");
        Assert.Equal(new[] { "Todas", "Pastillas y zapatas", "Discos", "Líquidos" }, Stock.FiltroSubcategorias.options.Select(o => o.text));
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FR-100", "FR-101", "FR-102", "FR-103" }, Codigos());

        Accion("StockHandler.FiltroSubcategorias = 1");
        Accion("StockHandler.AplicarFiltros");
        Assert.Equal(new[] { "FR-100", "FR-103" }, Codigos());

        Accion("StockHandler.searchCodigo = FR");
        // Clearing resets the code text and both dropdowns and restores the full twelve-product
        // listing.
        Accion("StockHandler.LimpiarFiltrosDeBusqueda");
        Assert.Equal(("", 0, 0), (Stock.searchCodigo.text, Stock.FiltroCategorias.value, Stock.FiltroSubcategorias.value));
        Assert.Equal(10, Codigos().Length);
        Assert.Contains("totalElementosText: 12", escena.Mostrar(Stock));
    }

    [Fact]
    public void ExportaElStockFiltradoACsv()
    {
        Accion("StockHandler.searchCodigo = FR-10");
        Accion("StockHandler.AplicarFiltros");
        Datos.ObtenerProductoPorId(7).Medida = "280,5mm";
        // The file list taken before the export lets the new file be found with Except, whatever
        // its timestamp.
        var antes = Directory.GetFiles(Application.persistentDataPath, "StockFiltrado_*.csv");
        Accion("StockHandler.GenerarExcelStockFiltrado");

        string archivo = Directory.GetFiles(Application.persistentDataPath, "StockFiltrado_*.csv").Except(antes).Single();
        string[] lineas = File.ReadAllLines(archivo);
        File.Delete(archivo);
        Assert.Equal(new[] { "Plaza:,Santiago", "Sucursal:,Centro", "" }, lineas.Take(3));
        Assert.StartsWith("Cod. Interno,Codigo Proveedor", lineas[3]);
        // Codes get a leading apostrophe inside quotes, empty fields are left between commas and a
        // missing measure prints as No ingresada.
        Assert.Equal("\"'FR-100\",\"PRV-300\",\"REF-7001\",\"Pastillas de freno delanteras\",05/12/2026 09:10,\"Vitrina\",\"Mann\",\"No ingresada\",\"OEM-41060\",\"NP-3001;NP-3002\",16", lineas[4]);
        // The comma inside 280,5mm stays in the field because text values are quoted.
        Assert.Equal("\"'FR-101\",\"PRV-301\",\"REF-7002\",\"Disco de freno ventilado\",05/12/2026 09:10,\"Bodega A\",\"Mann\",\"280,5mm\",,,18", lineas[5]);
        // Eight lines are three header lines, one column row and FR-100 to FR-103.
        Assert.Equal(8, lineas.Length);
    }

    [Fact]
    public void SinStockListadoNoExporta()
    {
        Accion("StockHandler.searchCodigo = nada*");
        Accion("StockHandler.AplicarFiltros");
        var antes = Directory.GetFiles(Application.persistentDataPath, "StockFiltrado_*.csv");
        Accion("StockHandler.GenerarExcelStockFiltrado");

        // An identical file list shows that an empty listing writes no file.
        Assert.Equal(antes, Directory.GetFiles(Application.persistentDataPath, "StockFiltrado_*.csv"));
    }

    [Fact]
    public void ElPanelDeUbicacionesSumaPorUbicacionDeLaSucursal()
    {
        // Each line of the summary is a location and its summed quantity, with one line per
        // location.
        Assert.Equal("Bodega A : 96\nVitrina : 108", Stock.ubicacionesHandler.Ubicaciones_Text.text);
    }
}
