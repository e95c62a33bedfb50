/*
 * Reads its input field's text unchanged through GetValue.
 */
using TMPro;
using UnityEngine;

public class Campo : MonoBehaviour
{
    public TMP_InputField Valor_Input;

    public string GetValue()
    {
        return Valor_Input.text;
    }
}
