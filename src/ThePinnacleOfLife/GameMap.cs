/*
 * Holds the rectangular grid of cells for the merge board and answers questions about it: lookups,
 * emptiness, the highest level of a type, and whether a cell can merge with its neighbours. The
 * grid is built once in the constructor as jagged row arrays; after ClearCacheDatas, FindCell
 * returns null, and the scanning methods, which index the grid directly, need it intact. Merging
 * flows CheckCanMerge to MakeMergeList to FindSameCells, a flood fill over four-way neighbours of
 * equal type and level that repeats one level higher while the chain keeps growing.
 * CreateEnsureMergeCells fills the two paired-card ids from config, and RedirectMateCells compares
 * against those ids, so they only mean something after it has run on this instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class GameMap
    {
        /// <summary>
        /// Indexed [row][col]; each row is its own array of ColsCount cells.
        /// </summary>
        private GameMapCell[][] mMapCells;
        private readonly int mMapRowsCount;
        private readonly int mMapColsCount;
        /// <summary>
        /// Resource ids of the two paired cards, read from config by CreateEnsureMergeCells and
        /// used by RedirectMateCells to locate the cards again.
        /// </summary>
        private int firstLoveId = 0;
        private int oppositeSexId = 0;

        public int RowsCount => mMapRowsCount;
        public int ColsCount => mMapColsCount;

        /// <summary>
        /// The two cells holding the paired cards; null until CreateEnsureMergeCells or
        /// RedirectMateCells sets them.
        /// </summary>
        public GameMapCell FirstLoveCell { get; private set; }
        public GameMapCell OppositeSexCell { get; private set; }

        public GameMap(int rowsCount, int colsCount)
        {
            mMapRowsCount = rowsCount;
            mMapColsCount = colsCount;

            FirstLoveCell = null;
            OppositeSexCell = null;

            // Every cell is created and reset up front, so any in-range lookup returns a cell
            // while the grid exists.
            mMapCells = new GameMapCell[RowsCount][];
            for (var rowIndex = 0; rowIndex < mMapRowsCount; rowIndex++)
            {
                mMapCells[rowIndex] = new GameMapCell[mMapColsCount];
                for (var colIndex = 0; colIndex < mMapColsCount; colIndex++)
                {
                    mMapCells[rowIndex][colIndex] = new GameMapCell(rowIndex, colIndex);
                    mMapCells[rowIndex][colIndex].ResetMapCell();
                }
            }
        }

        /// <summary>
        /// Returns null both after ClearCacheDatas and for out-of-range indexes, so callers handle
        /// both cases with one check.
        /// </summary>
        public GameMapCell FindCell(int rowIndex, int colIndex)
        {
            if (mMapCells == null)
            {
                return null;
            }

            if (false == IsValidIndex(rowIndex, colIndex))
            {
                return null;
            }

            return mMapCells[rowIndex][colIndex];
        }

        /// <summary>
        /// Compares by reference: when the merged cell is one of the paired cells, the other one is
        /// emptied (status Empty, data index 0); any other cell leaves both untouched.
        /// </summary>
        public void ResetMateCells(GameMapCell mergedCell)
        {
            if (FirstLoveCell == mergedCell)
            {
                OppositeSexCell.CurStatus = GameCellStatus.Empty;
                OppositeSexCell.ShowDataIndex = 0;
                return;
            }

            if (OppositeSexCell == mergedCell)
            {
                FirstLoveCell.CurStatus = GameCellStatus.Empty;
                FirstLoveCell.ShowDataIndex = 0;
                return;
            }
        }

        /// <summary>
        /// Drops each row array and then the grid itself; afterwards only FindCell and the merge
        /// checks built on it still run, and they return null or false.
        /// </summary>
        public void ClearCacheDatas()
        {
            for (var rowIndex = 0; rowIndex < mMapRowsCount; rowIndex++)
            {
                mMapCells[rowIndex] = null;
            }

            mMapCells = null;
        }

        /// <summary>
        /// 检查某多元素是否可以进行合并操作
        /// </summary>
        /// <param name="rowIndex">检查元素所在的行索引</param>
        /// <param name="colIndex">检查元素所在的列索引</param>
        /// <param name="mergeCellList">输出所有可以进行合并操作的元素列表</param>
        /// <returns>是否可以进行合并</returns>
        public bool CheckCanMerge(int rowIndex, int colIndex, ref List<GameMapCell> mergeCellList)
        {
            if (mergeCellList == null)
            {
                return false;
            }

            // Cleared first so that early false returns hand back an empty list; the merge
            // branches below replace the caller's list through ref instead of filling it.
            mergeCellList.Clear();

            var mapCell = FindCell(rowIndex, colIndex);
            if (mapCell == null)
            {
                return false;
            }

            // The cell's data index selects a resource row, whose Type selects a type row, whose
            // Function is the merge rule.
            var typeData = ConfigTypeRescs.GetData(mapCell.ShowDataIndex);
            if (typeData == null)
            {
                return false;
            }

            var mergeTypeData = ConfigTypes.GetData(typeData.Type);
            if (mergeTypeData == null)
            {
                return false;
            }

            var mergeType = (MergeType)mergeTypeData.Function;
            // These rules never merge, so the search is skipped.
            if (mergeType == MergeType.None || mergeType == MergeType.Recycle || mergeType == MergeType.NoneMerge)
            {
                return false;
            }

            var canMerge = false;

            if (mergeType == MergeType.BaseMerge)
            {
                var mergeList = new List<GameMapCell>();
                // Collects the cascading run of matching cells including the clicked one; three or
                // more make a merge, e.g. the clicked cell plus two matching neighbours gives
                // Count 3 and true.
                MakeMergeList(mapCell.RowIndex, mapCell.ColIndex, typeData.Type, typeData.LvID, ref mergeList);

                canMerge = mergeList.Count >= 3;
                mergeCellList = mergeList;
            }
            else if (mergeType == MergeType.EnsureMerge || mergeType == MergeType.AllMerge)
            {
                // Each of the four neighbours whose type is in the Merge list starts its own
                // chain, built from the clicked cell with that neighbour's type and level and
                // keyed by direction 1 to 4.
                var mergeTypeList = mergeTypeData.Merge;
                var mergeDic = new Dictionary<int, List<GameMapCell>>();

                for (var i = 1; i <= 4; i++)
                {
                    CheckNeibourCell(rowIndex, colIndex, mergeTypeList, mergeDic, i);
                }

                if (mergeDic.Count > 0)
                {
                    // The chain with the highest summed Score wins, counting the clicked cell's
                    // score too; strict > keeps the first one enumerated on ties. E.g. chains
                    // scoring 30 and 45 pick the 45 one, which still needs at least three cells.
                    var mergeDicIndex = -1;
                    var maxScore = long.MinValue;

                    foreach (KeyValuePair<int, List<GameMapCell>> keyValuePair in mergeDic)
                    {
                        var sumScore = 0L;
                        for (var i = 0; i < keyValuePair.Value.Count; i++)
                        {
                            var data = ConfigTypeRescs.GetData(keyValuePair.Value[i].ShowDataIndex);
                            sumScore = sumScore + data.Score;
                        }

                        if (sumScore > maxScore)
                        {
                            mergeDicIndex = keyValuePair.Key;
                            maxScore = sumScore;
                        }
                    }

                    canMerge = mergeDic[mergeDicIndex].Count >= 3;
                    mergeCellList = mergeDic[mergeDicIndex];
                }
                else
                {
                    canMerge = false;
                }
            }

            return canMerge;
        }

        /// <summary>
        /// Both indexes are zero-based and the upper bounds are exclusive.
        /// </summary>
        private bool IsValidIndex(int rowIndex, int colIndex)
        {
            return rowIndex >= 0 && rowIndex < mMapRowsCount && colIndex >= 0 && colIndex < mMapColsCount;
        }

        /// <summary>
        /// 创建必合并的对应物品
        /// </summary>
        public void CreateEnsureMergeCells()
        {
            // Scans every resource row; if several rows have the Love or OppositeSex type, the
            // last one visited overwrites the earlier id.
            ConfigTypeRescs.ForeachConfig((ConfigTypeRescData configTypeRescData) =>
            {
                if (configTypeRescData.Type == (int)CardType.Love)
                {
                    firstLoveId = configTypeRescData.RescID;
                }

                if (configTypeRescData.Type == (int)CardType.OppositeSex)
                {
                    oppositeSexId = configTypeRescData.RescID;
                }

                return true;
            });
            // The second row mirrors the first, e.g. with 6 rows row1 = 1 gives row2 = 4; the
            // columns are 1 and ColsCount - 2 in random order, one column in from opposite edges.
            // Random.Range with ints excludes its upper bound, so row1 stays in range.
            var row1 = Random.Range(0, RowsCount);
            var row2 = RowsCount - row1 - 1;
            var colList = new List<int> { 1, ColsCount - 2 };
            var colIndex1 = colList[Random.Range(0, colList.Count)];
            colList.Remove(colIndex1);
            var colIndex2 = colList[0];

            // Both target cells are overwritten whatever they held before.
            FirstLoveCell = mMapCells[row1][colIndex1];
            FirstLoveCell.CurStatus = GameCellStatus.Placed;
            FirstLoveCell.ShowDataIndex = firstLoveId;

            OppositeSexCell = mMapCells[row2][colIndex2];
            OppositeSexCell.CurStatus = GameCellStatus.Placed;
            OppositeSexCell.ShowDataIndex = oppositeSexId;
        }

        /// <summary>
        /// 校对异性对应元素单元缓存，为读档作准备
        /// </summary>
        public void RedirectMateCells()
        {
            // Later matches overwrite earlier ones, so with duplicates the last match in row-major
            // order is kept; if nothing matches, the previous references stay.
            for (var i = 0; i < RowsCount; i++)
            {
                for (var j = 0; j < ColsCount; j++)
                {
                    if (mMapCells[i][j].ShowDataIndex == firstLoveId)
                    {
                        FirstLoveCell = mMapCells[i][j];
                    }
                    else if (mMapCells[i][j].ShowDataIndex == oppositeSexId)
                    {
                        OppositeSexCell = mMapCells[i][j];
                    }
                }
            }
        }

        /// <summary>
        /// Builds a cascading chain: first the cells connected to the start cell at its own type
        /// and level, then, while each round adds at least two cells and the next level is not the
        /// maximum, the cells connected at one level higher, as if the merged start cell had been
        /// upgraded. E.g. a level-1 start with two level-1 neighbours and one level-2 neighbour:
        /// round one adds 2, round two adds 1, that lone cell is dropped, and the list ends as the
        /// two neighbours plus the start.
        /// </summary>
        private void MakeMergeList(int rowIndex, int colIndex, int checkType, int checkLevel, ref List<GameMapCell> mergeList)
        {
            var mergeListCount = 0;
            var mapCell = FindCell(rowIndex, colIndex);
            if (mapCell == null)
            {
                return;
            }

            do
            {
                // Count before this round; the difference afterwards is how many matching cells
                // the round found, excluding the start cell.
                mergeListCount = mergeList.Count;

                // A chain already at the top level cannot be upgraded, so nothing is gathered and
                // the list ends as just the start cell.
                if (ConfigTypeRescs.IsMaxLevel(checkType, checkLevel))
                {
                    break;
                }

                FindSameCells(rowIndex, colIndex, checkType, checkLevel, ref mergeList);

                // Removed so that the next round's FindSameCells, which skips listed cells, can
                // start from it again.
                mergeList.Remove(mapCell);

                checkLevel = checkLevel + 1;
            } while (mergeList.Count - mergeListCount >= 2 && false == ConfigTypeRescs.IsMaxLevel(checkType, checkLevel));

            // A round that found a single cell is not enough for a merge at that level, so that
            // cell is dropped; a round that found none leaves nothing to drop.
            if (mergeList.Count - mergeListCount == 1)
            {
                mergeList.RemoveAt(mergeList.Count - 1);
            }

            // The start cell is appended once, at the end.
            if (false == mergeList.Contains(mapCell))
            {
                mergeList.Add(mapCell);
            }
        }

        /// <summary>
        /// Depth-first flood fill over the four orthogonal neighbours. The start cell is added
        /// without checking its own type or level, and each neighbour is visited only if
        /// CheckCellMerge accepts it; the Contains check stops revisits, so each cell enters at
        /// most once.
        /// </summary>
        private void FindSameCells(int rowIndex, int colIndex, int typeIndex, int level, ref List<GameMapCell> mapCells)
        {
            var mapCell = FindCell(rowIndex, colIndex);
            if (mapCell == null)
            {
                return;
            }

            if (mapCells.Contains(mapCell))
            {
                return;
            }

            mapCells.Add(mapCell);

            if (IsValidIndex(rowIndex - 1, colIndex))
            {
                var checkCell = FindCell(rowIndex - 1, colIndex);
                if (CheckCellMerge(checkCell, typeIndex, level))
                {
                    FindSameCells(rowIndex - 1, colIndex, typeIndex, level, ref mapCells);
                }
            }

            if (IsValidIndex(rowIndex + 1, colIndex))
            {
                var checkCell = FindCell(rowIndex + 1, colIndex);
                if (CheckCellMerge(checkCell, typeIndex, level))
                {
                    FindSameCells(rowIndex + 1, colIndex, typeIndex, level, ref mapCells);
                }
            }

            if (IsValidIndex(rowIndex, colIndex - 1))
            {
                var checkCell = FindCell(rowIndex, colIndex - 1);
                if (CheckCellMerge(checkCell, typeIndex, level))
                {
                    FindSameCells(rowIndex, colIndex - 1, typeIndex, level, ref mapCells);
                }
            }

            if (IsValidIndex(rowIndex, colIndex + 1))
            {
                var checkCell = FindCell(rowIndex, colIndex + 1);
                if (CheckCellMerge(checkCell, typeIndex, level))
                {
                    FindSameCells(rowIndex, colIndex + 1, typeIndex, level, ref mapCells);
                }
            }
        }

        /// <summary>
        /// Callers pass only in-range cells. An Empty cell never matches; otherwise both type and
        /// level must equal the requested ones.
        /// </summary>
        private bool CheckCellMerge(GameMapCell checkCell, int typeIndex, int level)
        {
            if (checkCell.CurStatus == GameCellStatus.Empty)
            {
                return false;
            }

            var data = ConfigTypeRescs.GetData(checkCell.ShowDataIndex);
            if (data.Type == typeIndex && data.LvID == level)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Direction 1 is row - 1, 2 is row + 1, 3 is col - 1 and 4 is col + 1; any other value
        /// leaves -1, -1, which IsValidIndex rejects.
        /// </summary>
        private void CheckNeibourCell(int rowIndex, int colIndex, List<int> canMergeTypeList, Dictionary<int, List<GameMapCell>> tempDic, int directionIndex)
        {
            var checkRowIndex = -1;
            var checkColIndex = -1;

            switch (directionIndex)
            {
                case 1:
                    checkRowIndex = rowIndex - 1;
                    checkColIndex = colIndex;
                    break;
                case 2:
                    checkRowIndex = rowIndex + 1;
                    checkColIndex = colIndex;
                    break;
                case 3:
                    checkRowIndex = rowIndex;
                    checkColIndex = colIndex - 1;
                    break;
                case 4:
                    checkRowIndex = rowIndex;
                    checkColIndex = colIndex + 1;
                    break;
            }

            if (IsValidIndex(checkRowIndex, checkColIndex))
            {
                var checkCell = FindCell(checkRowIndex, checkColIndex);
                if (checkCell != null && checkCell.CurStatus != GameCellStatus.Empty)
                {
                    var data = ConfigTypeRescs.GetData(checkCell.ShowDataIndex);
                    // The chain is built from the centre cell, not the neighbour, using the
                    // neighbour's type and level. Storing the list before filling it works because
                    // MakeMergeList fills the same instance through ref without replacing it.
                    if (canMergeTypeList.Contains(data.Type) && false == tempDic.ContainsKey(directionIndex))
                    {
                        var mergeList = new List<GameMapCell>();
                        tempDic.Add(directionIndex, mergeList);

                        MakeMergeList(rowIndex, colIndex, data.Type, data.LvID, ref mergeList);
                    }
                }
            }
        }

        /// <summary>
        /// 检查地图上是否已经全被占据了，用来判断Game Over
        /// </summary>
        /// <returns>返回 True 如果整张地图已经被占据</returns>
        public bool CheckGameOver()
        {
            // Returns at the first Empty cell; any other status counts as occupied.
            for (var i = 0; i < RowsCount; i++)
            {
                for (var j = 0; j < ColsCount; j++)
                {
                    if (mMapCells[i][j].CurStatus == GameCellStatus.Empty)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 找出地图上的指定类型的最高级资源
        /// </summary>
        /// <param name="type">指定的资源类型</param>
        /// <param name="maxLevel">找到的最高级资源的等级（没有物品返回0）</param>
        /// <param name="maxDataIndex">找到的最高级资源的数据ID（没有物品返回0）</param>
        /// <returns></returns>
        public bool FindMaxLevel(int type, out int maxLevel, out int maxDataIndex)
        {
            // Only Placed cells are considered. Strict > keeps the first cell in row-major order
            // among equal levels, and level 0 never counts, so the result is false when no cell of
            // the type has a level above 0.
            maxLevel = 0;
            maxDataIndex = 0;
            for (var i = 0; i < RowsCount; i++)
            {
                for (var j = 0; j < ColsCount; j++)
                {
                    if (mMapCells[i][j].CurStatus == GameCellStatus.Placed)
                    {
                        var tempData = ConfigTypeRescs.GetData(mMapCells[i][j].ShowDataIndex);
                        if (tempData.Type == type && tempData.LvID > maxLevel)
                        {
                            maxLevel = tempData.LvID;
                            maxDataIndex = tempData.RescID;
                        }
                    }
                }
            }

            return maxLevel > 0;
        }

        /// <summary>
        /// 地图上寻找任意空位置
        /// </summary>
        /// <returns></returns>
        public GameMapCell FindRandomEmptyCell()
        {
            // Collects all Empty cells, then picks one uniformly; Random.Range with ints excludes
            // the upper bound, so the index stays in range. Returns null on a full board.
            GameMapCell targetMapCell = null;
            var emptyMapCells = new List<GameMapCell>();

            for (var i = 0; i < RowsCount; i++)
            {
                for (var j = 0; j < ColsCount; j++)
                {
                    if (mMapCells[i][j].CurStatus == GameCellStatus.Empty)
                    {
                        emptyMapCells.Add(mMapCells[i][j]);
                    }
                }
            }

            if (emptyMapCells.Count > 0)
            {
                var randomIndex = Random.Range(0, emptyMapCells.Count);
                targetMapCell = emptyMapCells[randomIndex];
            }

            return targetMapCell;
        }

        /// <summary>
        /// 查找地图上所有不为空的单元
        /// </summary>
        /// <param name="gameMapCells">地图上的所有有物品的单元</param>
        public void RecordNotEmptyCells(ref List<GameMapCell> gameMapCells)
        {
            // A null list is replaced with a new one through ref; an existing list is cleared and
            // refilled in row-major order with every non-Empty cell.
            if (gameMapCells == null)
            {
                gameMapCells = new List<GameMapCell>();
            }

            gameMapCells.Clear();

            for (var i = 0; i < RowsCount; i++)
            {
                for (var j = 0; j < ColsCount; j++)
                {
                    if (mMapCells[i][j].CurStatus != GameCellStatus.Empty)
                    {
                        gameMapCells.Add(mMapCells[i][j]);
                    }
                }
            }
        }
    }
}
