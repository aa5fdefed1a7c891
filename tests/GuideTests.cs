/*
 * Runs the first-game guide end to end, then checks that a second session on the same data
 * directory skips it, so guide completion is stored there.
 */
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    public class GuideTests
    {
        private const string Dialog = "Guide/GuidePanel/Dialog/Text";
        private const string Preview = "MainGame/MainGameUI/FactionArea/PreviewItem/CellItem/Text";

        [Fact]
        public void AFirstGameRunsTheGuideOnceThroughTheMask()
        {
            var s = new Session(guideDone: false);
            s.LogIn();
            Assert.Equal("点击空格，预览放置职员卡片", s.TextAt(Dialog));
            Assert.Equal("职员", s.TextAt(Preview));

            // While the guide runs, clicks away from the guided cell are blocked: (3, 3) stays
            // empty, the function window stays closed and the step stays 1.
            s.Do("click " + Session.Cell(3, 3), "click MainGame/MainGameUI/AddBtn");
            Assert.Null(s.CellText(3, 3));
            Assert.False(s.IsShown("MainGame/MainGameUI/FunctionWindow"));
            Assert.Equal(1, GameEntry.Guidance.CurGuideStep);

            // Clicking the mask itself does not advance the step either.
            s.Do("click Guide/GuidePanel/Mask");
            Assert.Equal(1, GameEntry.Guidance.CurGuideStep);
            s.Do("click " + Session.Cell(0, 0));
            Assert.Equal("再次点击，确认放置", s.TextAt(Dialog));
            s.Do("click " + Session.Cell(0, 0), "click " + Session.Cell(1, 0), "click " + Session.Cell(1, 0),
                "click " + Session.Cell(2, 0), "click " + Session.Cell(2, 0));
            Assert.Equal("组长", s.CellText(2, 0));
            Assert.Equal("自行车", s.TextAt(Preview));
            s.Do("click " + Session.Cell(3, 0), "click " + Session.Cell(3, 0), "click " + Session.Cell(4, 0), "click " + Session.Cell(4, 0));
            Assert.Equal("吸尘器", s.TextAt(Preview));
            // Confirming the cleaner on (4, 0) removes the card there and ends the guide with its
            // closing tip.
            s.Do("click " + Session.Cell(4, 0), "click " + Session.Cell(4, 0));
            Assert.Null(s.CellText(4, 0));
            Assert.False(s.IsShown("Guide/GuidePanel"));
            Assert.Equal("引导结束，游戏开始", s.TextAt(Session.Tips + "Content"));

            var again = new Session(dataDir: s.DataDir);
            again.LogIn();
            Assert.False(again.IsShown("Guide/GuidePanel"));
            Assert.False(GameEntry.Guidance.IsDoGuideNow);
        }
    }
}
