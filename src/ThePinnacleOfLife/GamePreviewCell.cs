/*
 * A preview cell is Empty when built without data and Placed when built with a shown data index.
 */
namespace ThePinnacleOfLife
{
    public class GamePreviewCell : GameCellBase
    {
        public GamePreviewCell() 
        {
            CurStatus = GameCellStatus.Empty;
        }

        public GamePreviewCell(int showDataIndex) 
        {
            CurStatus = GameCellStatus.Placed;
            ShowDataIndex = showDataIndex;
        }
    }
}
