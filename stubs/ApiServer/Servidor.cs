// Stand-in for the workshop chain's REST back end, which is not here: an HttpListener that answers every
// call ApiController makes, computing each answer from an in-memory store seeded from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Answers HTTP calls on the given prefix from a JSON store that is read once from the seed file at
/// construction; changes stay in memory. Each request runs on a thread-pool task. An empty body
/// counts as an empty object. The path, trimmed of slashes, picks a handler from a case-insensitive
/// route table. Handlers run under a lock on the store, so concurrent requests are serialized.
/// Replies carry success, mensaje and objetoGenerico. An unknown route replies 404 and any
/// exception replies 400, both with success false. PascalCase view models are turned into camelCase
/// before they are stored.
/// </summary>
public class Servidor : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly JObject datos;
    readonly Dictionary<string, Func<JToken, JObject>> rutas;

    public Servidor(string prefijo, string archivoDatos)
    {
        datos = JObject.Parse(File.ReadAllText(archivoDatos));
        listener.Prefixes.Add(prefijo);
        rutas = new Dictionary<string, Func<JToken, JObject>>(StringComparer.OrdinalIgnoreCase)
        {
            ["api/OrdenTrabajo/TraerPorId"] = p => Uno("ordenes", "id", Entero(p, "IdOrdenTrabajo"), "Orden de trabajo no encontrada"),
            ["api/OrdenTrabajo/AltaOModificacion"] = GuardarOrden,
            ["api/OrdenTrabajo/TraerDiaActual"] = p => Ordenes(p, DateTime.Today),
            ["api/OrdenTrabajo/TraerSemanaActual"] = p => Ordenes(p, DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7))),
            ["api/OrdenTrabajo/TraerTodas"] = p => Ordenes(p, DateTime.MinValue),
            ["api/OperadorServicio/TraerPorOrdenTrabajo"] = OperadoresDeOrden,
            ["api/OperadorServicio/TraerPorOperador"] = p => Ok(Tabla("serviciosRealizados").Where(s => (int)s["idOperador"] == Entero(p, "IdOperario"))),
            ["api/OperadorServicio/TraerRealizadosPorOperadorYSucursal"] = ServiciosRealizados,
            ["api/Vehiculo/AltaOModificacion"] = GuardarVehiculo,
            ["api/Vehiculo/TraerPorPatente"] = p => Ok(VehiculoPorPatente(Texto(p, "Patente"))) ?? Error("Patente no encontrada"),
            ["api/Vehiculo/TraerPorId"] = p => Uno("vehiculos", "id", Entero(p, "IdVehiculo"), "Vehículo no encontrado"),
            ["api/Documento/TraerPorTipos"] = Documentos,
            ["api/Categoria/Listar"] = p => Ok(Tabla("categorias")),
            ["api/Stock/TraerTodosLosUltimos"] = p => Ok(Tabla("stock").GroupBy(s => $"{s["idSucursal"]}-{s["idProducto"]}-{s["idUbicacionStock"]}")
                                                                         .Select(g => g.OrderBy(s => (DateTime)s["fechaModificacion"]).Last())),
            ["api/Negocio/TraerUltimosPorSucursalYProductos"] = UltimosNegocios,
            ["api/Negocio/CargarNegocioFactura"] = CargarNegocios,
            ["api/Pago/RegistrarYActualizarDocumento"] = RegistrarPago,
        };
    }

    public void Iniciar()
    {
        listener.Start();
        Task.Run(Escuchar);
    }

    public void Dispose() => listener.Close();

    async Task Escuchar()
    {
        while (listener.IsListening)
        {
            HttpListenerContext contexto;
            try { contexto = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Atender(contexto));
        }
    }

    void Atender(HttpListenerContext contexto)
    {
        JObject respuesta;
        try
        {
            string cuerpo = new StreamReader(contexto.Request.InputStream, Encoding.UTF8).ReadToEnd();
            JToken pedido = string.IsNullOrWhiteSpace(cuerpo) ? new JObject() : JToken.Parse(cuerpo);
            string ruta = contexto.Request.Url.AbsolutePath.Trim('/');
            if (!rutas.TryGetValue(ruta, out var responder)) { contexto.Response.StatusCode = 404; respuesta = Error("Ruta desconocida: " + ruta); }
            else lock (datos) respuesta = responder(pedido);
        }
        catch (Exception ex)
        {
            contexto.Response.StatusCode = 400;
            respuesta = Error(ex.Message);
        }
        byte[] bytes = Encoding.UTF8.GetBytes(respuesta.ToString());
        contexto.Response.ContentType = "application/json";
        contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
        contexto.Response.Close();
    }

    static JObject Ok(object objeto, string mensaje = "OK") =>
        objeto == null ? null : new JObject { ["success"] = true, ["mensaje"] = mensaje, ["objetoGenerico"] = JToken.FromObject(objeto) };

    static JObject Error(string error) => new JObject { ["success"] = false, ["error"] = error, ["mensaje"] = error };

    JArray Tabla(string nombre) => (JArray)(datos[nombre] ?? (datos[nombre] = new JArray()));

    static JToken Campo(JToken pedido, string nombre) => ((JObject)pedido).GetValue(nombre, StringComparison.OrdinalIgnoreCase);
    static int Entero(JToken pedido, string nombre) => (int?)Campo(pedido, nombre) ?? 0;
    static string Texto(JToken pedido, string nombre) => (string)Campo(pedido, nombre) ?? "";

    JObject Uno(string tabla, string clave, int id, string error) =>
        Ok(Tabla(tabla).FirstOrDefault(f => (int)f[clave] == id)) ?? Error(error);

    int NuevoId(string tabla, string clave = "id") => Tabla(tabla).Select(f => (int)f[clave]).DefaultIfEmpty(0).Max() + 1;

    static string NuevaVersion() => Convert.ToBase64String(Guid.NewGuid().ToByteArray().Take(8).ToArray());

    // Los view models llegan en PascalCase; el almacén guarda camelCase, como responde el back end.
    static JToken ACamel(JToken t)
    {
        var estrategia = new CamelCaseNamingStrategy();
        if (t is JObject o) return new JObject(o.Properties().Select(p => new JProperty(estrategia.GetPropertyName(p.Name, false), ACamel(p.Value))));
        if (t is JArray a) return new JArray(a.Select(ACamel));
        return t.DeepClone();
    }

    JObject GuardarOrden(JToken p)
    {
        var vm = (JObject)ACamel(p);
        JToken vehiculo = Tabla("vehiculos").FirstOrDefault(v => (int)v["id"] == (int)vm["idVehiculo"]);
        if (vehiculo == null) return Error("Vehículo no encontrado");
        JToken orden;
        if ((int)vm["id"] == 0)
        {
            orden = new JObject { ["id"] = NuevoId("ordenes"), ["numeroOrden"] = NuevoId("ordenes", "numeroOrden"), ["fechaEntrada"] = DateTime.Now,
                                  ["fechaSalida"] = null, ["carro"] = new JObject { ["idListaItem"] = NuevoId("ordenes", "idListaItem") } };
            orden["idListaItem"] = orden["carro"]["idListaItem"];
            Tabla("ordenes").Add(orden);
        }
        else if ((orden = Tabla("ordenes").FirstOrDefault(o => (int)o["id"] == (int)vm["id"])) == null) return Error("Orden de trabajo no encontrada");
        foreach (string campo in new[] { "idCliente", "idVehiculo", "idEstadoOT", "idSupervisor", "idSucursal", "comentario", "kilometraje" })
            orden[campo] = vm[campo];
        foreach (string campo in new[] { "patente", "marca", "year", "version", "modelo", "motor", "chassis", "color", "faire", "faceite", "fcabina", "fcomb", "trasera", "delantera", "proximoServicio" })
            orden[campo] = vehiculo[campo];
        orden["fechaModificacion"] = DateTime.Now;
        orden["versionOrdenTrabajo"] = NuevaVersion();
        JToken carro = orden["carro"];
        carro["comentario"] = vm["comentario"];
        carro["fechaModificacion"] = DateTime.Now;
        carro["idSucursal"] = vm["idSucursal"];
        carro["estado"] = true;
        carro["version"] = NuevaVersion();
        carro["items"] = vm["items"] ?? new JArray();
        return Ok(orden, "Orden de trabajo guardada");
    }

    JObject Ordenes(JToken p, DateTime desde) =>
        Ok(Tabla("ordenes").Where(o => (int)o["idSucursal"] == Entero(p, "IdSucursal") && (DateTime)o["fechaEntrada"] >= desde));

    JObject OperadoresDeOrden(JToken p)
    {
        var servicios = Tabla("serviciosRealizados").Where(s => (int)s["idOT"] == Entero(p, "IdOrdenTrabajo")).ToList();
        return servicios.Count == 0 ? Error("La orden de trabajo no tiene servicios") : Ok(servicios);
    }

    JObject ServiciosRealizados(JToken p)
    {
        var realizados = Tabla("serviciosRealizados")
            .Where(s => (int)s["idOperador"] == Entero(p, "IdOperador") && (int)s["idSucursal"] == Entero(p, "IdSucursal"))
            .Select(s =>
            {
                var unido = (JObject)s.DeepClone();
                JToken servicio = Tabla("servicios").FirstOrDefault(c => (int)c["id"] == (int)s["idServicio"]);
                foreach (string campo in new[] { "descripcion", "precio", "minutos", "idTipoServicio", "bonificacionValor", "bonificacionPorcentaje", "bonificacionTotal", "codigoInterno" })
                    unido[campo] = servicio?[campo]?.DeepClone() ?? JValue.CreateNull();
                return unido;
            });
        return Ok(realizados);
    }

    JToken VehiculoPorPatente(string patente) =>
        Tabla("vehiculos").FirstOrDefault(v => string.Equals((string)v["patente"], patente, StringComparison.OrdinalIgnoreCase));

    JObject GuardarVehiculo(JToken p)
    {
        var vehiculo = (JObject)ACamel(p);
        JToken existente = VehiculoPorPatente((string)vehiculo["patente"]);
        if (existente != null)
        {
            vehiculo["id"] = existente["id"];
            existente.Replace(vehiculo);
            return Ok(vehiculo, "Vehículo actualizado");
        }
        vehiculo["id"] = NuevoId("vehiculos");
        Tabla("vehiculos").Add(vehiculo);
        return Ok(vehiculo, "Vehículo registrado");
    }

    JObject Documentos(JToken p)
    {
        var tipos = (Campo(p, "IdsTipoDocumento") ?? new JArray()).Select(t => (int)t).ToList();
        return Ok(Tabla("documentos").Where(d => (int)d["idSucursal"] == Entero(p, "IdSucursal") && tipos.Contains((int)d["idTipoDocumento"])));
    }

    JObject UltimosNegocios(JToken p)
    {
        var productos = (Campo(p, "IdProductos") ?? new JArray()).Select(t => (int)t).ToList();
        return Ok(Tabla("negocios")
            .Where(n => (int)n["idSucursal"] == Entero(p, "IdSucursal") && productos.Contains((int)n["idProducto"]))
            .GroupBy(n => (int)n["idProducto"])
            .Select(g => g.OrderBy(n => (DateTime)n["fecha"]).ThenBy(n => (int)n["id"]).Last()));
    }

    JObject CargarNegocios(JToken p)
    {
        foreach (JObject negocio in ((JArray)ACamel(p)).Cast<JObject>())
        {
            negocio["id"] = NuevoId("negocios");
            negocio["fecha"] = DateTime.Now;
            Tabla("negocios").Add(negocio);
        }
        return Ok(new JArray(), $"Se cargaron {((JArray)p).Count} precios de la factura.");
    }

    JObject RegistrarPago(JToken p)
    {
        var pago = (JObject)ACamel(p);
        JToken documento = Tabla("documentos").FirstOrDefault(d => (int)d["id"] == (int)pago["idDocumento"]);
        if (documento == null) return Error("Documento no encontrado");
        if ((decimal)pago["totalPagado"] != (decimal)documento["total"]) return Error("El total pagado no coincide con el total del documento");
        pago["id"] = NuevoId("pagos");
        Tabla("pagos").Add(pago);
        documento["pagado"] = true;
        return Ok(pago, "Pago registrado y documento actualizado");
    }
}
