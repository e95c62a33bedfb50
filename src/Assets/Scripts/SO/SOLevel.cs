/*
 * A ScriptableObject bundling a maze data asset with a list of enemy GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "SOLevel", menuName = "SO/SOLevel")]
public class SOLevel : ScriptableObject
{
    public SOMaze MazeData;
    public List<GameObject> Enemies;
}
