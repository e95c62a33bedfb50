/*
 * A ScriptableObject asset holding one serialized string, read and replaced through GetString and
 * SetString.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "SOString ", menuName = "SO/String ")]
public class SOString : ScriptableObject
{
    [SerializeField] private string soString;
    public void SetString(string cad)
    {
        soString = cad;
    }
    public string GetString()
    {
        return soString;
    }
}
