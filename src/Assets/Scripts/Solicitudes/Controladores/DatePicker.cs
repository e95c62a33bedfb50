using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class DatePicker : MonoBehaviour
{
    public TMP_InputField Fecha_Input;
    private const string Formato = "dd-MM-yyyy";
    /// <summary>
    /// Today is the fallback until a valid date is set or read.
    /// </summary>
    private DateTime fechaSeleccionada = DateTime.Today;

    public void SetDate(DateTime fecha)
    {
        fechaSeleccionada = fecha;
        // Invariant culture writes exactly the text that GetSelectedDate parses back, whatever the
        // device's culture.
        Fecha_Input.text = fecha.ToString(Formato, CultureInfo.InvariantCulture);
    }

    // Lee lo que está escrito, así la fecha que el usuario teclea es la que se usa;
    // lo que no se lee como fecha vuelve a la última fecha válida.
    public DateTime GetSelectedDate()
    {
        if (DateTime.TryParseExact(Fecha_Input.text, Formato, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fecha))
            fechaSeleccionada = fecha;
        else
            SetDate(fechaSeleccionada);
        return fechaSeleccionada;
    }
}
