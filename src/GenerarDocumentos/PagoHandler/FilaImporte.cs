/*
 * One payment line. Editing the amount makes the owning PagoHandler recompute its totals, and the
 * remove button passes this row to PagoHandler.RemoverImporte. The getters return the payment type
 * as the dropdown index plus one, along with the amount and the receipt text.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FilaImporte : MonoBehaviour
{
    public TMP_Dropdown TipoPago_Dropdown;
    public TMP_InputField Abono_Input;
    public TMP_InputField Comprobante_Input;
    public Button Remover_Button;
    public PagoHandler PagoHandler;

    private void Awake()
    {
        Abono_Input.onValueChanged.AddListener(a => PagoHandler.CalcularTotales());
        Remover_Button.onClick.AddListener(() => PagoHandler.RemoverImporte(this));
    }

    public int GetTipoPago()
    {
        return TipoPago_Dropdown.value + 1;
    }

    public decimal GetAbono()
    {
        // Parsed with es-CL, so "5.000" reads as 5000; empty or unparseable text gives 0.
        return decimal.TryParse(Abono_Input.text, NumberStyles.Number, new CultureInfo("es-CL"), out decimal abono) ? abono : 0;
    }

    public string GetComprovante()
    {
        return Comprobante_Input.text;
    }
}
