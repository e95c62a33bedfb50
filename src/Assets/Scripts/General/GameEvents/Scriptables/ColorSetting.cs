/*
 * Asset holding a single Color, created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SO", menuName = "Scriptable SO/SOColor")]
public class ColorSetting : ScriptableObject
{
    public Color color;
}
