/*
 * Recycles a fixed pool of cell objects over a long list inside a ScrollRect, moving whole rows of
 * cells from one end of the held window to the other as the content scrolls. The component sits on
 * the content RectTransform. CreateFixedCell records the data and the binding callback and builds
 * the pool. SetLoopScrollViewData resizes the content to a new count and rebinds the window in
 * place. Every scroll value change clamps the content position and recycles rows, so that showCell
 * always holds the contiguous rows minRow to maxRow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    public class UGUILoopScrollView : MonoBehaviour
    {
        // 滑动方向
        public enum Direction
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Size of one cell. Along the scroll axis it also sets the row step, together with
        /// Spacing, and all positions assume every cell has this size.
        /// </summary>
        [Header("Cell尺寸")]
        [SerializeField]
        private Vector2 CellSize;

        [Header("Cell之间的间距")]
        [SerializeField]
        private Vector2 Spacing;

        /// <summary>
        /// Blank space before the first row along the scroll axis. SetContentSize adds it at both
        /// ends of the content.
        /// </summary>
        [Header("Cell起始位置空余")]
        [SerializeField]
        private float Padding;

        [Header("排列方向")]
        [SerializeField]
        private Direction direction;

        /// <summary>
        /// Number of cells in one row when scrolling vertically, or in one column when scrolling
        /// horizontally. The layout divides by it, so it must be at least 1.
        /// </summary>
        [Header("每行/列Cell数量")]
        [SerializeField]
        private int cellConstraintCount = 1;

        [Header("Cell物体（必须赋值）")]
        public GameObject mCellObj;

        /// <summary>
        /// Awake replaces this with the parent's ScrollRect whenever the parent has one. An
        /// inspector value only takes effect when the parent has none.
        /// </summary>
        [Header("滑动框组件（默认是当前物体的父级，其他情况请赋值）")]
        public ScrollRect mScrollView;


        /// <summary>
        /// The content rect: this object's RectTransform, sized by SetContentSize and moved by the
        /// ScrollRect.
        /// </summary>
        private RectTransform uiTransform;

        /// <summary>
        /// Cells are anchored at the content's top-left corner with a centered pivot, so each
        /// localPosition set on a cell places the cell's center.
        /// </summary>
        private Vector2 cellAnchors = new Vector2(0f, 1f);
        private Vector2 cellPivot = new Vector2(0.5f, 0.5f);
        private Vector2 anchoredPos = new Vector2(0f, 0f);

        private Vector2 tempCellPos = new Vector2(0f, 0f);
        private RectTransform scrollTransform;

        private List<GameObject> list_Cell;

        /// <summary>
        /// Maps a row index to the cells of that row, in column order. Only rows from minRow to
        /// maxRow are present.
        /// </summary>
        private Dictionary<int, GameObject[]> showCell = new Dictionary<int, GameObject[]>();

        /// <summary>
        /// The caller's list, held by reference, so recycling reads its current Count. cellCount,
        /// by contrast, is a snapshot taken when data is set, and it drives SetDatas and the
        /// content size.
        /// </summary>
        private System.Collections.IList cellDatas;
        private int cellCount;
        private int cellDataCount;

        private int minRow;
        private int maxRow;

        private System.Action<GameObject, int> cellCallBack;


        private void Awake()
        {
            uiTransform = transform.GetComponent<RectTransform>();

            if (transform.parent.GetComponent<ScrollRect>())
            {
                mScrollView = transform.parent.GetComponent<ScrollRect>();
            }

            if (!mScrollView)
            {
                Debug.LogError("ScrollView is null , pleace check it...");
                return;
            }

            scrollTransform = mScrollView.GetComponent<RectTransform>();

            SetScrollRectDirection();

            // If no scroll view was found, Awake has already returned above, so recycling is wired
            // only when one exists. Every value change, including the ScrollRect's own movement,
            // re-runs the refresh.
            if (mScrollView) mScrollView.onValueChanged.AddListener((Vector2 value) =>
            {
                RefreshCellPosition();
            });
        }


        // 生成CellItem
        public void CreateCell()
        {
            float MaxSize = direction == Direction.Horizontal ? scrollTransform.sizeDelta.x : scrollTransform.sizeDelta.y;
            float MaxCellSize = direction == Direction.Horizontal ? CellSize.x : CellSize.y;
            // Pool size in cells: enough rows to cover the viewport plus three spare rows,
            // multiplied by the cells per row. A 600-high viewport with 100-high cells and two
            // cells per row gives ceil(6)*2 + 3*2 = 18 cells in 9 rows, so maxRow becomes 8.
            // Spacing is not counted here.
            int _CreateRowCount = Mathf.CeilToInt(MaxSize / (MaxCellSize)) * cellConstraintCount + 3 * cellConstraintCount;

            list_Cell = new List<GameObject>(_CreateRowCount);
            GameObject uIPoolItem;
            Vector3 v3 = Vector3.zero;
            // i steps by whole rows, so i / cellConstraintCount is the row and j is the column.
            // Cells beyond the data count are created and named but not bound.
            for (int i = 0; i < _CreateRowCount; i += cellConstraintCount)
            {
                GameObject[] _arr = new GameObject[cellConstraintCount];
                for (int j = 0; j < cellConstraintCount; j++)
                {
                    uIPoolItem = Instantiate(mCellObj);
                    uIPoolItem.transform.SetParent(transform);
                    list_Cell.Add(uIPoolItem);
                    SetCellAnchors(uIPoolItem);
                    uIPoolItem.transform.localScale = Vector3.one;
                    uIPoolItem.name = (i + j).ToString();

                    if (i + j < cellCount)
                    {
                        cellCallBack?.Invoke(uIPoolItem, i + j);
                    }

                    // Vertical example with 100x100 cells, spacing 10 and padding 20: the cell at
                    // row 2, column 0 sits at x 50 and y -50 - 2*110 - 20 = -290. The horizontal
                    // branch mirrors this, with rows laid out along x.
                    if (direction == Direction.Horizontal)
                    {
                        v3.x = MaxCellSize / 2 + (i / cellConstraintCount) * (MaxCellSize + Spacing.x) + Padding;
                        v3.y = -CellSize.y / 2 - (j) * (CellSize.y + Spacing.y);
                    }
                    else
                    {
                        v3.x = CellSize.x / 2 + (j) * (CellSize.x + Spacing.x);
                        v3.y = -MaxCellSize / 2 - (i / (cellConstraintCount)) * (MaxCellSize + Spacing.y) - Padding;
                    }


                    uIPoolItem.transform.localPosition = v3;
                    _arr[j] = uIPoolItem;
                }

                // showCell.Add throws on a row key that already exists, so CreateCell expects an
                // empty pool and runs once per instance.
                showCell.Add(i / (cellConstraintCount), _arr);
            }

            minRow = 0;
            maxRow = _CreateRowCount / cellConstraintCount - 1;
        }
        #region 滑动列表容器设置
        // 设置滑动框方向
        private void SetScrollRectDirection()
        {
            if (!mScrollView)
            {
                Debug.LogError("ScrollView is null , pleace check it...");
                return;
            }

            mScrollView.horizontal = direction == Direction.Horizontal;
            mScrollView.vertical = direction == Direction.Vertical;
        }

        // 设置滑动框父级容器尺寸
        private void SetContentSize(int cellCount)
        {
            float w;
            float h;
            // Rows needed are ceil(count / cells per row). For 25 items in vertical mode, with two
            // per row, 100x100 cells, spacing 10 and padding 20, the content becomes 210 wide and
            // 13*100 + 12*10 + 40 = 1460 high.
            int i = Mathf.CeilToInt((float)cellCount / cellConstraintCount);

            w = Spacing.x * (i - 1);
            h = Spacing.y * (i - 1);
            if (direction == Direction.Vertical)
            {
                uiTransform.sizeDelta = new Vector2(CellSize.x * cellConstraintCount + Spacing.x * (cellConstraintCount - 1), CellSize.y * i + h + 2 * Padding);
            }
            else
            {
                uiTransform.sizeDelta = new Vector2(CellSize.x * i + w + 2 * Padding, CellSize.y * cellConstraintCount + Spacing.y * (cellConstraintCount - 1));
            }
        }

        // 设置CellItem的锚点
        private void SetCellAnchors(GameObject cell)
        {
            RectTransform rect = cell.GetComponent<RectTransform>();
            rect.anchorMax = cellAnchors;
            rect.anchorMin = cellAnchors;
            rect.pivot = cellPivot;
        }
        #endregion





        #region 滑动列表定点循环实现

        // 获取当前UI位置刷新Cell位置
        private void RefreshCellPosition()
        {
            // Both handlers read the content's anchoredPosition directly, not the ScrollRect's
            // normalized value.
            if (direction == Direction.Vertical)
            {
                VerticalRefreshCellPos(uiTransform.anchoredPosition);
            }
            else
            {
                HorizontalRefreshCellPos(uiTransform.anchoredPosition);
            }
        }

        // 刷新当前Cell的垂直位置
        GameObject[] tempCellArr;
        /// <summary>
        /// Moves the cells of oldRow to the row just past maxRow (when isDown) or just before
        /// minRow, then shifts both bounds by one so showCell stays contiguous. Callers pass minRow
        /// when isDown and maxRow otherwise. For example, with rows 0 to 8 held, RefreshYPos(0,
        /// true, ...) puts row 0's cells on row 9 and leaves rows 1 to 9.
        /// </summary>
        private void RefreshYPos(int oldRow, bool isDown, System.Collections.IList data)
        {
            tempCellArr = showCell[oldRow];
            showCell.Remove(oldRow);
            int newRow;
            if (isDown) newRow = maxRow + 1;
            else newRow = minRow - 1;
            tempCellPos = new Vector2(0f, 0f);
            for (int i = 0, imax = tempCellArr.Length; i < imax; i++)
            {
                tempCellPos.x = tempCellArr[i].transform.localPosition.x;
                // Uses the same row formula as CreateCell, so a recycled cell lands where a
                // freshly created one would. x is kept, which preserves the cell's column.
                tempCellPos.y = -(CellSize.y / 2) - newRow * (CellSize.y + Spacing.y) - Padding;
                tempCellArr[i].transform.localPosition = tempCellPos;
                int index = newRow * cellConstraintCount + i;
                if (data.Count > index)
                {
                    tempCellArr[i].name = index.ToString();

                    cellCallBack?.Invoke(tempCellArr[i], index);
                }
                // Cells whose index is past the data count are hidden rather than bound; this
                // happens near the end of the list.
                tempCellArr[i].SetActive(data.Count > index);
            }

            if (isDown)
            {
                minRow++;
                maxRow++;
                newRow = maxRow;
            }
            else
            {
                minRow--;
                maxRow--;
                newRow = minRow;
            }
            showCell.Add(newRow, tempCellArr);
        }

        // 刷新当前Cell的水平位置
        private void RefreshXPos(int oldRow, bool isRight, System.Collections.IList data)
        {
            // Horizontal counterpart of RefreshYPos: rows run along x, and each cell keeps its y
            // position, which is its column.
            tempCellArr = showCell[oldRow];
            showCell.Remove(oldRow);
            int newRow;
            if (isRight) newRow = maxRow + 1;
            else newRow = minRow - 1;
            tempCellPos = new Vector2(0f, 0f);
            for (int i = 0, imax = tempCellArr.Length; i < imax; i++)
            {
                tempCellPos.x = CellSize.x / 2 + newRow * (CellSize.x + Spacing.x) + Padding;
                tempCellPos.y = tempCellArr[i].transform.localPosition.y;
                tempCellArr[i].transform.localPosition = tempCellPos;
                int index = newRow * cellConstraintCount + i;
                if (data.Count > (newRow * cellConstraintCount + i))
                {
                    tempCellArr[i].name = index.ToString();
                    cellCallBack?.Invoke(tempCellArr[i], index);
                }
                tempCellArr[i].SetActive(data.Count > index);
            }

            if (isRight)
            {
                minRow++;
                maxRow++;
                newRow = maxRow;
            }
            else
            {
                minRow--;
                maxRow--;
                newRow = minRow;
            }
            showCell.Add(newRow, tempCellArr);
        }

        // 垂直刷新
        private void VerticalRefreshCellPos(Vector2 pos)
        {
            // 当Content的高度小于Scrollview的高度时锚点无法自动回弹，所以这里添加了一次锚点设置
            if (uiTransform.sizeDelta.y < scrollTransform.sizeDelta.y)
            {
                anchoredPos.x = uiTransform.anchoredPosition.x;
                anchoredPos.y = 0f;
                uiTransform.anchoredPosition = anchoredPos;
                return;
            }
            // 向下滑动检查矫正
            if (uiTransform.anchoredPosition.y <= 0f)
            {
                // These two checks keep anchoredPosition.y between 0 and the content height minus
                // the viewport height. Overshoot past either end therefore never reaches the row
                // computation.
                anchoredPos.x = uiTransform.anchoredPosition.x;
                anchoredPos.y = 0f;
                uiTransform.anchoredPosition = anchoredPos;
            }
            // 向上滑动检查矫正
            if (uiTransform.anchoredPosition.y > (uiTransform.sizeDelta.y - scrollTransform.sizeDelta.y))
            {
                anchoredPos.x = uiTransform.anchoredPosition.x;
                anchoredPos.y = (uiTransform.sizeDelta.y - scrollTransform.sizeDelta.y);
                uiTransform.anchoredPosition = anchoredPos;
            }

            // 判断当前Cell锚点是否超出当前滑动范围
            int firstRow = Mathf.Max(0, Mathf.CeilToInt((uiTransform.anchoredPosition.y - Padding - (CellSize.y + Spacing.y + CellSize.y)) / (CellSize.y + Spacing.y)) + 1);


            // firstRow is the first row that still reaches into the viewport. With 100-high cells,
            // spacing 10, padding 20 and y 500, it is ceil((500 - 20 - 210) / 110) + 1 =
            // ceil(2.45) + 1 = 4. Row 3 ends at 20 + 3*110 + 100 = 450, which is above 500.
            if (firstRow >= 0)
            {
                if (minRow <= firstRow)
                {
                    // Each call removes the current minRow and increments it, so i always names
                    // the row now at the top. A large jump simply moves rows one at a time.
                    for (int i = minRow; i < firstRow; i++)
                    {
                        if (showCell.ContainsKey(i))
                        {
                            RefreshYPos(i, true, cellDatas);
                        }
                    }
                }
                else
                {
                    // Scrolling back up moves rows from the bottom until minRow is firstRow.
                    while (minRow > firstRow && showCell.ContainsKey(maxRow))
                    {
                        RefreshYPos(maxRow, false, cellDatas);
                    }
                }
            }
        }

        // 水平刷新
        private void HorizontalRefreshCellPos(Vector2 pos)
        {
            // 当Content的宽度小于Scrollview的宽度时锚点无法自动回弹，所以这里添加了一次锚点设置
            if (uiTransform.sizeDelta.x < scrollTransform.sizeDelta.x)
            {
                anchoredPos.x = 0f;
                anchoredPos.y = uiTransform.anchoredPosition.y;
                uiTransform.anchoredPosition = anchoredPos;
                return;
            }
            // 向右滑动列表检查矫正
            if (uiTransform.anchoredPosition.x >= 0f)
            {
                // Horizontal content scrolls toward negative x. These checks clamp
                // anchoredPosition.x between minus (content width minus viewport width) and 0.
                anchoredPos.x = 0f;
                anchoredPos.y = uiTransform.anchoredPosition.y;
                uiTransform.anchoredPosition = anchoredPos;
            }
            // 向左滑动列表检查矫正
            if (uiTransform.anchoredPosition.x < -(uiTransform.sizeDelta.x - scrollTransform.sizeDelta.x))
            {
                anchoredPos.x = -(uiTransform.sizeDelta.x - scrollTransform.sizeDelta.x);
                anchoredPos.y = uiTransform.anchoredPosition.y;
                uiTransform.anchoredPosition = anchoredPos;
            }
            // 判断当前Cell锚点是否超出当前滑动范围
            int negatedFirstRow = Mathf.Min(0, Mathf.CeilToInt(((uiTransform.anchoredPosition.x) + Padding + (CellSize.x + Spacing.x + CellSize.x)) / (CellSize.x + Spacing.x) - 2));
            // negatedFirstRow is the negative of the first row still in view. With 100-wide cells,
            // spacing 10, padding 20 and x -500, it is ceil((-500 + 20 + 210) / 110 - 2) =
            // ceil(-4.45) = -4, so rows 0 to 3 are recycled to the right.
            if (negatedFirstRow <= 0)
            {
                if (minRow <= -negatedFirstRow)
                {
                    for (int i = minRow; i < -negatedFirstRow; i++)
                    {
                        if (showCell.ContainsKey(i))
                        {
                            RefreshXPos(i, true, cellDatas);
                        }
                    }
                }
                else
                {
                    // Scrolling back moves rows from the far end until minRow equals the first row
                    // in view.
                    while (minRow > -negatedFirstRow && showCell.ContainsKey(maxRow))
                    {
                        RefreshXPos(maxRow, false, cellDatas);
                    }
                }
            }
        }
        #endregion

        // 设置列表项数据
        private void SetDatas()
        {
            // Each cell is rebound to the data index of the row it stands in now, minRow up to
            // maxRow, and cells past the count are hidden. The content is resized to the new count.
            SetContentSize(cellCount);
            // With minRow 3 and two cells per row, pool cell i = 5 gets index 11, taken from row
            // 5, column 1. This needs the pool from CreateCell, because it indexes both showCell
            // and list_Cell.
            for (int i = 0, imax = list_Cell.Count; i < imax; i++)
            {
                int index = minRow * cellConstraintCount + i;
                GameObject cell = showCell[index / cellConstraintCount][i % cellConstraintCount];
                cell.SetActive(index < cellCount);

                if (index < cellCount)
                {
                    cell.name = index.ToString();
                    cellCallBack?.Invoke(cell, index);

                }
            }
        }

        #region 开放Public

        /// <summary>
        /// 生成定点循环列表Cell
        /// </summary>
        /// <param name="data"></param>
        /// <param name="action"></param>
        public void CreateFixedCell(System.Collections.IList data, System.Action<GameObject, int> action)
        {
            // The callback and data must be set before CreateCell, which binds each new cell whose
            // index is below cellCount. mCellObj must already be assigned. The content size is not
            // set here, because SetContentSize only runs through SetLoopScrollViewData.
            cellCallBack = action;

            cellDatas = data;

            cellCount = data.Count;

            CreateCell();
        }

        /// <summary>
        /// 设置循环列表数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="action"></param>
        public void SetLoopScrollViewData(System.Collections.IList data, System.Action<GameObject, int> action)
        {
            // Keeps the scroll position and the rows currently held. Only the bindings, the
            // visibility of cells past the new count, and the content size change.
            cellCallBack = action;
            cellDatas = data;
            cellCount = data.Count;
            SetDatas();
        }
        #endregion
    }
}
