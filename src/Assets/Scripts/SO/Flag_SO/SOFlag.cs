/*
 * A ScriptableObject pairing a serialized bool condition with an int Id, read and written through
 * plain getters and setters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Flag",menuName = "SO/Flag")]

public class SOFlag : ScriptableObject
{
    [SerializeField] private bool isTrue;
    [SerializeField] private int Id;

    public void SetCondition(bool value)
    {
        isTrue = value;
    }
    public bool GetCondition()
    {
        return isTrue;
    }
    public void SetId(int value)
    {
        Id = value;
    }
    public int GetId()
    {
        return Id;
    }
}
