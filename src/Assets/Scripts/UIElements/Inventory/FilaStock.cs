/*
 * A stock list row of nine text cells and a background image, which also stores an id passed to
 * SetId.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FilaStock : MonoBehaviour
{
    public TMP_Text Numero;
    public TMP_Text Plaza;
    public TMP_Text Sucursal;
    public TMP_Text NombreUbicacion;
    public TMP_Text DescripcionProducto;
    public TMP_Text CodIntProducto;
    public TMP_Text Cantidad;
    public TMP_Text CantidadCritica;
    public TMP_Text FechaModificacion;
    public Image Background;
    private int idStock;

    public void SetId(int id)
    {
        idStock = id;
    }
}
