/*
 * Serializable data records for stock, catalogs, services, vehicles, work orders and documents,
 * with no behavior. They refer to each other mostly through integer ids such as IdProducto,
 * IdSucursal and IdUbicacionStock, which DataManager resolves against its lists. Nested objects
 * and lists are created empty where initialized, so a new record can be read without null checks
 * on them.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class Stock
{
    public int Id;
    public int IdProducto;
    public int IdSucursal;
    public int IdUbicacionStock;
    public int Cantidad;
    public int StockCritico;
    public DateTime FechaModificacion;
}

[System.Serializable]
public class Categoria
{
    public int Id;
    public string Nombre;
    /// <summary>
    /// Starts as an empty list, so GetSubcategoria can search a newly created category.
    /// </summary>
    public List<Subcategoria> Subcategorias = new List<Subcategoria>();
}

[System.Serializable]
public class Subcategoria
{
    public int Id;
    public string Nombre;
}

[System.Serializable]
public class Producto
{
    public int Id;
    public string CodigoInterno;
    public string CodigoProveedor;
    public string CodigoReferencia;
    public string NombreCorto;
    public string DescripcionProducto;
    public string Medida;
    /// <summary>
    /// Nullable, so a product can have no brand, origin, category or subcategory.
    /// </summary>
    public int? IdMarca;
    public int? IdOrigen;
    public int? IdCategoria;
    public int? IdSubcategoria;
    public List<string> Oems = new List<string>();
    public List<string> NumerosParte = new List<string>();
}

[System.Serializable]
public class Marca
{
    public int Id;
    public string Nombre;
}

[System.Serializable]
public class Origen
{
    public int Id;
    public string Nombre;
}

[System.Serializable]
public class UbicacionStock
{
    public int Id;
    public int IdSucursal;
    public string Nombre;
}

[System.Serializable]
public class Sucursal
{
    /// <summary>
    /// DataManager matches id against sucursalActual.id and the ids stored in Stock and Negocio
    /// records.
    /// </summary>
    public int id;
    public string nombre;
    public string plaza;
}

[System.Serializable]
public class Persona
{
    public string nombre_completo;
}

[System.Serializable]
public class Colaborador
{
    public int id;
    /// <summary>
    /// Created up front, so Persona.nombre_completo can be reached on a new Colaborador.
    /// </summary>
    public Persona Persona = new Persona();
}

[System.Serializable]
public class Caja
{
    public int Id;
}

[System.Serializable]
public class Credenciales
{
    public int id;
}

[System.Serializable]
public class Servicio
{
    public int Id;
    public string Descripcion;
    public int? Minutos;
    public decimal BonificacionValor;
    public double? BonificacionPorcentaje;
    public decimal BonificacionTotal;
}

[System.Serializable]
public class OperadorServicio
{
    public int Id;
    public int IdOT;
    public int IdServicio;
    public int IdOperador;
    public DateTime? Fecha;
    public int IdEstadoServicio;
    public decimal ValorServicio;
    public string NombreServicio;
}

[System.Serializable]
public class ServicioRealizado : OperadorServicio
{
    public string Descripcion;
    public decimal Precio;
    public int IdSucursal;
    public int? Minutos;
    public int? IdTipoServicio;
    public double? BonificacionPorcentaje;
    public decimal BonificacionValor;
    public decimal BonificacionTotal;
    public string CodigoInterno;
}

/// <summary>
/// The values start at 1, so default(EstadoOT), which is 0, is not a named state; OrdenDeTrabajo
/// stores the state as a plain int in IdEstadoOT.
/// </summary>
public enum EstadoOT
{
    SinIniciar = 1,
    EnProgreso = 2,
    EnPausa = 3,
    Realizado = 4
}

[System.Serializable]
public class Item
{
    public int Id;
    public int IdTipoItem;
    public int? Codigo;
    public string CodigoInterno;
    public string Descripcion;
    public int Cantidad;
    public decimal PrecioUnitario;
    public decimal DescuentoUnitario;
    public decimal DescuentoTotal;
    public decimal ValorTotal;
    public bool Estado;
    public int IdUbicacionStock;
}

[System.Serializable]
public class ListaItem
{
    public int IdListaItem;
    public string Comentario;
    public DateTime FechaModificacion;
    public int IdSucursal;
    public bool Estado;
    public byte[] Version;
    public List<Item> Items = new List<Item>();
}

[System.Serializable]
public class Documento
{
    public int Id;
    public int NumeroDocumento;
    public int IdTipoDocumento;
    public int IdSucursal;
    public string NombreEmisor;
    public decimal Total;
    public bool Pagado;
    /// <summary>
    /// Created empty, so Items can be reached on a new Documento.
    /// </summary>
    public ListaItem ListaItem = new ListaItem();
}

[System.Serializable]
public class Negocio
{
    public int IdProducto;
    public int IdSucursal;
    public decimal CostoFacturaNeto;
    public decimal PrecioFinal;
}

[System.Serializable]
public class Vehiculo
{
    public int Id;
    public string Patente;
    public int? Kilometraje;
    public string Marca;
    public short? Year;
    public string Version;
    public string Modelo;
    public string Motor;
    public string Chassis;
    public string Color;
    public string Faire;
    public string Faceite;
    public string Fcabina;
    public string Fcomb;
    public string Trasera;
    public string Delantera;
    public int? ProximoServicio;
}

[System.Serializable]
public class OrdenDeTrabajo
{
    public int Id;
    public byte[] VersionOrdenTrabajo;
    public int IdCliente;
    public int IdVehiculo;
    public int IdEstadoOT;
    public int IdListaItem;
    public int IdSupervisor;
    public int IdSucursal;
    public string Comentario;
    public string ComentarioSalida;
    public DateTime FechaEntrada;
    public DateTime? FechaSalida;
    public DateTime FechaModificacion;
    public DateTime? HoraInicio;
    public int TiempoEstimado;
    public decimal ValorServicios;
    public int NumeroOrden;
    public string RutCliente;
    public int IdTipoCliente;
    public int? NumeroDocumento;
    public string Patente;
    public int Kilometraje;
    public int KilometrajeSalida;
    public string Marca;
    public short Year;
    public string Version;
    public string Modelo;
    public string Motor;
    public string Chassis;
    public string Color;
    public string Faire;
    public string Faceite;
    public string FCabina;
    public string FComb;
    public string Trasera;
    public string Delantera;
    public int ProximoServicio;
    public string Solicitante;
    public int? IdEstadoNotificacionOT;
    /// <summary>
    /// Unlike Documento.ListaItem, this starts as null.
    /// </summary>
    public ListaItem Carro;
}
