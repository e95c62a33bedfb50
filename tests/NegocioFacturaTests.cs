/*
 * Drives the purchase-invoice pricing screen through Accion lines, the same syntax the example
 * accepts, after the constructor loads the item list. Tests set row or header fields by path,
 * apply header values to all rows, page through items and send prices, then read row texts,
 * getters or the last modal. Amounts use dots for thousands and commas for decimals, so "3.500" is
 * three thousand five hundred and "10,00" is ten.
 */
using System.Linq;
using Xunit;

public class NegocioFacturaTests : ConEscena
{
    NegocioFacturaHandler Negocio => escena.NegocioFactura;
    /// <summary>
    /// Rows are 1-based here to match the path syntax, while the list from Filas is 0-based after
    /// the header.
    /// </summary>
    FilaNegocioFactura Fila(int i) => Filas<FilaNegocioFactura>(Negocio.ItemsTransform)[i - 1];
    const string Fila1 = "NegocioFacturaHandler.ItemsTransform.1.";

    /// <summary>
    /// Each test starts with the current invoice already loaded into rows.
    /// </summary>
    public NegocioFacturaTests() => Accion("NegocioFacturaHandler.PopulateItemList");

    [Fact]
    public void CargaLosPreciosYLosNegociosVuelvenConEllos()
    {
        Assert.Contains("NumeroDocumento_Text: 55231\n  EmisorDocumento_Text: Distribuidora Repuestos Sur", escena.Mostrar(Negocio));
        Assert.Equal(("FA-001", "3.500", "9.490", "3.400"), (Fila(1).CodigoInterno_Text.text, Fila(1).PrecioUnitario_Input.text, Fila(1).PrecioFinalActual_Text.text, Fila(1).PrecioUnitarioAnterior_Text.text));

        // A 30 percent margin on every row, suggested prices copied to final prices, then sent;
        // all three items are accepted.
        Accion("NegocioFacturaHandler.margen_porcentaje_Input = 30");
        Accion("NegocioFacturaHandler.ApplyMargenToAll");
        Accion("NegocioFacturaHandler.CargarSugeridoComoPrecioFinalEnTodos");
        Accion("NegocioFacturaHandler.CargarPreciosDeFacturaDeCompra");
        Assert.Equal("Se cargaron 3 precios de la factura.", UltimoModal);

        // After reloading, the sent prices are the current ones and each invoice cost becomes the
        // previous price.
        Accion("NegocioFacturaHandler.PopulateItemList");
        Assert.Equal(new[] { "5.415", "27.846", "19.338" }, Filas<FilaNegocioFactura>(Negocio.ItemsTransform).Select(f => f.PrecioFinalActual_Text.text));
        Assert.Equal(new[] { "3.500", "18.000", "12.500" }, Filas<FilaNegocioFactura>(Negocio.ItemsTransform).Select(f => f.PrecioUnitarioAnterior_Text.text));
    }

    [Fact]
    public void CalculaCostoTotalSugeridoNetoEIva()
    {
        // Row 1 cost: 3.500 plus 10, 2, 3 and 5 percent (350, 70, 105, 175) plus fixed 100 and 50
        // gives 4.350; 4.350 × 1.3 × 1.19 rounds to 6.729.
        foreach (var (campo, valor) in new[] { ("fletePorcentaje_Input", "10"), ("leyRepPorcentaje_Input", "2"), ("creditoPorcentaje_Input", "3"),
                                               ("variacionPorcentaje_Input", "5"), ("fleteValor_Input", "100"), ("leyRepValor_Input", "50"), ("margen_Input", "30") })
            Accion(Fila1 + campo + " = " + valor);
        Assert.Equal(("4.350", "6.729"), (Fila(1).CostoTotal_Input.text, Fila(1).sugerido_Input.text));

        Accion(Fila1 + "precioFinal_Input = 6.990");
        // 6.990 splits into net and VAT in the ratio 1 to 0.19: 5.874 + 1.116.
        Assert.Equal((6990m, 5874m, 1116m), (Fila(1).GetPrecioFinal(), Fila(1).GetNeto(), Fila(1).GetIVA()));
    }

    [Fact]
    public void LosCamposDeCabeceraSeAplicanATodasLasFilas()
    {
        Accion("NegocioFacturaHandler.flete_porcentaje_Input = 10");
        Accion("NegocioFacturaHandler.Flete_field.Valor_Input = 100");
        Accion("NegocioFacturaHandler.ApplyFleteToAll");
        Accion("NegocioFacturaHandler.leyRep_porcentaje_Input = 5");
        Accion("NegocioFacturaHandler.ApplyLeyRepToAll");
        Accion("NegocioFacturaHandler.credito_porcentaje_Input = 5");
        Accion("NegocioFacturaHandler.ApplyCreditoToAll");
        Accion("NegocioFacturaHandler.variacion_porcentaje_Input = -10");
        Accion("NegocioFacturaHandler.ApplyVariacionToAll");

        // Row 1: 3.500 + 350 + 100 + 175 + 175 − 350 = 3.950; rows 2 and 3 follow the same rule
        // from 18.000 and 12.500.
        Assert.Equal(new[] { "3.950", "19.900", "13.850" }, Filas<FilaNegocioFactura>(Negocio.ItemsTransform).Select(f => f.CostoTotal_Input.text));
    }

    [Fact]
    public void AlPaginarCadaFilaGuardaLoEscrito()
    {
        // Two items per page puts three items on two pages, with FR-100 alone on page 2.
        Accion("NegocioFacturaHandler.elementosPorPagina = 2");
        Accion("NegocioFacturaHandler.PopulateItemList");
        Accion(Fila1 + "fletePorcentaje_Input = 10");
        Accion(Fila1 + "margen_Input = 30");
        Accion(Fila1 + "precioFinal_Input = 7.000");

        // Leaving and returning to page 1 must keep what was typed; 5.956 is (3.500 + 350) × 1.3 ×
        // 1.19 rounded.
        Accion("NegocioFacturaHandler.botonPaginaSiguiente");
        Assert.Equal("FR-100", Fila(1).codigoInterno);
        Accion("NegocioFacturaHandler.botonPaginaAnterior");

        Assert.Equal(("FA-001", "10,00", "30,0", "5.956"), (Fila(1).codigoInterno, Fila(1).fletePorcentaje_Input.text, Fila(1).margen_Input.text, Fila(1).sugerido_Input.text));
        Assert.Equal(7000m, Fila(1).GetPrecioFinal());
    }

    [Fact]
    public void EnVariasPaginasSeAplicaYSeCargaTodaLaFactura()
    {
        Accion("NegocioFacturaHandler.elementosPorPagina = 2");
        Accion("NegocioFacturaHandler.PopulateItemList");
        Accion("NegocioFacturaHandler.flete_porcentaje_Input = 10");
        Accion("NegocioFacturaHandler.ApplyFleteToAll");
        Accion("NegocioFacturaHandler.margen_porcentaje_Input = 30");
        Accion("NegocioFacturaHandler.ApplyMargenToAll");
        Accion("NegocioFacturaHandler.CargarSugeridoComoPrecioFinalEnTodos");
        // The actions stay on page 1, yet the load covers all three items, and page 2 shows
        // freight and 12.500 × 1.1 × 1.3 × 1.19 ≈ 21.271.
        Assert.Contains("paginaActualText: 1", escena.Mostrar(Negocio));

        Accion("NegocioFacturaHandler.CargarPreciosDeFacturaDeCompra");
        Assert.Equal("Se cargaron 3 precios de la factura.", UltimoModal);
        Accion("NegocioFacturaHandler.botonPaginaSiguiente");
        Assert.Equal(("FR-100", "10,00", "21.271"), (Fila(1).codigoInterno, Fila(1).fletePorcentaje_Input.text, Fila(1).precioFinal_Input.text));
    }

    [Fact]
    public void OtraFacturaNoTraeLoEscritoEnLaAnterior()
    {
        Accion(Fila1 + "fletePorcentaje_Input = 10");
        // A changed unit price in the fetched document stands in for another invoice; the reload
        // shows it and drops the typed freight.
        Datos.documentoConsultado.ListaItem.Items[0].PrecioUnitario = 4000;
        Accion("NegocioFacturaHandler.PopulateItemList");
        Assert.Equal(("4.000", ""), (Fila(1).PrecioUnitario_Input.text, Fila(1).fletePorcentaje_Input.text));
    }

    [Fact]
    public void NoCargaUnPrecioEnCeroNiBajoElCosto()
    {
        // Final prices start empty, so sending fails on the first item at zero; later 3.000 is
        // under FA-001's 3.500 cost.
        Accion("NegocioFacturaHandler.CargarPreciosDeFacturaDeCompra");
        Assert.Contains("el precio de FA-001 no puede ser 0", UltimoModal);

        Accion("NegocioFacturaHandler.CargarSugeridoComoPrecioFinalEnTodos");
        Accion(Fila1 + "precioFinal_Input = 3.000");
        Accion("NegocioFacturaHandler.CargarPreciosDeFacturaDeCompra");
        Assert.Contains("FA-001 no puede ser menor a su costo total", UltimoModal);
    }

    [Fact]
    public void TabPasaAlSiguienteCampoYDeUnaFilaALaOtra()
    {
        // Tab goes from variation to margin, and two more tabs leave row 1 for row 2's freight
        // percent field.
        Accion(Fila1 + "variacionPorcentaje_Input = 1");
        Accion("tab");
        Assert.True(Fila(1).margen_Input.isFocused);
        Accion("tab");
        Accion("tab");
        Assert.True(Fila(2).fletePorcentaje_Input.isFocused);
    }
}
