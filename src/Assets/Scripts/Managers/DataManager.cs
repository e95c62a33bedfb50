/*
 * Holds session, catalog and query data in public fields that other components reach through the
 * static Instance set in Awake. Id lookups take the first match and fall back to an empty string
 * or null. The price lookups read the first Negocio found for a product at the current branch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set by whichever DataManager wakes last, and null until one does.
    /// </summary>
    public static DataManager Instance;

    [Header("Sesión")]
    public Sucursal sucursalActual = new Sucursal();
    public Credenciales Credenciales = new Credenciales();
    public Caja CajaActual = new Caja();

    [Header("Catálogos")]
    public List<Producto> productos = new List<Producto>();
    public List<Sucursal> sucursales = new List<Sucursal>();
    public List<UbicacionStock> ubicaciones = new List<UbicacionStock>();
    public List<Marca> marcas = new List<Marca>();
    public List<Origen> origenes = new List<Origen>();
    public List<Colaborador> colaboradores = new List<Colaborador>();
    public List<Servicio> servicios = new List<Servicio>();
    public List<Categoria> categorias = new List<Categoria>();

    [Header("Consultas")]
    public List<Stock> stockProductos = new List<Stock>();
    public List<Negocio> ultimosNegocios = new List<Negocio>();
    public List<Documento> documentosConsultados = new List<Documento>();
    public List<OrdenDeTrabajo> ordenesConsultadas = new List<OrdenDeTrabajo>();
    public List<OperadorServicio> operadoresConsultados = new List<OperadorServicio>();
    public List<ServicioRealizado> serviciosRealizadosConsultados = new List<ServicioRealizado>();
    public OrdenDeTrabajo ordenConsultada;
    public Vehiculo VehiculoConsultado;
    public Documento documentoConsultado = new Documento();
    public AltaOModificacionDocumentoViewModel documentoAEmitir = new AltaOModificacionDocumentoViewModel();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// With duplicate ids, the first entry in the list wins; a missing id gives "" through the
    /// null-conditional and coalescing operators.
    /// </summary>
    public string ObtenerNombrePlazaPorIdSucursal(int idSucursal) => sucursales.FirstOrDefault(s => s.id == idSucursal)?.plaza ?? "";

    public string ObtenerNombreSucursalPorId(int idSucursal) => sucursales.FirstOrDefault(s => s.id == idSucursal)?.nombre ?? "";

    public string ObtenerNombreUbicacionPorId(int idUbicacion) => ubicaciones.FirstOrDefault(u => u.Id == idUbicacion)?.Nombre ?? "";

    /// <summary>
    /// Returns null when the id is missing; the description and internal code lookups below turn
    /// that null into "".
    /// </summary>
    public Producto ObtenerProductoPorId(int idProducto) => productos.FirstOrDefault(p => p.Id == idProducto);

    public string ObtenerDescripcionFacturaProductoPorId(int idProducto) => ObtenerProductoPorId(idProducto)?.DescripcionProducto ?? "";

    public string ObtenerCodigoInternoProductoPorId(int idProducto) => ObtenerProductoPorId(idProducto)?.CodigoInterno ?? "";

    public string GetMarca(int idMarca) => marcas.FirstOrDefault(m => m.Id == idMarca)?.Nombre ?? "";

    public string GetNombreOrigenById(int idOrigen) => origenes.FirstOrDefault(o => o.Id == idOrigen)?.Nombre ?? "";

    public string GetCategoria(int idCategoria) => categorias.FirstOrDefault(c => c.Id == idCategoria)?.Nombre ?? "";

    /// <summary>
    /// Returns "" when either the category or the subcategory id is missing.
    /// </summary>
    public string GetSubcategoria(int idCategoria, int idSubcategoria) =>
        categorias.FirstOrDefault(c => c.Id == idCategoria)?.Subcategorias.FirstOrDefault(s => s.Id == idSubcategoria)?.Nombre ?? "";

    public Colaborador ObtenerColaboradorPorId(int idColaborador) => colaboradores.FirstOrDefault(c => c.id == idColaborador);

    public Servicio ObtenerServicioPorId(int idServicio) => servicios.FirstOrDefault(s => s.Id == idServicio);

    // Del último negocio del producto en la sucursal actual; 0 si no tiene.
    public decimal ObtenerPrecioFinal(int idProducto) => UltimoNegocio(idProducto)?.PrecioFinal ?? 0;

    public decimal ObtenerCostoFacturaNeto(int idProducto) => UltimoNegocio(idProducto)?.CostoFacturaNeto ?? 0;

    /// <summary>
    /// "Last" here means the first entry in the list's order that matches both the product and
    /// sucursalActual.id; no dates are compared, so with two matching entries the earlier one is
    /// used.
    /// </summary>
    private Negocio UltimoNegocio(int idProducto) =>
        ultimosNegocios.FirstOrDefault(n => n.IdProducto == idProducto && n.IdSucursal == sucursalActual.id);
}
