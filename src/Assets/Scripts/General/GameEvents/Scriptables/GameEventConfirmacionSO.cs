/*
 * Stores confirm and cancel callbacks for a confirmation prompt; Raise replaces the stored pair
 * and calls neither.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Eventos/Modal Confirmacion")]
public class GameEventConfirmacionSO : ScriptableObject
{
    public UnityAction OnConfirm;
    public UnityAction OnCancel;

    public void Raise(UnityAction confirmar, UnityAction cancelar)
    {
        OnConfirm = confirmar;
        OnCancel = cancelar;
    }
}
