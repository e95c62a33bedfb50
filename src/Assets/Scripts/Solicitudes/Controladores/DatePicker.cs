using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class DatePicker : MonoBehaviour
{
    public TMP_InputField Fecha_Input;
    private const string Formato = "dd-MM-yyyy";

    public void SetDate(DateTime fecha)
    {
        Fecha_Input.text = fecha.ToString(Formato, CultureInfo.InvariantCulture);
    }

    // Lee lo que está escrito, así la fecha que el usuario teclea es la que se usa.
    public DateTime GetSelectedDate()
    {
        return DateTime.ParseExact(Fecha_Input.text, Formato, CultureInfo.InvariantCulture);
    }
}
