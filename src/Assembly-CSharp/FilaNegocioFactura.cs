/*
 * Drives one product row of a pricing grid. Setters write es-CL formatted numbers into the inputs,
 * and every change to a cost or margin input recomputes the read-only total cost and suggested
 * price. Getters parse the texts back, giving zero when a text can't be parsed. The final price is
 * kept in a field that changes only from precioFinal_Input or CargarSugeridoComoPrecioFinal, and
 * net and tax amounts are split from it using the 1.19 factor.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class FilaNegocioFactura : MonoBehaviour
{
    /// <summary>
    /// es-CL uses '.' for thousands and ',' for decimals, so 12345.6 in N2 becomes "12.345,60";
    /// Leer parses with the same culture, so the formatted texts read back correctly.
    /// </summary>
    private static readonly CultureInfo esCL = new CultureInfo("es-CL");
    private const decimal IVA = 1.19m;

    [Header("Textos")]
    public TMP_Text Number_Text;
    public TMP_Text CodigoInterno_Text;
    public TMP_Text Descripcion_Text;
    public TMP_Text PrecioFinalActual_Text;
    public TMP_Text PrecioUnitarioAnterior_Text;

    [Header("Entradas")]
    public TMP_InputField fletePorcentaje_Input;
    public TMP_InputField fleteValor_Input;
    public TMP_InputField leyRepPorcentaje_Input;
    public TMP_InputField leyRepValor_Input;
    public TMP_InputField creditoPorcentaje_Input;
    public TMP_InputField variacionPorcentaje_Input;
    public TMP_InputField margen_Input;
    public TMP_InputField precioFinal_Input;

    [Header("Solo lectura")]
    public TMP_InputField PrecioUnitario_Input;
    public TMP_InputField CostoTotal_Input;
    public TMP_InputField sugerido_Input;

    public int idProducto;
    public string codigoInterno;
    public NegocioFacturaHandler Handler;
    /// <summary>
    /// Held apart from the input's text, so later calls to AutoCalcularValor never change it.
    /// </summary>
    private decimal precioFinal;

    private void Awake()
    {
        foreach (TMP_InputField costo in new[] { fletePorcentaje_Input, fleteValor_Input, leyRepPorcentaje_Input, leyRepValor_Input, creditoPorcentaje_Input, variacionPorcentaje_Input })
        {
            // The listener ignores the new text and recomputes from every input.
            costo.onValueChanged.AddListener(a => AutoCalcularValor());
        }
        margen_Input.onValueChanged.AddListener(updateMargen);
        precioFinal_Input.onValueChanged.AddListener(updatePrecioFinal);
        // Only AutoCalcularValor and the setters write these three fields.
        PrecioUnitario_Input.readOnly = CostoTotal_Input.readOnly = sugerido_Input.readOnly = true;
        // With every input empty, Leer returns 0, so both computed fields start at "0".
        AutoCalcularValor();
    }

    public void SetId(int id) => idProducto = id;

    public void SetCodigoInterno(string codigo)
    {
        codigoInterno = codigo;
        CodigoInterno_Text.text = codigo;
    }

    public void SetDescripcion(string descripcion) => Descripcion_Text.text = descripcion;
    public void MostrarPrecioFinalActual(decimal precio) => PrecioFinalActual_Text.text = precio.ToString("N0", esCL);
    public void MostrarPrecioUnitarioAnterior(decimal costo) => PrecioUnitarioAnterior_Text.text = costo.ToString("N0", esCL);

    /// <summary>
    /// PrecioUnitario_Input has no change listener, so the AutoCalcularValor call inside Escribir
    /// is what refreshes the totals after SetPrecioUnitario.
    /// </summary>
    public void SetPrecioUnitario(decimal valor) => Escribir(PrecioUnitario_Input, valor, "N0");
    public void SetFletePorcentaje(decimal valor) => Escribir(fletePorcentaje_Input, valor, "N2");
    public void SetFleteValor(decimal valor) => Escribir(fleteValor_Input, valor, "N0");
    public void SetLeyRepPorcentaje(decimal valor) => Escribir(leyRepPorcentaje_Input, valor, "N2");
    public void SetLeyRepValor(decimal valor) => Escribir(leyRepValor_Input, valor, "N0");
    public void SetCreditoPorcentaje(decimal valor) => Escribir(creditoPorcentaje_Input, valor, "N2");
    public void SetVariacionPorcentaje(decimal valor) => Escribir(variacionPorcentaje_Input, valor, "N2");

    /// <summary>
    /// The percentage getters cast to float, matching the float percentage fields of
    /// NegocioFacturaCargaViewModel; the money getters stay decimal.
    /// </summary>
    public float GetFletePorcentaje() => (float)Leer(fletePorcentaje_Input.text);
    public decimal GetFleteValor() => Leer(fleteValor_Input.text);
    public float GetLeyRepPorcentaje() => (float)Leer(leyRepPorcentaje_Input.text);
    public decimal GetLeyRepValor() => Leer(leyRepValor_Input.text);
    public float GetCreditoPorcentaje() => (float)Leer(creditoPorcentaje_Input.text);
    public float GetVariacionPorcentaje() => (float)Leer(variacionPorcentaje_Input.text);
    public decimal GetPrecioUnitario() => Leer(PrecioUnitario_Input.text);
    /// <summary>
    /// Parsed back from the N0 text, so this is the value already rounded to whole units.
    /// </summary>
    public decimal GetCostoTotal() => Leer(CostoTotal_Input.text);
    public decimal GetPrecioFinal() => precioFinal;
    /// <summary>
    /// Rounds away from zero: a final price of 11900 gives a net of 10000 and tax of 1900, and 1000
    /// gives 840.34, which rounds to 840, leaving tax of 160.
    /// </summary>
    public decimal GetNeto() => Math.Round(precioFinal / IVA, 0, MidpointRounding.AwayFromZero);
    public decimal GetIVA() => precioFinal - GetNeto();

    public void updateMargen(string margen) => AutoCalcularValor();

    public void updatePrecioFinal(string precio) => precioFinal = Leer(precio);

    /// <summary>
    /// Copies the suggested text into the final price input and sets precioFinal from that same
    /// text.
    /// </summary>
    public void CargarSugeridoComoPrecioFinal()
    {
        precioFinal_Input.text = sugerido_Input.text;
        updatePrecioFinal(precioFinal_Input.text);
    }

    // CostoTotal = PU × (1 + Σ% / 100) + flete $ + ley REP $; Sugerido = CostoTotal × (1 + margen / 100) × IVA
    public void AutoCalcularValor()
    {
        decimal porcentajes = Leer(fletePorcentaje_Input.text) + Leer(leyRepPorcentaje_Input.text)
                              + Leer(creditoPorcentaje_Input.text) + Leer(variacionPorcentaje_Input.text);
        decimal costoTotal = Math.Round(GetPrecioUnitario() * (1 + porcentajes / 100) + GetFleteValor() + GetLeyRepValor(), 0, MidpointRounding.AwayFromZero);
        decimal sugerido = Math.Round(costoTotal * (1 + Leer(margen_Input.text) / 100) * IVA, 0, MidpointRounding.AwayFromZero);
        CostoTotal_Input.text = costoTotal.ToString("N0", esCL);
        sugerido_Input.text = sugerido.ToString("N0", esCL);
    }

    public void AgregarNavegacion()
    {
        // The order added here is the Tab order within the row, and each row that registers
        // appends its inputs after those of earlier rows.
        Handler.navigation.campos.AddRange(new[] { fletePorcentaje_Input, fleteValor_Input, leyRepPorcentaje_Input, leyRepValor_Input,
                                                   creditoPorcentaje_Input, variacionPorcentaje_Input, margen_Input, precioFinal_Input });
    }

    private void Escribir(TMP_InputField input, decimal valor, string formato)
    {
        input.text = valor.ToString(formato, esCL);
        AutoCalcularValor();
    }

    private static decimal Leer(string texto)
    {
        // NumberStyles.Number accepts a sign, thousands separators and a decimal comma; empty or
        // non-numeric text gives 0.
        return decimal.TryParse(texto, NumberStyles.Number, esCL, out decimal valor) ? valor : 0;
    }
}
