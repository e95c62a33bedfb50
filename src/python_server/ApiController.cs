/*
 * Sends POST requests for work orders, operators, services and vehicles to a backend, maps the
 * JSON replies into model objects and announces each outcome through shared events. Each public
 * method only starts a coroutine. The coroutine joins DEFAULT_API with an endpoint constant,
 * builds its body with CreateRequestData and yields until the reply arrives. It then reads an
 * envelope with a "success" flag, an "error" or "mensaje" text and an "objetoGenerico" payload,
 * stores the mapped result on DataManager.Instance, raises a completion event and lowers the
 * loading screen. Listeners should read DataManager only after the completion event, because each
 * coroutine stores the data before raising it.
 */
using UnityEngine.Networking;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExcelDataReader;
using System;
using System.Windows.Forms; // Asegúrate de tener una referencia a System.Windows.Forms.dll
using UnityEngine.UI;
using SimpleJSON;

public partial class ApiController : MonoBehaviour
{
    /// <summary>
    /// Fetches one work order by id and makes it the current order in DataManager.ordenConsultada.
    /// The id is wrapped in an IdOrdenTrabajoViewModel so the endpoint receives an object rather
    /// than a bare number. No public starter for this coroutine appears here.
    /// </summary>
    private IEnumerator ObtenerOTPorIdAPI(int idOrdenTrabajo)
    {
        // Construcción de la URL
        var API_URL = DEFAULT_API + TRAER_OT_ID;

        // Crear objeto con el ID de la orden
        IdOrdenTrabajoViewModel requestData = new IdOrdenTrabajoViewModel
        {
            IdOrdenTrabajo = idOrdenTrabajo
        };

        // Crear la solicitud HTTP
        UnityWebRequest ordenRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        // Enviar la solicitud
        yield return ordenRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = ordenRequest.downloadHandler.text;
        // Only parsing and mapping sit inside the try. Any exception, including one thrown by
        // ConvertirJSONAOrden on a bad date or Base64 field, ends in the catch, which shows the
        // message and lowers the loading screen.
        try
        {
            // An explicit reference cast throws InvalidCastException when the body parses to
            // something other than a JSON object, for example an array. The catch below handles
            // that case.
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            // When "success" is missing, AsBool gives false, so the reply counts as a failure and
            // the server's "error" text goes to the modal.
            if (!o["success"].AsBool)
            {
                Modal.Raise(o["error"]);
            }
            else
            {
                // Parsear la respuesta
                JSONNode datosOrden = o["objetoGenerico"];

                // Convertir la respuesta en objeto de la clase OrdenDeTrabajo
                OrdenDeTrabajo orden = ConvertirJSONAOrden(datosOrden);

                // Almacenar en DataManager
                DataManager.Instance.ordenConsultada = orden;

                // DataManager is written before these events fire, so OrdenRecibida listeners can
                // read ordenConsultada at once.
                Modal.Raise("Orden de Trabajo obtenida exitosamente.");
                OrdenRecibida.Raise();
            }


            // Runs on both the failure and the success branch, so the loading screen closes
            // whatever the server answered.
            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            // Parse and mapping errors reach the user as "Error: " followed by the exception
            // message. A failure leaves ordenConsultada at its old value.
            Modal.Raise("Error: " + ex.Message);
            OffCargaScreen.Raise();
        }

        // Limpiar la solicitud
        ordenRequest.Dispose();
    }
    /// <summary>
    /// Entry point for saving a work order. It returns at once, and the result arrives later
    /// through OrdenModificacionOAltaExitoso or Modal.
    /// </summary>
    public void CrearOModificarOrdenDeTrabajo(AltaOrdenDeTrabajoViewModel ordenDeTrabajo)
    {
        StartCoroutine(CrearOModificarOrdenDeTrabajoAPI(ordenDeTrabajo));
    }



    /// <summary>
    /// Posts the whole AltaOrdenDeTrabajoViewModel as the request body. A single endpoint handles
    /// both create and update. The reply carries the saved order, which then replaces
    /// ordenConsultada.
    /// </summary>
    private IEnumerator CrearOModificarOrdenDeTrabajoAPI(AltaOrdenDeTrabajoViewModel ordenDeTrabajo)
    {
        var API_URL = this.DEFAULT_API + ALTA_OT;

        UnityWebRequest ordenRequest = CreateRequestData(API_URL, RequestType.POST, ordenDeTrabajo);

        yield return ordenRequest.SendWebRequest();

        string jsonResponse = ordenRequest.downloadHandler.text;
        try
        {
            JSONObject n = (JSONObject)JSON.Parse(jsonResponse);

            if (!n["success"].AsBool)
            {
                Modal.Raise(n["error"]);
            }
            else
            {
                // The stored order comes from the server's reply, not from the view model that was
                // sent, so values the server assigns (id, number, version) appear in DataManager.
                JSONNode ordenJson = n["objetoGenerico"];
                OrdenDeTrabajo orden = ConvertirJSONAOrden(ordenJson);
                DataManager.Instance.ordenConsultada = orden;

                Modal.Raise("Orden de trabajo Guardada.");
                // Raised only when "success" is true and the returned order mapped without
                // throwing.
                OrdenModificacionOAltaExitoso.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            // Manejar cualquier excepción no prevista
            Modal.Raise("Error: " + ex.Message);
            OffCargaScreen.Raise();
        }
        // On the success path OffCargaScreen fires here for a second time. Listeners therefore
        // have to accept repeated hide events.
        OffCargaScreen.Raise();
        // The request is disposed only after the response text has been read and processed.
        ordenRequest.Dispose();
    }
    /// <summary>
    /// Starts the fetch of the current day's orders for one branch. The result replaces
    /// DataManager.ordenesConsultadas.
    /// </summary>
    public void ObtenerOrdenesDiaActual(int idSucursal)
    {
        StartCoroutine(ObtenerOrdenesDiaActualAPI(idSucursal));
    }
    /// <summary>
    /// Same flow as the daily query, but for the current week, and it writes to the same
    /// ordenesConsultadas list.
    /// </summary>
    public void ObtenerOrdenesSemanaActual(int idSucursal)
    {
        StartCoroutine(ObtenerOrdenesSemanaActualAPI(idSucursal));
    }
    /// <summary>
    /// Same flow again, with no date filter in the request. It also shares ordenesConsultadas and
    /// OrdenesRecibidas with the daily and weekly queries.
    /// </summary>
    public void ObtenerTodasLasOrdenes(int idSucursal)
    {
        StartCoroutine(ObtenerTodasLasOrdenesAPI(idSucursal));
    }
    /// <summary>
    /// Loads the branch's orders for the current day. The daily, weekly and all-orders coroutines
    /// differ only in endpoint constant and error prefix. When several are in flight, the list
    /// holds the reply from whichever finishes last.
    /// </summary>
    private IEnumerator ObtenerOrdenesDiaActualAPI(int idSucursal)
    {
        // Construcción de la URL
        var API_URL = DEFAULT_API + TRAER_OTS_DIA;

        // Crear objeto con el ID de la sucursal
        IdSucursalViewModel requestData = new IdSucursalViewModel
        {
            IdSucursal = idSucursal
        };

        // Crear la solicitud HTTP
        UnityWebRequest ordenRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        // Enviar la solicitud
        yield return ordenRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = ordenRequest.downloadHandler.text;
        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            if (!o["success"].AsBool)
            {
                Modal.Raise(o["error"]);
            }
            else
            {
                // The list is cleared only after a successful envelope. On failure the earlier
                // results stay in place.
                DataManager.Instance.ordenesConsultadas.Clear();
                // Code after the yield runs on the main thread, so this Clear-then-Add loop cannot
                // interleave with another coroutine writing the same list. If an element fails to
                // map, the list keeps the orders converted before it and OrdenesRecibidas is not
                // raised.
                foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
                {
                    JSONNode pedido = item.Value;

                    // Convertir la respuesta en objeto de la clase OrdenDeTrabajo
                    OrdenDeTrabajo orden = ConvertirJSONAOrden(pedido);

                    // Almacenar en DataManager
                    DataManager.Instance.ordenesConsultadas.Add(orden);
                }
                // Fires once after the whole array has been added, not once per order.
                OrdenesRecibidas.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            // In this catch the loading screen is lowered before the error modal is raised, the
            // opposite order to the single-order fetch.
            OffCargaScreen.Raise();
            Modal.Raise("Error en ObtenerOrdenesDiaActualAPI: " + ex.Message);
        }

        OffCargaScreen.Raise();
        // Limpiar la solicitud
        ordenRequest.Dispose();
    }
    /// <summary>
    /// Weekly variant of the order query. It clears and refills the same
    /// DataManager.ordenesConsultadas and raises the same OrdenesRecibidas event.
    /// </summary>
    private IEnumerator ObtenerOrdenesSemanaActualAPI(int idSucursal)
    {
        // Construcción de la URL
        var API_URL = DEFAULT_API + TRAER_OTS_SEMANA;

        // Crear objeto con el ID de la sucursal
        IdSucursalViewModel requestData = new IdSucursalViewModel
        {
            IdSucursal = idSucursal
        };

        // Crear la solicitud HTTP
        UnityWebRequest ordenRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        // Enviar la solicitud
        yield return ordenRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = ordenRequest.downloadHandler.text;
        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            if (!o["success"].AsBool)
            {
                Modal.Raise(o["error"]);
            }
            else
            {
                DataManager.Instance.ordenesConsultadas.Clear();
                foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
                {
                    JSONNode pedido = item.Value;

                    // Convertir la respuesta en objeto de la clase OrdenDeTrabajo
                    OrdenDeTrabajo orden = ConvertirJSONAOrden(pedido);

                    // Almacenar en DataManager
                    DataManager.Instance.ordenesConsultadas.Add(orden);
                }
                OrdenesRecibidas.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error en ObtenerOrdenesSemanaActualAPI: " + ex.Message);
        }

        OffCargaScreen.Raise();
        // Limpiar la solicitud
        ordenRequest.Dispose();
    }
    /// <summary>
    /// Unfiltered variant of the order query. Its results overwrite whatever the daily or weekly
    /// query stored in ordenesConsultadas.
    /// </summary>
    private IEnumerator ObtenerTodasLasOrdenesAPI(int idSucursal)
    {
        // Construcción de la URL
        var API_URL = DEFAULT_API + TRAER_OTS;

        // Crear objeto con el ID de la sucursal
        IdSucursalViewModel requestData = new IdSucursalViewModel
        {
            IdSucursal = idSucursal
        };

        // Crear la solicitud HTTP
        UnityWebRequest ordenRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        // Enviar la solicitud
        yield return ordenRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = ordenRequest.downloadHandler.text;
        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            if (!o["success"].AsBool)
            {
                Modal.Raise(o["error"]);
            }
            else
            {
                DataManager.Instance.ordenesConsultadas.Clear();
                foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
                {
                    JSONNode pedido = item.Value;

                    // Convertir la respuesta en objeto de la clase OrdenDeTrabajo
                    OrdenDeTrabajo orden = ConvertirJSONAOrden(pedido);

                    // Almacenar en DataManager
                    DataManager.Instance.ordenesConsultadas.Add(orden);
                }
                OrdenesRecibidas.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error en ObtenerTodasLasOrdenesAPI: " + ex.Message);
        }

        OffCargaScreen.Raise();
        // Limpiar la solicitud
        ordenRequest.Dispose();
    }
    /// <summary>
    /// Maps one order JSON node into an OrdenDeTrabajo, including its nested "carro" item list.
    /// Nothing here catches exceptions, so every caller's try/catch handles malformed data. Integer
    /// fields read through AsInt. Dates use DateTime.Parse, which follows the current culture.
    /// </summary>
    private OrdenDeTrabajo ConvertirJSONAOrden(JSONNode ordenNode)
    {
        // Nullable fields test both != null and IsNull before converting, so an absent or
        // JSON-null value becomes C# null. fechaEntrada, fechaModificacion and
        // carro.fechaModificacion have no such check, so a missing value makes DateTime.Parse
        // throw and the whole order fails.
        var orden = new OrdenDeTrabajo
        {
            VersionOrdenTrabajo = ordenNode["versionOrdenTrabajo"] != null && !ordenNode["versionOrdenTrabajo"].IsNull
                                   ? Convert.FromBase64String(ordenNode["versionOrdenTrabajo"])
                                   : null,

            Id = ordenNode["id"].AsInt,
            IdCliente = ordenNode["idCliente"].AsInt,
            IdVehiculo = ordenNode["idVehiculo"].AsInt,
            IdEstadoOT = ordenNode["idEstadoOT"].AsInt,
            IdListaItem = ordenNode["idListaItem"].AsInt,
            IdSupervisor = ordenNode["idSupervisor"].AsInt,
            IdSucursal = ordenNode["idSucursal"].AsInt,
            Comentario = ordenNode["comentario"],
            ComentarioSalida = ordenNode["comentarioSalida"],
            FechaEntrada = DateTime.Parse(ordenNode["fechaEntrada"]),
            FechaSalida = ordenNode["fechaSalida"] != null ? DateTime.Parse(ordenNode["fechaSalida"]) : (DateTime?)null,
            FechaModificacion = DateTime.Parse(ordenNode["fechaModificacion"]),
            HoraInicio = ordenNode["horaInicio"] != null && !ordenNode["horaInicio"].IsNull
                        ? DateTime.Parse(ordenNode["horaInicio"])
                        : (DateTime?)null,

            TiempoEstimado = ordenNode["tiempoEstimado"].AsInt,
            ValorServicios = (decimal)ordenNode["valorServicios"].AsDouble,

            NumeroOrden = ordenNode["numeroOrden"].AsInt,
            RutCliente = ordenNode["rutCliente"],
            IdTipoCliente = ordenNode["idTipoCliente"].AsInt,
            NumeroDocumento = ordenNode["numeroDocumento"] != null && !ordenNode["numeroDocumento"].IsNull
                              ? ordenNode["numeroDocumento"].AsInt
                              : (int?)null,

            Patente = ordenNode["patente"],
            Kilometraje = ordenNode["kilometraje"].AsInt,
            KilometrajeSalida = ordenNode["kilometrajeSalida"].AsInt,
            Marca = ordenNode["marca"],
            Year = ordenNode["year"].AsShort,
            Version = ordenNode["version"],
            Modelo = ordenNode["modelo"],
            Motor = ordenNode["motor"],
            Chassis = ordenNode["chassis"],
            Color = ordenNode["color"],
            Faire = ordenNode["faire"],
            Faceite = ordenNode["faceite"],
            FCabina = ordenNode["fcabina"],
            FComb = ordenNode["fcomb"],
            Trasera = ordenNode["trasera"],
            Delantera = ordenNode["delantera"],
            ProximoServicio = ordenNode["proximoServicio"].AsInt,
            Solicitante = ordenNode["solicitante"],
            IdEstadoNotificacionOT = ordenNode["idEstadoNotificacionOT"] != null && !ordenNode["idEstadoNotificacionOT"].IsNull
                                     ? ordenNode["idEstadoNotificacionOT"].AsInt
                                     : (int?)null,

            Carro = new ListaItem
            {
                IdListaItem = ordenNode["carro"]["idListaItem"].AsInt,
                Comentario = ordenNode["carro"]["comentario"],
                FechaModificacion = DateTime.Parse(ordenNode["carro"]["fechaModificacion"]),
                IdSucursal = ordenNode["carro"]["idSucursal"].AsInt,
                Estado = ordenNode["carro"]["estado"].AsBool,
                Version = ordenNode["carro"]["version"] != null && !ordenNode["carro"]["version"].IsNull
                          ? Convert.FromBase64String(ordenNode["carro"]["version"])
                          : null,
                Items = new List<Item>()
            }
        };

        // Items are added in JSON array order after the initializer has created an empty list.
        // ConvertirJSONAItem handles each element, and an exception from it aborts the whole
        // order.
        foreach (KeyValuePair<string, JSONNode> item in ordenNode["carro"]["items"].AsArray)
        {
            Item orderItem = ConvertirJSONAItem(item.Value);

            orden.Carro.Items.Add(orderItem);
        }

        // The returned order is new on every call and is not shared with earlier results.
        return orden;
    }
    /// <summary>
    /// Starts the lookup of operator/service assignments for one work order. The result replaces
    /// DataManager.operadoresConsultados.
    /// </summary>
    public void ObtenerOperadoresPorOrdenDeTrabajo(int idOrdenTrabajo)
    {
        StartCoroutine(ObtenerOperadoresPorOrdenDeTrabajoAPI(idOrdenTrabajo));
    }
    /// <summary>
    /// Lists the operators and services attached to a work order as OperadorServicio objects. A
    /// missing or empty "fecha" becomes null instead of making DateTime.Parse throw.
    /// </summary>
    private IEnumerator ObtenerOperadoresPorOrdenDeTrabajoAPI(int idOrdenTrabajo)
    {
        var API_URL = DEFAULT_API + TRAER_OPERADORES;

        // Crear objeto con el ID de la orden
        IdOrdenTrabajoViewModel requestData = new IdOrdenTrabajoViewModel
        {
            IdOrdenTrabajo = idOrdenTrabajo
        };

        // Usar el método centralizado para crear la solicitud
        UnityWebRequest operadoresRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        yield return operadoresRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = operadoresRequest.downloadHandler.text;

        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            if (!o["success"].AsBool)
            {
                // On failure this shows a fixed "no operators on this order" message and ignores
                // the server's error text, so every failure looks the same.
                Modal.Raise("Sin Operadores ingresado en esta OT");
            }
            else
            {
                // Parsear los operadores recibidos
                DataManager.Instance.operadoresConsultados.Clear();
                // valorServicio passes through float before decimal, so only about seven
                // significant digits survive. For example, 12345678.9 arrives as 12345679.
                foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
                {
                    JSONNode pedido = item.Value;

                    // Convertir la respuesta en objeto de la clase OperadorServicio
                    OperadorServicio operador = new OperadorServicio
                    {
                        Id = pedido["id"].AsInt,
                        IdOT = pedido["idOT"].AsInt,
                        IdServicio = pedido["idServicio"].AsInt,
                        IdOperador = pedido["idOperador"].AsInt,
                        Fecha = (pedido["fecha"] != null && !string.IsNullOrEmpty(pedido["fecha"].Value))
                                ? DateTime.Parse(pedido["fecha"].Value)
                                : (DateTime?)null,
                        IdEstadoServicio = pedido["idEstadoServicio"].AsInt,
                        ValorServicio = (decimal)pedido["valorServicio"].AsFloat,
                        NombreServicio = pedido["nombreServicio"]
                    };

                    // Almacenar en DataManager
                    DataManager.Instance.operadoresConsultados.Add(operador);
                }
                OperadoresRecibidos.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise(" Error : " + ex.Message);
        }
        OffCargaScreen.Raise();
        // Limpiar la solicitud
        operadoresRequest.Dispose();
    }
    public void ObtenerServiciosPorOperador(int idOperario)
    {
        StartCoroutine(ObtenerServiciosPorOperadorAPI(idOperario));
    }
    /// <summary>
    /// Loads the services assigned to one operator. Its rows go into operadoresConsultados, the
    /// same list the per-order operator lookup fills, so whichever of the two finishes last decides
    /// the list's contents.
    /// </summary>
    private IEnumerator ObtenerServiciosPorOperadorAPI(int idOperario)
    {
        var API_URL = DEFAULT_API + TRAER_SERVICIOS_OPERADOR;

        // Crear objeto con el ID del operador
        IdOperarioViewModel requestData = new IdOperarioViewModel
        {
            IdOperario = idOperario
        };

        // Usar el método centralizado para crear la solicitud
        UnityWebRequest serviciosRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        yield return serviciosRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = serviciosRequest.downloadHandler.text;

        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            if (!o["success"].AsBool)
            {
                // This endpoint reports failures in "mensaje", not "error".
                Modal.Raise(o["mensaje"]);
            }
            else
            {
                // Parsear los servicios recibidos
                DataManager.Instance.operadoresConsultados.Clear();
                // Every row maps the same way as in the per-order operator lookup, including the
                // null handling for "fecha".
                foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
                {
                    JSONNode pedido = item.Value;

                    // Convertir la respuesta en objeto de la clase OperadorServicio
                    OperadorServicio operador = new OperadorServicio
                    {
                        Id = pedido["id"].AsInt,
                        IdOT = pedido["idOT"].AsInt,
                        IdServicio = pedido["idServicio"].AsInt,
                        IdOperador = pedido["idOperador"].AsInt,
                        Fecha = (pedido["fecha"] != null && !string.IsNullOrEmpty(pedido["fecha"].Value))
                                ? DateTime.Parse(pedido["fecha"].Value)
                                : (DateTime?)null,
                        IdEstadoServicio = pedido["idEstadoServicio"].AsInt,
                        ValorServicio = (decimal)pedido["valorServicio"].AsFloat,
                        NombreServicio = pedido["nombreServicio"]
                    };

                    // Almacenar en DataManager
                    DataManager.Instance.operadoresConsultados.Add(operador);
                }
                // The event differs from the per-order lookup (OperadoresRecibidos), even though
                // both fill the same list.
                ServiciosOperadorRecibidos.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error en ObtenerServiciosPorOperadorAPI: " + ex.Message);
        }
        OffCargaScreen.Raise();
        // Limpiar la solicitud
        serviciosRequest.Dispose();
    }
    public void ObtenerServiciosRealizadosPorOperadorYSucursal(int idOperador, int idSucursal)
    {
        StartCoroutine(ObtenerServiciosRealizadosPorOperadorYSucursalAPI(idOperador, idSucursal));
    }
    /// <summary>
    /// Fetches the services an operator completed at one branch into
    /// serviciosRealizadosConsultados, using a richer ServicioRealizado mapping. Minutos,
    /// IdTipoServicio and BonificacionPorcentaje become null only when the field tests IsNull.
    /// </summary>
    private IEnumerator ObtenerServiciosRealizadosPorOperadorYSucursalAPI(int idOperador, int idSucursal)
    {
        var API_URL = DEFAULT_API + TRAER_SERVICIOS_REALIZADOS;

        // Crear objeto con el ID del operador y la sucursal
        var requestData = new ServiciosOperadorSucursalViewModel
        {
            IdOperador = idOperador,
            IdSucursal = idSucursal
        };

        // Usar el método centralizado para crear la solicitud
        UnityWebRequest serviciosRequest = CreateRequestData(API_URL, RequestType.POST, requestData);

        yield return serviciosRequest.SendWebRequest();

        // Obtener la respuesta
        string jsonResponse = serviciosRequest.downloadHandler.text;

        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            // Failures report their text in "mensaje", like the services-by-operator query.
            if (!o["success"].AsBool)
            {
                Modal.Raise(o["mensaje"]);
            }
            else
            {
                // Parsear los servicios realizados recibidos
                DataManager.Instance.serviciosRealizadosConsultados.Clear();
                foreach (KeyValuePair<string, JSONNode> item in o["objetoGenerico"].AsArray)
                {
                    JSONNode pedido = item.Value;

                    // Convertir la respuesta en objeto de la clase ServicioRealizado
                    ServicioRealizado servicio = new ServicioRealizado
                    {
                        Id = pedido["id"].AsInt,
                        IdOT = pedido["idOT"].AsInt,
                        IdServicio = pedido["idServicio"].AsInt,
                        IdOperador = pedido["idOperador"].AsInt,
                        Fecha = (pedido["fecha"] != null && !string.IsNullOrEmpty(pedido["fecha"].Value))
                                ? DateTime.Parse(pedido["fecha"].Value)
                                : (DateTime?)null,
                        IdEstadoServicio = pedido["idEstadoServicio"].AsInt,
                        ValorServicio = (decimal)pedido["valorServicio"].AsFloat,
                        NombreServicio = pedido["nombreServicio"],
                        Descripcion = pedido["descripcion"],
                        Precio = (decimal)pedido["precio"].AsFloat,
                        IdSucursal = pedido["idSucursal"].AsInt,
                        Minutos = pedido["minutos"].IsNull ? (int?)null : pedido["minutos"].AsInt,
                        IdTipoServicio = pedido["idTipoServicio"].IsNull ? (int?)null : pedido["idTipoServicio"].AsInt,
                        BonificacionPorcentaje = pedido["bonificacionPorcentaje"].IsNull ? (double?)null : pedido["bonificacionPorcentaje"].AsDouble,
                        BonificacionValor = (decimal)pedido["bonificacionValor"].AsFloat,
                        BonificacionTotal = (decimal)pedido["bonificacionTotal"].AsFloat,
                        CodigoInterno = pedido["codigoInterno"],
                    };

                    // Almacenar en DataManager
                    DataManager.Instance.serviciosRealizadosConsultados.Add(servicio);
                }
                // Raises the same ServiciosOperadorRecibidos event as the services-by-operator
                // query, so listeners cannot tell the two replies apart from the event alone.
                ServiciosOperadorRecibidos.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            OffCargaScreen.Raise();
            Modal.Raise("Error en ObtenerServiciosRealizadosPorOperadorYSucursalAPI: " + ex.Message);
        }

        // No OffCargaScreen call follows the try/catch here. The try's final line and the catch
        // both lower the screen already.
        serviciosRequest.Dispose();
    }
    /// <summary>
    /// Starts the vehicle save. Success is reported through VehiculoModificacionOAltaExitoso, with
    /// no vehicle data stored.
    /// </summary>
    public void AltaVehiculo(Vehiculo vehiculo)
    {
        StartCoroutine(AltaVehiculoAPI(vehiculo));
    }

    /// <summary>
    /// Posts the Vehiculo as the body and, on success, shows the server's "mensaje" text. Unlike
    /// the order save, it writes nothing to DataManager.
    /// </summary>
    public IEnumerator AltaVehiculoAPI(Vehiculo vehiculo)
    {
        var API_URL = this.DEFAULT_API + ALTA_VEHICULO;

        UnityWebRequest vehiculoRequest = CreateRequestData(API_URL, RequestType.POST, vehiculo);

        yield return vehiculoRequest.SendWebRequest();

        string jsonResponse = vehiculoRequest.downloadHandler.text;
        try
        {
            JSONObject o = (JSONObject)JSON.Parse(jsonResponse);

            if (!o["success"].AsBool)
            {
                Modal.Raise(o["error"]);
            }
            else
            {
                // The modal shows whatever text the server put in "mensaje" on success.
                Modal.Raise(o["mensaje"]);
                VehiculoModificacionOAltaExitoso.Raise();
            }

            OffCargaScreen.Raise();
        }
        catch (Exception ex)
        {
            Modal.Raise(" Error : " + ex.Message);
            OffCargaScreen.Raise();
        }
        OffCargaScreen.Raise();
        vehiculoRequest.Dispose();
    }

    public void ObtenerVehiculoPorPatente(string patente)
    {
        StartCoroutine(ObtenerVehiculoPorPatenteAPI(patente));
    }

    /// <summary>
    /// Looks up a vehicle by licence plate and stores it in DataManager.VehiculoConsultado. It also
    /// reports a short status string through RespuestaConsultaPatente.
    /// </summary>
    public IEnumerator ObtenerVehiculoPorPatenteAPI(string patente)
    {
        var API_URL = DEFAULT_API + TRAER_VEHICULO_PATENTE;

        // Crear view model
        TraerVehiculoViewModel data = new TraerVehiculoViewModel
        {
            Patente = patente
        };

        // Crear request usando tu método centralizado
        UnityWebRequest vehiculoRequest = CreateRequestData(API_URL, RequestType.POST, data);

        yield return vehiculoRequest.SendWebRequest();

        // Parsing happens before the try block, so the catch covers field access and mapping only.
        JSONNode jsonResponse = JSON.Parse(vehiculoRequest.downloadHandler.text);
        try
        {
            // A failed lookup raises RespuestaConsultaPatente with "Patente no registrada".
            // VehiculoConsultado keeps its previous value.
            if (!jsonResponse["success"].AsBool)
            {
                // vehiculo NO existe
                OffCargaScreen.Raise();
                Modal.Raise("Patente no encontrada");
                RespuestaConsultaPatente.Raise("Patente no registrada");
            }
            else
            {
                JSONNode vehiculoNode = jsonResponse["objetoGenerico"];

                // When "success" is true but no payload arrives, only the modal fires.
                // RespuestaConsultaPatente is not raised on this path.
                if (vehiculoNode == null)
                {
                    OffCargaScreen.Raise();
                    Modal.Raise("Patente no encontrada");
                }
                else
                {
                    var vehiculo = MapVehiculoFromNode(vehiculoNode);
                    // Stored before VehiculoRecibido fires so listeners can read it straight away.
                    DataManager.Instance.VehiculoConsultado = vehiculo;

                    OffCargaScreen.Raise();
                    VehiculoRecibido.Raise();
                    // Raised last, after the vehicle has been stored and the loading screen has
                    // been lowered.
                    RespuestaConsultaPatente.Raise("Vehículo encontrado");
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Error " + ex);
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }

        OffCargaScreen.Raise();
        vehiculoRequest.Dispose();
    }
    public void ObtenerVehiculoPorId(int idVehiculo)
    {
        StartCoroutine(ObtenerVehiculoPorIdAPI(idVehiculo));
    }

    /// <summary>
    /// Same lookup flow as the plate search but keyed by vehicle id. It does not raise
    /// RespuestaConsultaPatente on any path.
    /// </summary>
    public IEnumerator ObtenerVehiculoPorIdAPI(int idVehiculo)
    {
        var API_URL = DEFAULT_API + TRAER_VEHICULO_ID;

        IdVehiculoViewModel data = new IdVehiculoViewModel
        {
            IdVehiculo = idVehiculo
        };

        UnityWebRequest vehiculoRequest = CreateRequestData(API_URL, RequestType.POST, data);
        yield return vehiculoRequest.SendWebRequest();
        JSONNode jsonResponse = JSON.Parse(vehiculoRequest.downloadHandler.text);

        try
        {
            // A missing "success" field counts as not found.
            if (!jsonResponse["success"].AsBool)
            {
                OffCargaScreen.Raise();
                Modal.Raise("Vehículo no encontrado por ID");
            }
            else
            {
                JSONNode vehiculoNode = jsonResponse["objetoGenerico"];

                // Catches a success envelope whose "objetoGenerico" is absent or JSON null, and
                // shows the same not-found text.
                if (vehiculoNode == null)
                {
                    OffCargaScreen.Raise();
                    Modal.Raise("Vehículo no encontrado por ID");
                }
                else
                {
                    var vehiculo = MapVehiculoFromNode(vehiculoNode);
                    DataManager.Instance.VehiculoConsultado = vehiculo;

                    OffCargaScreen.Raise();
                    VehiculoRecibido.Raise();
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Error " + ex);
            OffCargaScreen.Raise();
            Modal.Raise("Error " + ex);
        }

        OffCargaScreen.Raise();
        vehiculoRequest.Dispose();
    }
    /// <summary>
    /// Builds a Vehiculo from a JSON node. Both vehicle lookups share it, so a field added here
    /// appears in both.
    /// </summary>
    private Vehiculo MapVehiculoFromNode(JSONNode node)
    {
        // Kilometraje, Year and ProximoServicio become null when the node's == null check treats
        // the field as absent. Otherwise they go through AsInt/AsShort. Id always uses AsInt, so a
        // missing id maps to 0.
        return new Vehiculo
        {
            Id = node["id"].AsInt,
            Patente = node["patente"],
            Kilometraje = node["kilometraje"] != null ? node["kilometraje"].AsInt : (int?)null,
            Marca = node["marca"],
            Year = node["year"] != null ? node["year"].AsShort : (short?)null,
            Version = node["version"],
            Modelo = node["modelo"],
            Motor = node["motor"],
            Chassis = node["chassis"],
            Color = node["color"],
            Faire = node["faire"],
            Faceite = node["faceite"],
            Fcabina = node["fcabina"],
            Fcomb = node["fcomb"],
            Trasera = node["trasera"],
            Delantera = node["delantera"],
            ProximoServicio = node["proximoServicio"] != null ? node["proximoServicio"].AsInt : (int?)null,
        };
    }

    /// <summary>
    /// Starts the coroutine that fetches documents of the given types for a branch. The list is
    /// handed on to ObtenerDocumentosPorTiposAPI as it is.
    /// </summary>
    public void ObtenerDocumentosPorTipos(int idSucursal, List<int> idsTipoDocumento)
    {
        StartCoroutine(ObtenerDocumentosPorTiposAPI(idSucursal, idsTipoDocumento));
    }
}
