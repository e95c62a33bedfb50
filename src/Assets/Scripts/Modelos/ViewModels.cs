/*
 * Request and response shapes exchanged as JSON. Several just wrap one or two ids; others carry
 * full document, payment or pricing data. PagoViewModel shares most of its issuer, receiver,
 * seller and total fields with AltaOModificacionDocumentoViewModel and adds payment fields plus a
 * list of ImporteViewModel lines.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class AltaOModificacionDocumentoViewModel
{
    /// <summary>
    /// Nullable, so a document can be serialized with no id.
    /// </summary>
    public int? Id;
    public int IdSucursal;
    public string RutEmisor;
    public string NombreEmisor;
    public string GiroEmisor;
    public string ComunaEmisor;
    public string CiudadEmisor;
    public string DireccionEmisor;
    public string EmailEmisor;
    public string TelefonoEmisor;
    public string RutReceptor;
    public string NombreReceptor;
    public string GiroReceptor;
    public string ComunaReceptor;
    public string CiudadReceptor;
    public string DireccionReceptor;
    public string EmailReceptor;
    public string TelefonoReceptor;
    public int IdVendedor;
    public string NombreVendedor;
    public string Comentarios;
    public decimal Neto;
    public decimal Iva;
    public decimal Total;
    public decimal TotalDescuentos;
    public DateTime? FechaVencimiento;
}

[System.Serializable]
public class ImporteViewModel
{
    /// <summary>
    /// Uses the same numbering as FilaImporte.GetTipoPago, which is the dropdown index plus one;
    /// for example "Cheque" at index 4 becomes 5.
    /// </summary>
    public int IdTipoPago;
    public int Cantidad;
    public decimal Monto;
    public string NumeroComprobante;
}

[System.Serializable]
public class PagoViewModel
{
    public int IdDocumento;
    public int IdCaja;
    public int IdColaborador;
    public int IdEstadoPago;
    public int IdSucursal;
    public int IdTipoDocumento;
    public int IdTipoAfecto;
    public string RutEmisor;
    public string NombreEmisor;
    public string GiroEmisor;
    public string ComunaEmisor;
    public string CiudadEmisor;
    public string DireccionEmisor;
    public string EmailEmisor;
    public string TelefonoEmisor;
    public string RutReceptor;
    public string NombreReceptor;
    public string GiroReceptor;
    public string ComunaReceptor;
    public string CiudadReceptor;
    public string DireccionReceptor;
    public string EmailReceptor;
    public string TelefonoReceptor;
    public int IdVendedor;
    public string NombreVendedor;
    public string Comentarios;
    public string PagoComentarios;
    public decimal Neto;
    public decimal IVA;
    public decimal Total;
    public decimal TotalDescuentos;
    public decimal TotalPagado;
    public DateTime? FechaVencimiento;
    public List<ImporteViewModel> Importes = new List<ImporteViewModel>();
}

[System.Serializable]
public class NegocioFacturaCargaViewModel
{
    public int IdProducto;
    public int IdSucursal;
    public decimal CostoFacturaNeto;
    public decimal Flete;
    /// <summary>
    /// The percentages are float, like FilaNegocioFactura's percentage getters, while the amounts
    /// are decimal.
    /// </summary>
    public float FletePorcentaje;
    public decimal LeyRep;
    public float LeyRepPorcentaje;
    public float CreditoPorcentaje;
    public float VariacionPorcentaje;
    public decimal CostoTotal;
    public decimal PrecioFinal;
    public decimal Neto;
    /// <summary>
    /// Same shape as the values returned by FilaNegocioFactura.GetNeto and GetIVA.
    /// </summary>
    public decimal Iva;
}

[System.Serializable]
public class NegociosPorSucursalYProductosViewModel
{
    public int IdSucursal;
    /// <summary>
    /// One branch with many product ids, starting empty.
    /// </summary>
    public List<int> IdProductos = new List<int>();
}

[System.Serializable]
public class AltaOrdenDeTrabajoViewModel
{
    public int Id;
    public int IdCliente;
    public int IdVehiculo;
    public int IdEstadoOT;
    public int IdSupervisor;
    public int IdSucursal;
    public string Comentario;
    public int Kilometraje;
    /// <summary>
    /// Starts empty, so items can be added straight away.
    /// </summary>
    public List<Item> Items = new List<Item>();
}

[System.Serializable]
public class IdOrdenTrabajoViewModel
{
    public int IdOrdenTrabajo;
}

[System.Serializable]
public class IdSucursalViewModel
{
    public int IdSucursal;
}

[System.Serializable]
public class IdOperarioViewModel
{
    public int IdOperario;
}

[System.Serializable]
public class ServiciosOperadorSucursalViewModel
{
    public int IdOperador;
    public int IdSucursal;
}

[System.Serializable]
public class TraerVehiculoViewModel
{
    public string Patente;
}

[System.Serializable]
public class IdVehiculoViewModel
{
    public int IdVehiculo;
}

[System.Serializable]
public class DocumentosPorTiposViewModel
{
    public int IdSucursal;
    /// <summary>
    /// Starts empty, so type ids can be added straight away.
    /// </summary>
    public List<int> IdsTipoDocumento = new List<int>();
}
