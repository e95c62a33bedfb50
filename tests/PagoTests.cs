/*
 * Covers the payment screen: filling amounts by path, the balance and messages as amounts change,
 * dollar conversion, the validation message and the server's answer on registration.
 * PagarConUnImporte opens the form and fills the first amount row; the stub's document to pay
 * totals 59.500. Some tests alter Datos first to reach rejection paths, and the theory reads the
 * private Pago field by reflection to inspect the view model that ValidarPago builds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PagoTests : ConEscena
{
    PagoHandler Pago => escena.Pago;
    string Pantalla => escena.Mostrar(Pago);

    /// <summary>
    /// Opens the form and fills the one starting amount row with an amount and a receipt number.
    /// </summary>
    void PagarConUnImporte(string monto, string comprobante = "4711")
    {
        Accion("PagoHandler.FormularioDePago");
        Accion("PagoHandler.importesContent.1.Abono_Input = " + monto);
        Accion("PagoHandler.importesContent.1.Comprobante_Input = " + comprobante);
    }

    [Fact]
    public void PagaElDocumentoYElServidorLoMarcaPagado()
    {
        PagarConUnImporte("59.500");
        // Paying the whole 59.500 leaves nothing pending.
        Assert.Contains("totalAPagarText: 59.500\n  saldoPendienteText: 0", Pantalla);

        Accion("PagoHandler.RegistrarPago");
        Assert.Equal("Pago registrado y documento actualizado", UltimoModal);

        // Type 2 documents of branch 1 are fetched again to see the server now marks the document
        // as paid.
        escena.Api.ObtenerDocumentosPorTipos(1, new List<int> { 2 });
        Host.RunLoop();
        Assert.True(Datos.documentosConsultados.Single().Pagado);
    }

    [Fact]
    public void ElServidorRechazaUnDocumentoDesconocidoOUnTotalQueNoEsElSuyo()
    {
        // A lowered local total lets the amounts match locally, but the server compares against
        // its own total.
        Datos.documentoAEmitir.Total = 1000;
        PagarConUnImporte("1.000");
        Accion("PagoHandler.RegistrarPago");
        Assert.Equal("El total pagado no coincide con el total del documento", UltimoModal);

        // An id the server doesn't know is rejected even with matching amounts.
        Datos.documentoAEmitir.Id = 99;
        PagarConUnImporte("1.000");
        Accion("PagoHandler.RegistrarPago");
        Assert.Equal("Documento no encontrado", UltimoModal);
    }

    [Fact]
    public void ElSaldoYElMensajeSiguenALosImportes()
    {
        Accion("PagoHandler.FormularioDePago");
        Accion("PagoHandler.AgregarImporte");
        // 30.000 of 59.500 leaves 29.500 and the too-low message; adding 40.000 reaches 70.000
        // with zero pending and the too-high message.
        Accion("PagoHandler.importesContent.1.Abono_Input = 30.000");
        Assert.Contains("OutText: Los importes no puden ser menores que el Total a Pagar.", Pantalla);
        Assert.Contains("saldoPendienteText: 29.500", Pantalla);

        Accion("PagoHandler.importesContent.2.Abono_Input = 40.000");
        Assert.Contains("OutText: Los importes no puden ser mayores que el Total a Pagar.", Pantalla);
        Assert.Contains("saldoPendienteText: 0\n  totalAbonadoText: 70.000", Pantalla);

        // Removing row 2 brings back the earlier balance.
        Accion("PagoHandler.importesContent.2.Remover_Button");
        Assert.Single(Filas<FilaImporte>(Pago.importesContent));
        Assert.Contains("saldoPendienteText: 29.500", Pantalla);

        Accion("PagoHandler.importesContent.1.Abono_Input = 59.500");
        // The exact total clears the message entirely.
        Assert.DoesNotContain("OutText", Pantalla);
    }

    [Fact]
    public void LosDolaresSeConviertenAPesosORechazanLoInvalido()
    {
        Accion("PagoHandler.FormularioDePago");
        // 10 dollars at 950,5 is 9.505 pesos, lowering the balance from 59.500 to 49.995.
        Accion("PagoHandler.CantidadDolares = 10");
        Accion("PagoHandler.ValorDolar = 950,5");
        Assert.Contains("ConversionDolarAPesos: 9.505", Pantalla);
        Assert.Contains("saldoPendienteText: 49.995", Pantalla);

        Accion("PagoHandler.CantidadDolares = diez");
        Assert.Contains("ConversionDolarAPesos: Cantidad inválida", Pantalla);
        Accion("PagoHandler.CantidadDolares = 10");
        Accion("PagoHandler.ValorDolar = -1");
        Assert.Contains("ConversionDolarAPesos: Valor inválido", Pantalla);

        // Clearing empties both the quantity and the converted text.
        Accion("PagoHandler.LimpiarImporteEnDolares");
        Assert.Equal(("", ""), (Pago.CantidadDolares.text, Pago.ConversionDolarAPesos.text));
    }

    [Fact]
    public void ValidarPagoDiceQueCorregir()
    {
        Accion("PagoHandler.FormularioDePago");
        // Removing the only amount row gives the no-amounts message.
        Accion("PagoHandler.importesContent.1.Remover_Button");
        Accion("PagoHandler.RegistrarPago");
        Assert.Equal("Revisar los siguientes valores : Debe agregar y completar al menos un importe.", UltimoModal);

        // Empty receipt, type 1 without a comment, dollars without a rate and 1.000 against 59.500
        // each add a part to one combined message.
        PagarConUnImporte("1.000", "");
        Accion("PagoHandler.VoucherHandler.idTipoDocumento = 1");
        Accion("PagoHandler.CantidadDolares = 5");
        Accion("PagoHandler.RegistrarPago");
        Assert.Equal("Revisar los siguientes valores :  Debe ingresar el numero de Factura en comentario, El ingreso en dólares está incompleto. " +
                     "Debe ingresar ambos campos: cantidad y valor del dólar, El Total abonado y el Total a Pagar deben coincidir,Debe ingresar comprobate para el importe.", UltimoModal);

        // Caja id 0 counts as no cash register chosen.
        Datos.CajaActual.Id = 0;
        Accion("PagoHandler.VoucherHandler.idTipoDocumento = 2");
        PagarConUnImporte("59.500");
        Accion("PagoHandler.RegistrarPago");
        Assert.Equal("Revisar los siguientes valores :  Debe seleccionar una Caja para operar.", UltimoModal);
    }

    /// <summary>
    /// The Afecto toggle and the voucher's document type together choose IdTipoAfecto: (true, 2) →
    /// 9, (true, 1) → 1, (false, 2) → 8, (false, 1) → 2.
    /// </summary>
    [Theory]
    [InlineData(true, 2, 9)]
    [InlineData(true, 1, 1)]
    [InlineData(false, 2, 8)]
    [InlineData(false, 1, 2)]
    public void ElTipoAfectoSaleDelPosYDelComprobante(bool afecto, int tipoDocumento, int tipoAfecto)
    {
        PagarConUnImporte("59.500");
        Accion("PagoHandler.pagoComentariosText = Factura 123");
        Accion($"PagoHandler.PosHandler.Afecto_Toggle = {afecto}");
        Accion($"PagoHandler.VoucherHandler.idTipoDocumento = {tipoDocumento}");

        Assert.True(Pago.ValidarPago());
        // Pago is private, so reflection reads the view model after validation.
        var pago = (PagoViewModel)typeof(PagoHandler).GetField("Pago", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Pago);
        Assert.Equal((tipoAfecto, tipoDocumento), (pago.IdTipoAfecto, pago.IdTipoDocumento));
    }
}
