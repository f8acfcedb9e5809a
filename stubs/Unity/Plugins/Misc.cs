// Stand-ins for the smaller plug-ins; nothing is drawn, each holds the values the code sets and
// reads:
// - tk2d (tk2dUIProgressBar): a progress bar keeps its Value, clamped to 0..1.
// - Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a TilemapGroup's Tilemaps are the
//   STETilemap layers among its children; an STETilemap is a grid of cells with a cell size, each
//   cell holding a tile data word (Tileset.k_TileData_Empty when nothing is there) whose low 16
//   bits are a tile id in the layer's Tileset; a tile says whether it collides.
// - 2D Dynamic Lights (DynamicLight2D.DynamicLight): a light keeps its LightRadius.
// - Resources2DDL (2DDL's resources) and GameDataEditor (Game Data Editor): the game's files only
//   import these namespaces and use nothing from them, so each holds one empty placeholder type
//   for the `using` to compile.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A tk2d progress bar: keeps its value.</summary>
public class tk2dUIProgressBar : MonoBehaviour
{
    float m_fValue;

    /// <summary>The filled part, 0 to 1 (values outside are clamped).</summary>
    public float Value { get { return m_fValue; } set { m_fValue = Mathf.Clamp01(value); } }
}

namespace DynamicLight2D
{
    /// <summary>A 2D light: keeps its radius (3, the game's normal sight, until the code sets one).</summary>
    public class DynamicLight : MonoBehaviour
    {
        float m_fLightRadius = 3f;
        public float LightRadius { get { return m_fLightRadius; } set { m_fLightRadius = value; } }
    }
}

namespace Resources2DDL
{
    /// <summary>Placeholder: the game's files import Resources2DDL but use none of its types.</summary>
    public static class Resources2DDLPlaceholder { }
}

namespace GameDataEditor
{
    /// <summary>Placeholder: the game's files import GameDataEditor but use none of its types.</summary>
    public static class GameDataEditorPlaceholder { }
}

namespace CreativeSpore.SuperTilemapEditor
{
    public enum eTileCollider { None, Full, Polygon }

    /// <summary>How a tile collides.</summary>
    public struct TileColliderData
    {
        public eTileCollider type;
    }

    /// <summary>One tile of a tileset.</summary>
    public class Tile
    {
        public TileColliderData collData;
    }

    /// <summary>The tiles a tilemap's cells refer to by id (their index in Tiles).</summary>
    public class Tileset
    {
        /// <summary>The tile data of an empty cell.</summary>
        public const uint k_TileData_Empty = 0xFFFFFFFF;
        /// <summary>The bits of a tile data word that hold the tile id.</summary>
        public const uint k_TileDataMask_TileId = 0x0000FFFF;

        public List<Tile> Tiles = new List<Tile>();

        /// <summary>The tile with this id, or null.</summary>
        public Tile GetTile(int tileId) { return tileId >= 0 && tileId < Tiles.Count ? Tiles[tileId] : null; }
    }

    /// <summary>A layer of cells; the grid grows to take any cell that is set, negative ones too.</summary>
    public class STETilemap : MonoBehaviour
    {
        /// <summary>The tiles the cells' ids refer to.</summary>
        public Tileset Tileset;

        Vector2 m_vCellSize = Vector2.one;
        // The cells from (m_iMinX, m_iMinY), m_iWidth by m_iHeight, row by row (arrays, so that a
        // clone gets its own).
        int m_iMinX, m_iMinY, m_iWidth, m_iHeight;
        uint[] m_aTileData = new uint[0];

        /// <summary>The size of a cell in local units; cell (x, y) starts at (x * CellSize.x, y * CellSize.y).</summary>
        public Vector2 CellSize { get { return m_vCellSize; } set { m_vCellSize = value; } }

        /// <summary>The cell's tile data word; Tileset.k_TileData_Empty for an empty cell or one outside the grid.</summary>
        public uint GetTileData(int gridX, int gridY)
        {
            int i = Index(gridX, gridY);
            return i < 0 ? Tileset.k_TileData_Empty : m_aTileData[i];
        }

        /// <summary>Sets the cell's tile data word (its low 16 bits are the tile id), growing the grid to reach it.</summary>
        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            if (Index(gridX, gridY) < 0)
            {
                if (tileData == Tileset.k_TileData_Empty) return;
                Grow(gridX, gridY);
            }
            m_aTileData[Index(gridX, gridY)] = tileData;
        }

        /// <summary>The Tileset's tile that the cell refers to; null for an empty cell, or when the Tileset has no such tile.</summary>
        public Tile GetTile(int gridX, int gridY)
        {
            uint data = GetTileData(gridX, gridY);
            if (data == Tileset.k_TileData_Empty || Tileset == null) return null;
            return Tileset.GetTile((int)(data & Tileset.k_TileDataMask_TileId));
        }

        int Index(int gridX, int gridY)
        {
            int x = gridX - m_iMinX, y = gridY - m_iMinY;
            return x < 0 || y < 0 || x >= m_iWidth || y >= m_iHeight ? -1 : y * m_iWidth + x;
        }

        void Grow(int gridX, int gridY)
        {
            int minX = m_iWidth == 0 ? gridX : Math.Min(m_iMinX, gridX);
            int minY = m_iHeight == 0 ? gridY : Math.Min(m_iMinY, gridY);
            int maxX = m_iWidth == 0 ? gridX : Math.Max(m_iMinX + m_iWidth - 1, gridX);
            int maxY = m_iHeight == 0 ? gridY : Math.Max(m_iMinY + m_iHeight - 1, gridY);
            int width = maxX - minX + 1, height = maxY - minY + 1;
            uint[] data = new uint[width * height];
            for (int i = 0; i < data.Length; i++) data[i] = Tileset.k_TileData_Empty;
            for (int y = 0; y < m_iHeight; y++)
                for (int x = 0; x < m_iWidth; x++)
                    data[(y + m_iMinY - minY) * width + (x + m_iMinX - minX)] = m_aTileData[y * m_iWidth + x];
            m_iMinX = minX; m_iMinY = minY; m_iWidth = width; m_iHeight = height;
            m_aTileData = data;
        }
    }

    /// <summary>A group of tilemap layers: the STETilemaps among its children, in hierarchy order.</summary>
    public class TilemapGroup : MonoBehaviour
    {
        public List<STETilemap> Tilemaps
        {
            get
            {
                List<STETilemap> list = new List<STETilemap>();
                foreach (Transform child in transform)
                    list.AddRange(child.GetComponentsInChildren<STETilemap>(true));
                return list;
            }
        }
    }
}
