/*
 * Describes the grid cells of the game map. GameCellBase holds the shown data index and the status
 * shared by every cell kind, and GameMapCell adds a fixed row and column. Map cells move between
 * Empty and Preset through ResetMapCell and Preset, and Clone copies a cell.
 */
using System;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// 地图单元格
    /// </summary>
    [Serializable]
    public class GameCellBase
    {
        /// <summary>
        /// 展示DataIndex
        /// </summary>
        public int ShowDataIndex { get; set; }

        /// <summary>
        /// 当前状态
        /// </summary>
        public GameCellStatus CurStatus { get; set; }
    }

    /// <summary>
    /// 地图单元格
    /// </summary>
    public class GameMapCell : GameCellBase
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int RowIndex { get; private set; }

        /// <summary>
        /// 列索引
        /// </summary>
        public int ColIndex { get; private set; }

        /// <summary>
        /// Leaves both indices at 0 and the status at its default value, unlike the other
        /// constructor, which sets Empty.
        /// </summary>
        public GameMapCell() { }

        public GameMapCell(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            CurStatus = GameCellStatus.Empty;
        }

        /// <summary>
        /// 新建
        /// </summary>
        public GameMapCell Clone()
        {
            // Copies position, status and shown index into a new cell, so changes to the clone do
            // not touch this one.
            return new GameMapCell(RowIndex, ColIndex)
            {
                CurStatus = CurStatus,
                ShowDataIndex = ShowDataIndex
            };
        }

        /// <summary>
        /// 重置地图格子
        /// </summary>
        public void ResetMapCell()
        {
            CurStatus = GameCellStatus.Empty;
            ShowDataIndex = 0;
        }

        /// <summary>
        /// 预设一个数据
        /// </summary>
        public void Preset(int showData)
        {
            CurStatus = GameCellStatus.Preset;
            ShowDataIndex = showData;
        }

    }
}
