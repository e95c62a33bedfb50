/*
 * A list row of five text cells and a background image, which also stores an id passed to SetId.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FilaServicoOperador : MonoBehaviour
{
    public TMP_Text Numero;
    public TMP_Text Nombre;
    public TMP_Text Estado;
    public TMP_Text Valor;
    public TMP_Text Fecha;
    public Image Background;
    private int idOT;

    public void SetId(int id)
    {
        idOT = id;
    }
}
