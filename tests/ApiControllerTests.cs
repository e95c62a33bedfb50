/*
 * Exercises ApiController against the stub back end that the ConEscena base starts for each test,
 * checking both the data left in DataManager and the events raised. Every check follows one
 * pattern: issue a request, run Host.RunLoop so the response is handled, then read Datos, an event
 * counter from Contar or Recibir, or UltimoModal for server messages. Expected ids, plates, prices
 * and texts are those of the stub's datos.json, so changing that file changes these numbers. The
 * last test points DEFAULT_API at a port with no listener to reach the failure path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ApiControllerTests : ConEscena
{
    ApiController Api => escena.Api;

    [Fact]
    public void CreaModificaYTraeUnaOrdenDeTrabajo()
    {
        // Counters are attached before the first request so every raise is counted; the final
        // check expects two saves (create, then modify) and a single receipt, from the explicit
        // fetch by id.
        var guardadas = Contar(Api.OrdenModificacionOAltaExitoso);
        var recibidas = Contar(Api.OrdenRecibida);
        var alta = new AltaOrdenDeTrabajoViewModel { IdCliente = 2, IdVehiculo = 2, IdEstadoOT = 1, IdSucursal = 1, Kilometraje = 43000,
                                                     Items = new List<Item> { new Item { Codigo = 4, CodigoInterno = "AC-010", Cantidad = 1, PrecioUnitario = 32990.5m } } };
        // With no Id set this creates the order; the response lands in Datos.ordenConsultada, and
        // the plate comes from vehicle 2 of the stub data.
        Api.CrearOModificarOrdenDeTrabajo(alta);
        Host.RunLoop();
        int id = Datos.ordenConsultada.Id;
        Assert.Equal("WXYZ34", Datos.ordenConsultada.Patente);

        // Reusing the returned Id turns the same call into a modification of that order rather
        // than a second creation.
        alta.Id = id;
        alta.Comentario = "Ruido en frenos";
        Api.CrearOModificarOrdenDeTrabajo(alta);
        Host.RunLoop();
        // Cleared so the next assertions can only pass if ObtenerOTPorId filled it again.
        Datos.ordenConsultada = null;
        Api.ObtenerOTPorId(id);
        Host.RunLoop();

        Assert.Equal((2, 1), (guardadas(), recibidas()));
        Assert.Equal((id, "Ruido en frenos"), (Datos.ordenConsultada.Id, Datos.ordenConsultada.Comentario));
        // The unit price must come back with its fraction intact after the round trip through the
        // server.
        Assert.Equal(32990.5m, Datos.ordenConsultada.Carro.Items.Single().PrecioUnitario);
    }

    [Fact]
    public void TraeLasOrdenesDeHoyDeLaSemanaYTodas()
    {
        // An order created now falls in today's and this week's lists, while the stub's orders 1
        // and 2 only show up in the full list.
        Api.CrearOModificarOrdenDeTrabajo(new AltaOrdenDeTrabajoViewModel { IdVehiculo = 1, IdSucursal = 1 });
        Host.RunLoop();
        int nueva = Datos.ordenConsultada.Id;

        Api.ObtenerOrdenesDiaActual(1);
        Host.RunLoop();
        Assert.Equal(new[] { nueva }, Datos.ordenesConsultadas.Select(o => o.Id));
        Api.ObtenerOrdenesSemanaActual(1);
        Host.RunLoop();
        Assert.Equal(new[] { nueva }, Datos.ordenesConsultadas.Select(o => o.Id));
        Api.ObtenerTodasLasOrdenes(1);
        Host.RunLoop();
        Assert.Equal(new[] { 1, 2, nueva }, Datos.ordenesConsultadas.Select(o => o.Id));
    }

    [Fact]
    public void UnaOrdenDesconocidaMuestraElErrorDelServidor()
    {
        // Id 999 has no order in the stub, so the server's message becomes the last modal shown.
        Api.ObtenerOTPorId(999);
        Host.RunLoop();

        Assert.Equal("Orden de trabajo no encontrada", UltimoModal);
    }

    [Fact]
    public void TraeOperadoresYServiciosPorOperador()
    {
        var operadores = Contar(Api.OperadoresRecibidos);
        Api.ObtenerOperadoresPorOrdenDeTrabajo(1);
        Host.RunLoop();
        Assert.Equal(new[] { 1, 2, 5 }, Datos.operadoresConsultados.Select(o => o.Id));
        Assert.Equal(1, operadores());

        // Order 99 has no operators; the server's text is shown as a modal instead of a list.
        Api.ObtenerOperadoresPorOrdenDeTrabajo(99);
        Host.RunLoop();
        Assert.Equal("Sin Operadores ingresado en esta OT", UltimoModal);

        // The services of operator 8 are read back from operadoresConsultados, the same list the
        // operator query fills.
        Api.ObtenerServiciosPorOperador(8);
        Host.RunLoop();
        Assert.Equal("Alineación", Datos.operadoresConsultados.Single().NombreServicio);
    }

    [Fact]
    public void LosServiciosRealizadosVienenUnidosAlCatalogo()
    {
        var recibidos = Contar(Api.ServiciosOperadorRecibidos);
        // Operator 7 at branch 1; each done service comes joined with its catalogue entry, so the
        // second one carries bonus, minutes and internal code.
        Api.ObtenerServiciosRealizadosPorOperadorYSucursal(7, 1);
        Host.RunLoop();

        Assert.Equal(new[] { 1, 2, 3, 4, 6 }, Datos.serviciosRealizadosConsultados.Select(s => s.Id));
        ServicioRealizado pastillas = Datos.serviciosRealizadosConsultados[1];
        Assert.Equal((5000m, 60, "SRV-02"), (pastillas.BonificacionTotal, pastillas.Minutos.Value, pastillas.CodigoInterno));
        Assert.Equal(1, recibidos());
    }

    [Fact]
    public void RegistraYConsultaVehiculos()
    {
        var guardados = Contar(Api.VehiculoModificacionOAltaExitoso);
        var recibidos = Contar(Api.VehiculoRecibido);
        // Recibir keeps every string payload in arrival order, so the plate answers can be
        // compared as a sequence.
        var respuestas = Recibir(Api.RespuestaConsultaPatente);

        Api.AltaVehiculo(new Vehiculo { Patente = "KLMN56", Marca = "Mazda", Year = 2020, Kilometraje = 1000 });
        Host.RunLoop();
        Assert.Equal("Vehículo registrado", UltimoModal);
        Api.ObtenerVehiculoPorPatente("KLMN56");
        Host.RunLoop();
        Assert.Equal(("Mazda", (short?)2020), (Datos.VehiculoConsultado.Marca, Datos.VehiculoConsultado.Year));

        // An unknown plate both shows a modal and raises RespuestaConsultaPatente with a different
        // text from a found one.
        Api.ObtenerVehiculoPorPatente("ZZZZ99");
        Host.RunLoop();
        Assert.Equal("Patente no encontrada", UltimoModal);
        Assert.Equal(new[] { "Vehículo encontrado", "Patente no registrada" }, respuestas);

        Api.ObtenerVehiculoPorId(2);
        Host.RunLoop();
        Assert.Equal("WXYZ34", Datos.VehiculoConsultado.Patente);
        // One save from AltaVehiculo; two receipts, the found plate and the lookup by id, as the
        // unknown plate raises none.
        Assert.Equal((1, 2), (guardados(), recibidos()));
    }

    [Fact]
    public void TraeLosDocumentosDeLaSucursalPorTipo()
    {
        var recibidos = Contar(Api.DocumentosRecibidos);
        // Branch 1, document types 1 and 2; the second document arrives with its item list filled.
        Api.ObtenerDocumentosPorTipos(1, new List<int> { 1, 2 });
        Host.RunLoop();

        Assert.Equal(new[] { 1001, 1002 }, Datos.documentosConsultados.Select(d => d.NumeroDocumento));
        Assert.Equal(6, Datos.documentosConsultados[1].ListaItem.Items.Single().Codigo);
        Assert.Equal(1, recibidos());
    }

    [Fact]
    public void UnServidorQueNoRespondeTerminaEnErrorYSinPantallaDeCarga()
    {
        var fin = Contar(Api.OffCargaScreen);
        // A port just released by PuertoLibre has nothing listening, so the request fails; the
        // test expects an error modal and at least one OffCargaScreen raise so the loading screen
        // does not stay up.
        Api.DEFAULT_API = $"http://localhost:{PuertoLibre()}/";
        Api.ObtenerTodasLasOrdenes(1);
        Host.RunLoop();

        Assert.StartsWith("Error", UltimoModal);
        Assert.True(fin() > 0);
    }
}
