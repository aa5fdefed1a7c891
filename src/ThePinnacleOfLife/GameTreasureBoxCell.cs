/*
 * Two cell kinds built on GameCellBase: a temporary storage cell with an availability flag and
 * free and ad time counts, and a treasure box cell with a countdown, two flags and a free-use
 * count.
 */
namespace ThePinnacleOfLife
{
    public class GameTempStorageCell : GameCellBase
    {
        public bool IsAvaliable { get; set; }
        public int FreeTime;
        public int ADTime;
    }

    public class GameTreasureBoxCell : GameCellBase
    {
        /// <summary>
        /// 冷却时间读秒表达式
        /// </summary>
        public float f_CountDownTime { get; set; }
        /// <summary>
        /// 宝箱轮播特效刷新标志位 
        /// </summary>
        public bool b_IsAvaliableFlag { get; set; }
        public bool b_UpdateTimeFlag { get; set; }

        public int FreeTimes { get; set; }
    }
}
