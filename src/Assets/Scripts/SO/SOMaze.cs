/*
 * A ScriptableObject holding maze layout data: grid size and center, entry, start position, exits
 * and boss cells as grid coordinates, plus maps and lists of tiles keyed by Vector2Int.
 */
using UnityEngine;

using System.Collections.Generic;
[System.Serializable]
[CreateAssetMenu(fileName = "SOMaze", menuName = "SO/SOMaze")]
public class SOMaze: ScriptableObject
{
    #region ParametrosLaberinto

    // Variables generales del Maze
    public int centerX;
    public int centerY;

    [SerializeField]
    public int mapSizeX = 17;

    [SerializeField]
    public int mapSizeY = 17;

    public Vector2Int entry;
    // Para definir la posición inicial del jugador y enemigos.
    public Vector2Int initialPosition;

    [SerializeField]
    public Dictionary<Vector2Int, int> Tiles = new Dictionary<Vector2Int, int>();
    public List<Vector2Int> EnemyTiles = new List<Vector2Int>();
    public List<Vector2Int> perimeterPositions = new List<Vector2Int>();
    public List<Vector2Int> interiorTiles = new List<Vector2Int>(); // Opcional: Puede ser útil para otro análisis.
    public Dictionary<Vector2Int, List<Vector2Int>> tileNeighbors = new Dictionary<Vector2Int, List<Vector2Int>>();
    public Vector2Int exit1;
    public Vector2Int exit2;
    public Vector2Int Boss1;
    public Vector2Int Boss2;
    #endregion

}
