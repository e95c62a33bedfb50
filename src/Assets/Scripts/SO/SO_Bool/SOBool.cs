/*
 * A ScriptableObject asset holding one public, serialized bool that can be read through Value
 * directly or through GetState.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "SOBool", menuName = "SO/Bool")]
public class SOBool : ScriptableObject
{

    [SerializeField] public bool Value;

    #region MetodosPublicos
    public void SetBool(bool _bool)
    {
        Value = _bool;
    }

    public bool GetState()
    {
        return Value;
    }
    #endregion


}
