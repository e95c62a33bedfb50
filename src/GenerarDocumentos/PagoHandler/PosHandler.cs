using UnityEngine;
using UnityEngine.UI;

public class PosHandler : MonoBehaviour
{
    /// <summary>
    /// Must be assigned; left empty, every Afecto call throws.
    /// </summary>
    public Toggle Afecto_Toggle;

    // Venta afecta (con IVA) o exenta
    public bool Afecto()
    {
        return Afecto_Toggle.isOn;
    }
}
