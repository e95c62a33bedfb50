/*
 * Shows a category name in a text field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelCategoria : MonoBehaviour
{
    public TMP_Text Nombre;

    public void SetText(string _text)
    {
        Nombre.text = _text;
    }

}
