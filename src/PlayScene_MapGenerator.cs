using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

/// <summary>
/// Sits on a stage's map prefab and builds the map from the stage data: a grid of
/// m_iMapWidthSellSzie by m_iMapHeightSellSize cells in m_pMap's tilemaps, entered from
/// m_ePrevEdgePos and left through m_eNextEdgePos. Layer 0 is the ground, layer 1 the wall round
/// the grid, open in the middle of the entry and exit edges, and layer 2 the obstacles, one block
/// for each of the stage's map pieces.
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
    /// Tile ids of the maps' tileset: ground that is walked on, and a wall that collides.
    /// </summary>
    const uint                                                  GROUND_TILE = 0;
    const uint                                                  WALL_TILE   = 1;

    /// <summary>
    /// Side of a map piece's block in cells.
    /// </summary>
    const int                                                   PIECE_SIZE  = 2;

    /// <summary>
    /// The map's tilemap layers; PlayScene_Controller tests Tilemaps[0] to [2] for colliders.
    /// </summary>
    public TilemapGroup                                         m_pMap;

    /// <summary>
    /// The entry and exit tiles, put at the edges under the map's Object node by Init.
    /// </summary>
    [HideInInspector]
    public GameObject                                           m_pStartTile;
    [HideInInspector]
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
    /// directions are set before it is called. isGenerate false keeps the layers' tiles and only
    /// puts the start and end tiles.
    /// </summary>
    public void Init(StageManager.StageData stageData, int stageNum, bool isGenerate)
    {
        m_iMapWidthSellSzie     = stageData.m_iSizeX;
        m_iMapHeightSellSize    = stageData.m_iSizeY;

        if (isGenerate)
        {
            Tileset tileset = new Tileset();
            tileset.Tiles.Add(new Tile());
            tileset.Tiles.Add(new Tile());
            tileset.Tiles[(int)WALL_TILE].collData.type = eTileCollider.Full;

            for (int i = m_pMap.Tilemaps.Count; i < 3; ++i)
            {
                GameObject layer = new GameObject("Layer" + i);
                layer.transform.SetParent(m_pMap.transform, false);
                layer.AddComponent<STETilemap>();
            }

            for (int i = 0; i < 3; ++i)
            {
                m_pMap.Tilemaps[i].Tileset = tileset;
            }

            // Ground on the grid and on the ring round it; the ring is wall but at the openings.
            for (int x = -1; x <= m_iMapWidthSellSzie; ++x)
            {
                for (int y = -1; y <= m_iMapHeightSellSize; ++y)
                {
                    m_pMap.Tilemaps[0].SetTileData(x, y, GROUND_TILE);

                    bool isRing = x == -1 || y == -1 || x == m_iMapWidthSellSzie || y == m_iMapHeightSellSize;
                    if (isRing && !IsOpening(x, y, m_ePrevEdgePos) && !IsOpening(x, y, m_eNextEdgePos))
                    {
                        m_pMap.Tilemaps[1].SetTileData(x, y, WALL_TILE);
                    }
                }
            }

            // The pieces stay off the middle row and column, so the way from the entry to the exit
            // is always open.
            for (int i = 0; i < stageData.m_aMapPieces.Length; ++i)
            {
                int iX = Random.Range(0, m_iMapWidthSellSzie - PIECE_SIZE + 1);
                int iY = Random.Range(0, m_iMapHeightSellSize - PIECE_SIZE + 1);

                for (int x = iX; x < iX + PIECE_SIZE; ++x)
                {
                    for (int y = iY; y < iY + PIECE_SIZE; ++y)
                    {
                        if (x != m_iMapWidthSellSzie / 2 && y != m_iMapHeightSellSize / 2)
                        {
                            m_pMap.Tilemaps[2].SetTileData(x, y, WALL_TILE);
                        }
                    }
                }
            }
        }

        Transform pObject = transform.Find("Object");

        if (m_pStartTile == null)
        {
            m_pStartTile = CreateTile("StartTile", "PrevPos", pObject);
        }
        m_pStartTile.transform.position = GetEdgePos(m_ePrevEdgePos);

        if (m_pEndTile == null)
        {
            m_pEndTile = CreateTile("EndTile", "NextPos", pObject).AddComponent<EndTileObj>();
        }
        m_pEndTile.transform.position = GetEdgePos(m_eNextEdgePos);
        // A map without an exit (the tutorial's) has no door.
        m_pEndTile.gameObject.SetActive(m_eNextEdgePos != Direction.None);
    }

    /// <summary>
    /// A tile the player steps onto: a trigger of one cell with a PassTileObj, tagged.
    /// </summary>
    GameObject CreateTile(string name, string tag, Transform parent)
    {
        GameObject tile = new GameObject(name);
        tile.transform.SetParent(parent, false);
        tile.tag = tag;
        tile.AddComponent<BoxCollider2D>().isTrigger = true;
        tile.AddComponent<PassTileObj>();
        return tile;
    }

    /// <summary>
    /// True for the ring cell in the middle of the edge (the one GetStartPos and GetEndPos use).
    /// </summary>
    bool IsOpening(int x, int y, Direction edge)
    {
        if (edge == Direction.Top)
        {
            return x == m_iMapWidthSellSzie / 2 && y == m_iMapHeightSellSize;
        }
        if (edge == Direction.Bottom)
        {
            return x == m_iMapWidthSellSzie / 2 && y == -1;
        }
        if (edge == Direction.Left)
        {
            return x == -1 && y == m_iMapHeightSellSize / 2;
        }
        if (edge == Direction.Right)
        {
            return x == m_iMapWidthSellSzie && y == m_iMapHeightSellSize / 2;
        }
        return false;
    }

    /// <summary>
    /// The centre of the edge's opening cell.
    /// </summary>
    Vector3 GetEdgePos(Direction edge)
    {
        int iX = m_iMapWidthSellSzie / 2;
        int iY = m_iMapHeightSellSize / 2;

        if (edge == Direction.Top)
        {
            iY = m_iMapHeightSellSize;
        }
        else if (edge == Direction.Bottom)
        {
            iY = -1;
        }
        else if (edge == Direction.Left)
        {
            iX = -1;
        }
        else if (edge == Direction.Right)
        {
            iX = m_iMapWidthSellSzie;
        }

        float fX = (iX + 0.5f) * m_pMap.Tilemaps[0].CellSize.x;
        float fY = (iY + 0.5f) * m_pMap.Tilemaps[0].CellSize.y;
        return new Vector3(fX, fY, fY * 0.1f);
    }
}
