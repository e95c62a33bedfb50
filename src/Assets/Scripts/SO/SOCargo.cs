/*
 * A ScriptableObject asset holding a single public, serialized string field.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SOCargo", menuName = "SO/SOCargo")]
public class SOCargo : ScriptableObject
{
    #region MetodosPublicos

    [SerializeField] public string Cargo;
    #endregion
}
