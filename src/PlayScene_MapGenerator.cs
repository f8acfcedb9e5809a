using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

/// <summary>
/// Sits on a stage's map prefab and builds the map from the stage data: a grid of
/// m_iMapWidthSellSzie by m_iMapHeightSellSize cells in m_pMap's tilemaps, entered from
/// m_ePrevEdgePos and left through m_eNextEdgePos.
/// </summary>
public class PlayScene_MapGenerator : MonoBehaviour
{
    public enum Direction
    {
        Top,
        Bottom,
        Left,
        Right,
        None
    }

    /// <summary>
    /// Tile data of an empty cell, as STETilemap.GetTileData answers it.
    /// </summary>
    public const uint                                           EMPTY_BLOCK = Tileset.k_TileData_Empty;

    /// <summary>
    /// The map's tilemap layers; PlayScene_Controller tests Tilemaps[0] to [2] for colliders.
    /// </summary>
    public TilemapGroup                                         m_pMap;

    public GameObject                                           m_pStartTile;
    public EndTileObj                                           m_pEndTile;

    [HideInInspector]
    public Direction                                            m_ePrevEdgePos;
    [HideInInspector]
    public Direction                                            m_eNextEdgePos;

    [HideInInspector]
    public int                                                  m_iMapWidthSellSzie;
    [HideInInspector]
    public int                                                  m_iMapHeightSellSize;

    /// <summary>
    /// Builds the map of the given stage, stageNum being its 1-based place in the run. The edge
    /// directions are set before it is called.
    /// </summary>
    public void Init(StageManager.StageData stageData, int stageNum, bool isGenerate)
    {
        throw new System.NotImplementedException();
    }
}
