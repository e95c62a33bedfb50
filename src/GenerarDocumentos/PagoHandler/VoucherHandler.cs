/*
 * Stores a document type id, 2 unless set otherwise, and returns it on request.
 */
using UnityEngine;

public class VoucherHandler : MonoBehaviour
{
    // 1 factura electrónica, 2 boleta
    public int idTipoDocumento = 2;

    public int GetTipoDocumento()
    {
        return idTipoDocumento;
    }
}
