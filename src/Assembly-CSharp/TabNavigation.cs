/*
 * On each Tab press, moves focus from the focused registered field to the next one, wrapping from
 * last to first; destroyed fields are dropped first, and nothing happens when no field is focused.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TabNavigation : MonoBehaviour
{
    public List<TMP_InputField> campos = new List<TMP_InputField>();

    private void Update()
    {
        campos.RemoveAll(c => c == null);
        if (!Input.GetKeyDown(KeyCode.Tab)) return;

        int actual = campos.FindIndex(c => c.isFocused);
        if (actual >= 0)
        {
            campos[(actual + 1) % campos.Count].ActivateInputField();
        }
    }
}
