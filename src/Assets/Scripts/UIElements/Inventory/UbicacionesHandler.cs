using System.Linq;
using TMPro;
using UnityEngine;

public class UbicacionesHandler : MonoBehaviour
{
    public TMP_Text Ubicaciones_Text;

    // Una línea por ubicación de la sucursal actual: su nombre y la cantidad total.
    public void ActualizarStock()
    {
        DataManager dm = DataManager.Instance;
        var lineas = dm.stockProductos
            .Where(s => s.IdSucursal == dm.sucursalActual.id)
            .GroupBy(s => s.IdUbicacionStock)
            .Select(g => dm.ObtenerNombreUbicacionPorId(g.Key) + " : " + g.Sum(s => s.Cantidad));
        Ubicaciones_Text.text = string.Join("\n", lineas);
    }
}
