/*
 * Collects the payment for the document held in DataManager. It sums the amounts typed into the
 * instantiated FilaImporte rows, adds an optional dollar amount converted to pesos, and compares
 * the sum with the document total. FormularioDePago resets state and builds one empty row. Dollar
 * edits, row removal and validation all go through CalcularTotales, which rebuilds the amounts
 * with RecogerImportes and then refreshes the read-only total fields. RegistrarPago runs
 * ValidarPago, which builds a warning message and fills the shared Pago object at the same time;
 * Pago is sent to ApiController only when every check passes, and otherwise the warning is raised
 * through the Modal event.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
public class PagoHandler : MonoBehaviour
{
    [SerializeField]
    private TMP_Text OutText;
    public VoucherHandler VoucherHandler;
    /// <summary>
    /// Replaced by FormularioDePago with the document to emit; ValidarPago copies its total,
    /// parties and amounts into Pago.
    /// </summary>
    private AltaOModificacionDocumentoViewModel documentoActual;

    #region Importes
    [Header("Importes"), Space]
    public TMP_InputField totalAPagarText;
    public TMP_InputField saldoPendienteText;
    public TMP_InputField pagoComentariosText;
    [SerializeField]
    private TMP_Text totalAbonadoText;
    public Transform importesContent;
    public FilaImporte filaImporte;
    public Color oddColor;
    public Color evenColor;
    /// <summary>
    /// All three totals are in pesos. SaldoPendiente is TotalAPagar minus TotalAbonado, set to 0
    /// when the payment exceeds the total.
    /// </summary>
    decimal TotalAPagar = 0;
    decimal TotalAbonado = 0;
    decimal SaldoPendiente = 0;
    /// <summary>
    /// Rows on screen, in the order they were added; Importes is rebuilt from them on every
    /// RecogerImportes call.
    /// </summary>
    List<FilaImporte> ImportesUI = new List<FilaImporte>();
    List<ImporteViewModel> Importes = new List<ImporteViewModel>();
    PagoViewModel Pago = new PagoViewModel();
    #endregion
    [Header("Eventos"), Space]
    public GameEventStringSO Modal;
    /// <summary>
    /// Built by ValidarPago as messages that each end in a comma; RegistrarPago turns the final
    /// comma into a period before showing it.
    /// </summary>
    string warning;

    public PosHandler PosHandler;
    #region Importe en Dolares
    [Header("Importe en Dolares"), Space]
    public TMP_InputField CantidadDolares;
    public TMP_InputField ValorDolar;
    public TMP_Text ConversionDolarAPesos;
    /// <summary>
    /// Monto stays 0 unless both dollar fields parse, and RecogerImportes only counts it when Monto
    /// is above 0.
    /// </summary>
    ImporteViewModel ImporteEnDolares = new ImporteViewModel();
    /// <summary>
    /// Recalculates the totals afterwards so the dropped dollar amount stops counting toward
    /// TotalAbonado.
    /// </summary>
    public void LimpiarImporteEnDolares()
    {
        CantidadDolares.text = "";
        ValorDolar.text = "";
        ConversionDolarAPesos.text = "";
        ImporteEnDolares = new ImporteViewModel();
        CalcularTotales();
    }
    #endregion

    void OnEnable()
    {
        // Runs before the listeners are added, so the reset does not go through the dollar
        // recalculation handlers.
        ResetValues();

        // Suscribirse a eventos
        CantidadDolares.onValueChanged.AddListener(a =>
        {

            // Conversion must run before CalcularTotales, because RecogerImportes reads the
            // ImporteEnDolares that it produces.
            CalcularImporteDolares();
            CalcularTotales();
        });

        ValorDolar.onValueChanged.AddListener(a =>
        {

            CalcularImporteDolares();
            CalcularTotales();
        });
    }

    void OnDisable()
    {
        // Removing the listeners keeps each later OnEnable from stacking a second copy of every
        // handler.
        CantidadDolares.onValueChanged.RemoveAllListeners();
        ValorDolar.onValueChanged.RemoveAllListeners();
    }

    public void ResetValues()
    {
        // Only the lists are emptied here; the row GameObjects themselves are destroyed by
        // LimpiarLista in FormularioDePago.
        Importes.Clear();
        ImportesUI.Clear();
        LimpiarImporteEnDolares();
        ImportesUI = new List<FilaImporte>();
        documentoActual = new AltaOModificacionDocumentoViewModel();
        Importes = new List<ImporteViewModel>();
        Pago = new PagoViewModel();
        TotalAPagar = 0;
        TotalAbonado = 0;
        SaldoPendiente = 0;
    }

    /// <summary>
    /// Reads the dollar amount as an integer and the rate with es-CL rules, where the comma is the
    /// decimal separator. For example, 100 at "950,5" gives 95050, shown as "95.050".
    /// </summary>
    public void CalcularImporteDolares()
    {
        // Cleared first so that every early return leaves Monto at 0 and the dollar amount drops
        // out of the totals.
        ImporteEnDolares = new ImporteViewModel();
        if (string.IsNullOrWhiteSpace(CantidadDolares.text) || string.IsNullOrWhiteSpace(ValorDolar.text))
        {

            ConversionDolarAPesos.text = "";
            return;
        }

        if (!int.TryParse(CantidadDolares.text, out int cantidadDolares) || cantidadDolares <= 0)
        {
            ConversionDolarAPesos.text = "Cantidad inválida";
            return;
        }

        if (!decimal.TryParse(ValorDolar.text, NumberStyles.Any, new CultureInfo("es-CL"), out decimal valorDolar) || valorDolar <= 0)
        {
            ConversionDolarAPesos.text = "Valor inválido";
            return;
        }

        decimal conversion = cantidadDolares * valorDolar;

        ImporteEnDolares = new ImporteViewModel
        {
            IdTipoPago = 7,
            Cantidad = cantidadDolares,
            Monto = conversion,
            NumeroComprobante = "USD-" + DateTime.Now.Ticks.ToString()
        };

        ConversionDolarAPesos.text = FormatToThousands(conversion);
    }


    public void FormularioDePago()
    {
        // Limpiar los textos y campos
        ResetValues();
        // The rows are destroyed after ResetValues has emptied ImportesUI, so no destroyed row
        // stays referenced.
        LimpiarLista(importesContent);
        OutText.text = "";
        // Obtener el total del documento a pagar
        documentoActual = DataManager.Instance.documentoAEmitir;
        TotalAPagar = documentoActual.Total;

        // Mostrar los totales en los campos de texto
        UpdateTotalesText();

        // The form always opens with one empty payment row.
        AgregarImporte();

    }

    public void LimpiarLista(Transform content)
    {
        // Starts at index 1, so the first child is kept. Destroy is deferred to the end of the
        // frame, so childCount and the indices do not shift during the loop.
        for (int i = 1; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }

    public void AgregarImporte()
    {
        FilaImporte filaImporteTemp = Instantiate(filaImporte, importesContent);
        // Gives the row a reference back to this handler; adding a row does not recalculate the
        // totals.
        filaImporteTemp.PagoHandler = this;
        ImportesUI.Add(filaImporteTemp);
    }
    /// <summary>
    /// Example with a total to pay of 10000: amounts summing to 11000 show the overpay message with
    /// a balance of 0, 6000 leaves 4000 with the underpay message, and exactly 10000 clears the
    /// message. OutText is only cleared in the equal case.
    /// </summary>
    public void CalcularTotales()
    {
        RecogerImportes();
        SaldoPendiente = TotalAPagar - TotalAbonado;

        if (TotalAbonado > TotalAPagar)
        {
            Debug.LogWarning("TotalAbonado : " + TotalAbonado + "TotalAPagar : " + TotalAPagar);
            OutText.text = "Los importes no puden ser mayores que el Total a Pagar.";
            SaldoPendiente = 0;

        }
        // Verificar si el total abonado es menor que el total a pagar
        else if (TotalAbonado < TotalAPagar)
        {
            Debug.LogWarning("TotalAbonado : " + TotalAbonado + "TotalAPagar : " + TotalAPagar);
            OutText.text = "Los importes no puden ser menores que el Total a Pagar.";

        }
        else if (TotalAbonado == TotalAPagar)
        {
            SaldoPendiente = 0;
            OutText.text = "";
        }
        UpdateTotalesText();
    }

    public void RecogerImportes()
    {
        // Importes is rebuilt from scratch each time, so the amounts always match the rows
        // currently on screen.
        decimal sumaTotalAbonado = 0; // Iniciar la suma en 0
        TotalAbonado = 0;
        SaldoPendiente = 0;
        Importes.Clear();
        foreach (FilaImporte filaImporte in ImportesUI)
        {
            // Crear y agregar un nuevo importe a la lista
            ImporteViewModel importe = new ImporteViewModel
            {
                IdTipoPago = filaImporte.GetTipoPago(),  // ID del tipo de pago
                Monto = filaImporte.GetAbono(),         // Monto del abono
                NumeroComprobante = filaImporte.GetComprovante()  // Número del comprobante
            };

            Importes.Add(importe);

            sumaTotalAbonado += filaImporte.GetAbono();


        }
        // The dollar amount is appended after the row amounts, as one extra entry.
        if (ImporteEnDolares.Monto > 0)
        {
            Importes.Add(ImporteEnDolares);
            sumaTotalAbonado += ImporteEnDolares.Monto;
        }

        // Actualizar el total abonado después de sumar
        TotalAbonado = sumaTotalAbonado;

    }

    // Método para actualizar los valores de los campos de texto en el formato correcto
    public void UpdateTotalesText()
    {
        UpdateTotalCopiable();
        UpdateRemanenteCopiable();
        // Formatear los totales para usar el punto como separador de miles
        totalAbonadoText.text = FormatToThousands(TotalAbonado);
    }

    public void UpdateTotalCopiable()
    {
        // readOnly is lifted only for the write and then set again, so the field stays
        // non-editable but can still be selected and copied.
        totalAPagarText.readOnly = false;
        totalAPagarText.text = FormatToThousands(TotalAPagar);
        totalAPagarText.readOnly = true;
    }

    public void UpdateRemanenteCopiable()
    {
        saldoPendienteText.readOnly = false;
        saldoPendienteText.text = FormatToThousands(SaldoPendiente);
        saldoPendienteText.readOnly = true;
    }

    public void RemoverImporte(FilaImporte fila)
    {
        if (ImportesUI.Contains(fila))
        {
            ImportesUI.Remove(fila);
            Destroy(fila.gameObject);
        }
        // The totals are recalculated even when the row was not in the list.
        CalcularTotales();
    }

    public bool ValidarPago()
    {
        // Must run first so that Importes and TotalAbonado reflect the current rows before they
        // are checked.
        CalcularTotales();

        bool valid = true;
        warning = "Revisar los siguientes valores : ";

        if (VoucherHandler.GetTipoDocumento() == 1 && string.IsNullOrEmpty(pagoComentariosText.text))
        {
            warning += " Debe ingresar el numero de Factura en comentario,";
            valid = false;
        }
        else if (VoucherHandler.GetTipoDocumento() == 1 && !string.IsNullOrEmpty(pagoComentariosText.text))
        {
            // Comments are cut to their first 50 characters.
            string comentario = pagoComentariosText.text.Length > 50 ? pagoComentariosText.text.Substring(0, 50) : pagoComentariosText.text;
            Pago.PagoComentarios = comentario;
        }



        if (ImportesUI.Count <= 0 && ImporteEnDolares.Monto <= 0)
        {
            warning += "Debe agregar y completar al menos un importe,";
            valid = false;
            // Returns at once and skips every later check and the filling of Pago.
            return valid;
        }


        // Validaciones extra si se ingresó en dólares
        bool dolaresCompletos = !string.IsNullOrWhiteSpace(CantidadDolares.text);
        bool valorDolarCompleto = !string.IsNullOrWhiteSpace(ValorDolar.text);
        // True when exactly one of the two dollar fields has text.
        if (dolaresCompletos ^ valorDolarCompleto)
        {
            warning += " El ingreso en dólares está incompleto. Debe ingresar ambos campos: cantidad y valor del dólar,";
            valid = false;

            // Limpiar importe en dólares si está incompleto
            ImporteEnDolares = new ImporteViewModel();
        }

        // The sum must equal the document total exactly, to the last decimal.
        if (TotalAbonado != documentoActual.Total)
        {
            warning += " El Total abonado y el Total a Pagar deben coincidir,";
            valid = false;
        }
        else
        {
            Pago.TotalPagado = documentoActual.Total;
        }

        if (Importes.Count == 0)
        {
            warning += "Debe agregar y completar al menos un importe,";
            valid = false;

        }
        else
        {
            // Only screen rows are checked; the dollar entry always carries its generated receipt
            // number. A row with a receipt of only spaces passes.
            foreach (var filaImporte in ImportesUI)
            {
                if (filaImporte.GetComprovante() == "")
                {
                    warning += "Debe ingresar comprobate para el importe,";
                    valid = false;
                    break;

                }

            }
        }
        // Assigned by reference, so later RecogerImportes calls that clear Importes also change
        // Pago.Importes.
        Pago.Importes = Importes;

        Pago.IdCaja = DataManager.Instance.CajaActual.Id;
        if (Pago.IdCaja == 0)
        {
            warning += " Debe seleccionar una Caja para operar,";
            valid = false;
            // Returns before the document fields are copied, so Pago is left partly filled.
            return valid;
        }

        Pago.IdColaborador = DataManager.Instance.Credenciales.id;
        Pago.IdEstadoPago = 2;
        Pago.IdDocumento = documentoActual.Id.Value;
        Pago.RutEmisor = documentoActual.RutEmisor;
        Pago.NombreEmisor = documentoActual.NombreEmisor;

        Pago.RutReceptor = documentoActual.RutReceptor;
        Pago.NombreReceptor = documentoActual.NombreReceptor;

        Pago.GiroEmisor = documentoActual.GiroEmisor;
        Pago.GiroReceptor = documentoActual.GiroReceptor;

        Pago.ComunaEmisor = documentoActual.ComunaEmisor;
        Pago.ComunaReceptor = documentoActual.ComunaReceptor;
        Pago.CiudadEmisor = documentoActual.CiudadEmisor;
        Pago.CiudadReceptor = documentoActual.CiudadReceptor;
        Pago.DireccionEmisor = documentoActual.DireccionEmisor;
        Pago.DireccionReceptor = documentoActual.DireccionReceptor;
        Pago.EmailEmisor = documentoActual.EmailEmisor;
        Pago.EmailReceptor = documentoActual.EmailReceptor;
        Pago.TelefonoEmisor = documentoActual.TelefonoEmisor;
        Pago.TelefonoReceptor = documentoActual.TelefonoReceptor;
        Pago.IdVendedor = documentoActual.IdVendedor;
        Pago.NombreVendedor = documentoActual.NombreVendedor;
        Pago.Comentarios = documentoActual.Comentarios;
        Pago.Neto = documentoActual.Neto;
        Pago.IVA = documentoActual.Iva;
        Pago.Total = documentoActual.Total;
        Pago.FechaVencimiento = documentoActual.FechaVencimiento;
        Pago.IdSucursal = documentoActual.IdSucursal;
        Pago.TotalDescuentos = documentoActual.TotalDescuentos;
        Pago.IdTipoDocumento = VoucherHandler.GetTipoDocumento();

        // Booleta afecta
        if (PosHandler.Afecto())
        {
            if (VoucherHandler.GetTipoDocumento() == 2) // boleta normal
            {
                Pago.IdTipoAfecto = 9;
            }
            else if (VoucherHandler.GetTipoDocumento() == 1) // factura electrónica
            {
                Pago.IdTipoAfecto = 1;
            }
        }
        // Booleta exenta
        else
        {
            if (VoucherHandler.GetTipoDocumento() == 2) // boleta normal
            {
                Pago.IdTipoAfecto = 8;
            }
            else if (VoucherHandler.GetTipoDocumento() == 1) // factura electrónica
            {
                Pago.IdTipoAfecto = 2;
            }
        }

        // Overrides the IdTipoDocumento set from GetTipoDocumento above; this value is the one
        // sent.
        Pago.IdTipoDocumento = VoucherHandler.idTipoDocumento;

        return valid;
    }

    public void RegistrarPago()
    {
        // ValidarPago fills Pago as a side effect, so Pago is complete only when the call returns
        // true.
        if (ValidarPago())
        {
            ApiController.Instance.RegistrarPagoYActualizarDocumento(Pago);
        }
        else
        {
            // TrimEnd removes every trailing comma, not just the last one.
            warning = warning.TrimEnd(',') + ".";  // Reemplaza la última coma por un punto
            Modal.Raise(warning);
        }

    }

    public void LimpiarTotales()
    {
        // Leaves the fields editable; the next UpdateTotalCopiable or UpdateRemanenteCopiable call
        // makes them read-only again.
        totalAPagarText.readOnly = false;
        saldoPendienteText.readOnly = false;
        totalAPagarText.text = "";
        totalAbonadoText.text = "";
        saldoPendienteText.text = "";
        pagoComentariosText.text = "";
    }

    /// <summary>
    /// N0 rounds to whole pesos and groups thousands with dots. For example, 1234567.6 becomes
    /// "1.234.568".
    /// </summary>
    private string FormatToThousands(decimal value)
    {
        // Usar cultura "es-CL" para formato de miles con punto separador
        return value.ToString("N0", new CultureInfo("es-CL"));
    }
}
