/*
 * Covers the storage cell, the treasure box and the props window (undo is #0, replace is #1). The
 * static `RewardVideoAd.PlayCount` counts ad plays, and `NextOutcome` sets how the next ad ends.
 * Each test drives a fresh logged-in `Session` and checks the cell texts, counters, ad markers and
 * preview.
 */
using FenvaDex.Union;
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    public class StorageAndPropTests
    {
        private const string Storage = "MainGame/MainGameUI/FactionArea/chucun";
        private const string Box = "MainGame/MainGameUI/FactionArea/baoxiang";
        private const string Props = "MainGame/MainGameUI/PropWindow/PropGrid/";

        [Fact]
        public void TheStorageCellStoresSwapsAndCountsItsFreeUses()
        {
            var s = new Session();
            s.LogIn();
            // Storing the clerk from the preview draws a new preview card, and the storage counter
            // then shows 2.
            s.Do("type MainGame/MainGameUI/InputField 1", "click " + Storage);
            Assert.Equal("职员", s.TextAt(Storage + "/CellItem/Text"));
            Assert.Equal("2", s.TextAt(Storage + "/countText"));
            string drawn = s.Preview;
            // Each further click swaps storage and preview. After two swaps the counter is 0 and
            // the ad marker is shown.
            s.Do("click " + Storage);
            Assert.Equal(drawn, s.TextAt(Storage + "/CellItem/Text"));
            Assert.Equal("职员", s.Preview);
            s.Do("click " + Storage);
            Assert.Equal("0", s.TextAt(Storage + "/countText"));
            Assert.True(s.IsShown(Storage + "/adNoTime"));

            // With no free uses left, a click plays one ad, resets the counter to 2 and swaps
            // again, so the drawn card is back in storage.
            int ads = RewardVideoAd.PlayCount;
            s.Do("click " + Storage);
            Assert.Equal(ads + 1, RewardVideoAd.PlayCount);
            Assert.Equal("2", s.TextAt(Storage + "/countText"));
            Assert.True(s.IsShown(Storage + "/adHaveTime"));
            Assert.Equal(drawn, s.TextAt(Storage + "/CellItem/Text"));
        }

        [Fact]
        public void TheTreasureBoxCountsDownOpensFreeThenThroughTheAd()
        {
            var s = new Session();
            s.LogIn();
            // Before the countdown ends, a click only shows a tip and the box stays empty.
            s.Do("click " + Box);
            Assert.Equal("当前宝箱不可用，请等待倒计时结束", s.TipsText);
            Assert.Null(s.TextAt(Box + "/CellItem/Text"));
            s.Do("wait 10");
            // Ten seconds in, 20 are left, so the first countdown lasts 30 s. Twenty-one more
            // seconds finish it and fill the box.
            Assert.Equal("00:20", s.TextAt(Box + "/TimeCountDown"));
            s.Do("wait 21");
            string card = s.TextAt(Box + "/CellItem/Text");
            Assert.NotNull(card);

            // The first click moves the box card to the preview. The next one needs an ad.
            s.Do("click " + Box);
            Assert.Equal(card, s.Preview);
            s.Do("click " + Box);
            Assert.True(s.IsShown(Box + "/adNoTime"));

            card = s.TextAt(Box + "/CellItem/Text");
            // An ad closed early leaves the preview unchanged, and the countdown keeps running.
            RewardVideoAd.NextOutcome = RewardVideoOutcome.ClosedEarly;
            string preview = s.Preview;
            s.Do("click " + Box);
            Assert.Equal(preview, s.Preview);
            string time = s.TextAt(Box + "/TimeCountDown");
            s.Do("wait 2");
            Assert.NotEqual(time, s.TextAt(Box + "/TimeCountDown"));

            card = s.TextAt(Box + "/CellItem/Text");
            // A further click then hands the box card to the preview.
            s.Do("click " + Box);
            Assert.Equal(card, s.Preview);
        }

        [Fact]
        public void UndoTakesBackTheLastStepThroughTheAdOnce()
        {
            var s = new Session();
            s.LogIn();
            // With nothing to undo, a tip appears and the prop window closes.
            s.Do("click MainGame/MainGameUI/PropBtn", "click " + Props + "#0");
            Assert.Equal("当前操作无法撤销", s.TipsText);
            Assert.False(s.IsShown("MainGame/MainGameUI/PropWindow"));

            s.Place(1, 0, 0);
            s.Place(1, 1, 0);
            s.Place(1, 2, 0);
            Assert.Equal("组长", s.Title);
            // An ad that fails leaves the merge in place.
            RewardVideoAd.NextOutcome = RewardVideoOutcome.Error;
            s.Do("click MainGame/MainGameUI/PropBtn", "click " + Props + "#0");
            Assert.Equal("组长", s.CellText(2, 0));

            string drawn = s.Preview;
            // Undo returns the board, score, title and preview to their state before the third
            // clerk was placed.
            s.Do("click MainGame/MainGameUI/PropBtn", "click " + Props + "#0");
            Assert.Equal("职员", s.CellText(0, 0));
            Assert.Equal("职员", s.CellText(1, 0));
            Assert.Null(s.CellText(2, 0));
            Assert.Equal("20", s.Score);
            Assert.Equal("职员", s.Title);
            Assert.Equal("职员", s.Preview);

            // Placing that clerk again brings back the card that had been drawn after the merge.
            s.Do("click " + Session.Cell(3, 3), "click " + Session.Cell(3, 3));
            Assert.Equal(drawn, s.Preview);
        }

        [Fact]
        public void ReplacePreviewPutsThePropsCardInThePreviewThroughTheAd()
        {
            var s = new Session();
            s.LogIn();
            s.Do("type MainGame/MainGameUI/InputField 1");
            // An ad closed early stops the replacement, so the preview stays a clerk. The second
            // attempt puts the wildcard into the preview.
            RewardVideoAd.NextOutcome = RewardVideoOutcome.ClosedEarly;
            s.Do("click MainGame/MainGameUI/PropBtn");
            Assert.Equal("换一张", s.TextAt(Props + "#1/PropName"));
            s.Do("click " + Props + "#1");
            Assert.Equal("职员", s.Preview);
            s.Do("click MainGame/MainGameUI/PropBtn", "click " + Props + "#1");
            Assert.Equal("万能卡", s.Preview);
        }
    }
}
