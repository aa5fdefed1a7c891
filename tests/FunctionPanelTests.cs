/*
 * Drives the function panel that AddBtn opens, through Session command scripts, and checks the
 * board, tips and files that result. SavedGame leaves a saved record in one session's data
 * directory; the resume and decline tests then open a second Session on that same directory, so
 * the second sees the record the first wrote. The other tests each start from a fresh logged-in
 * Session and cover restart, the illustrated book, the settings switches and the GM input.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    public class FunctionPanelTests
    {
        private const string Panel = "MainGame/MainGameUI/FunctionWindow/";
        /// <summary>
        /// Confirm presses the tips dialog's confirm button, which answers both the resume and the
        /// restart questions below.
        /// </summary>
        private const string Confirm = "click " + Session.Tips + "ConfirmButton";

        /// <summary>
        /// The record file's existence is how these tests tell whether a game is saved: saving
        /// creates it, and both loading and declining delete it.
        /// </summary>
        private static string RecordFile(Session s) => Path.Combine(s.DataDir, "GameRecord", "game_record.txt");

        private static Session SavedGame()
        {
            var s = new Session();
            s.LogIn();
            // These three job placements merge into one 组长 at (2, 0), as traced in GameTests, and
            // the card placed at (0, 3) is the bicycle the resume test finds there.
            s.Place(1, 0, 0);
            s.Place(1, 1, 0);
            s.Place(1, 2, 0);
            s.Place(11, 0, 3);
            s.Do("type MainGame/MainGameUI/InputField 21", "click MainGame/MainGameUI/FactionArea/chucun");
            // The game is saved with the cleaner aimed at the bicycle.
            s.Do("type MainGame/MainGameUI/InputField 30", "click " + Session.Cell(0, 3));
            s.Do("click MainGame/MainGameUI/AddBtn", "click " + Panel + "SaveButton");
            Assert.Equal("保存成功", s.TipsText);
            Assert.True(File.Exists(RecordFile(s)));
            Assert.False(s.IsShown(Panel));
            return s;
        }

        [Fact]
        public void ASavedGameResumesFromTheLoginForm()
        {
            var saved = SavedGame();
            var s = new Session(dataDir: saved.DataDir);
            // Without logging in, the new session opens with the resume question because the
            // record sits in its data directory.
            Assert.Equal("检测到您有保存的游戏记录，是否加载并继续之前的游戏？", s.TipsText);
            s.Do(Confirm, "wait 0.3");
            Assert.Equal("组长", s.CellText(2, 0));
            Assert.Equal("自行车", s.CellText(0, 3));
            Assert.Null(s.CellText(0, 0));
            // The score of 50 at save is restored; the cleaner's removal of the bicycle below
            // drops it to 30, so the bicycle accounts for 20 of it.
            Assert.Equal("50", s.Score);
            Assert.Equal("组长", s.Title);
            Assert.Equal("出租屋", s.TextAt("MainGame/MainGameUI/FactionArea/chucun/CellItem/Text"));
            Assert.Equal("2", s.TextAt("MainGame/MainGameUI/FactionArea/chucun/countText"));
            Assert.Equal("小明", GameEntry.PlayerAccount.AccountData.Name);
            // Loading consumes the record, so it is gone once the game has resumed.
            Assert.False(File.Exists(RecordFile(s)));
            Assert.Equal("吸尘器", s.Preview);
            // The restored preview is still the cleaner, so the first click previews it on the
            // bicycle and the second confirms, emptying (0, 3).
            s.Do("click " + Session.Cell(0, 3), "click " + Session.Cell(0, 3));
            Assert.Null(s.CellText(0, 3));
            Assert.Equal("30", s.Score);
        }

        [Fact]
        public void DecliningTheSavedGameDeletesIt()
        {
            var saved = SavedGame();
            var s = new Session(dataDir: saved.DataDir);
            // Cancelling the resume question deletes the record and leaves the login form shown.
            s.Do("click " + Session.Tips + "CancelButton");
            Assert.False(File.Exists(RecordFile(s)));
            Assert.True(s.IsShown("Login/Login"));
        }

        [Fact]
        public void RestartAsksThenStartsAFreshBoard()
        {
            var s = new Session();
            s.LogIn();
            s.Place(1, 0, 0);
            s.Do("click MainGame/MainGameUI/AddBtn", "click " + Panel + "RestartButton");
            Assert.Equal("是否确认重新开始", s.TipsText);
            s.Do("click " + Session.Tips + "CancelButton");
            Assert.Equal("职员", s.CellText(0, 0));
            s.Do("click MainGame/MainGameUI/AddBtn", "click " + Panel + "RestartButton", Confirm, "wait 0.3");
            Assert.Null(s.CellText(0, 0));
            Assert.Equal("0", s.Score);
            // FindCard gives (-1, -1) when no cell holds the card, so these check that the fresh
            // board holds both cards again.
            Assert.NotEqual((-1, -1), s.FindCard("初恋女友"));
            Assert.NotEqual((-1, -1), s.FindCard("女朋友"));

            // Using the prop window's #1 prop on the empty corner (6, 5) must give the tip checked
            // below.
            s.Do("click MainGame/MainGameUI/PropBtn", "click MainGame/MainGameUI/PropWindow/PropGrid/#1", "click " + Session.Cell(6, 5));
            Assert.StartsWith("当前位置不可合成，继续放置万能卡卡片", s.TipsText);
        }

        [Fact]
        public void TheIllustratedBookListsTheLevelsAndBonuses()
        {
            var s = new Session();
            s.LogIn();
            s.Do("click MainGame/MainGameUI/AddBtn", "click " + Panel + "IllustratedBooks");
            const string book = "MainGame/IllustratedBooks/";
            Assert.False(s.IsShown(Panel));
            Assert.Equal("职员", s.TextAt(book + "JobGroup/#0/Name"));
            Assert.Equal("Lv1", s.TextAt(book + "JobGroup/#0/LV"));
            Assert.Equal("初恋/女朋友", s.TextAt(book + "JobGroup/#0/Other"));
            Assert.Equal("身价加成10%", s.TextAt(book + "JobGroup/#0/Addition"));
            // Job rows #0 to #6 are filled and row #7 is hidden, so the book shows seven job
            // levels.
            Assert.Equal("身价加成150%", s.TextAt(book + "JobGroup/#6/Addition"));
            Assert.False(s.IsShown(book + "JobGroup/#7"));
            Assert.Equal("Max", s.TextAt(book + "VehicleGroup/#4/LV"));
            Assert.Equal("别墅", s.TextAt(book + "HouseGroup/#4/Name"));
            Assert.Equal("除初恋/女朋友可以吸收任何卡片", s.TextAt(book + "CleanerItemText"));
            s.Do("click " + book + "Close");
            Assert.False(s.IsShown("MainGame/IllustratedBooks"));
        }

        [Fact]
        public void TheSettingsToggleMusicAndUISound()
        {
            var s = new Session();
            s.LogIn();
            s.Do("click MainGame/MainGameUI/AddBtn", "click " + Panel + "Setting");
            const string setting = "MainGame/Setting/";
            Transform musicKnob = s.Host.Find(setting + "yinyue_kaiguan/Image").transform;
            // A knob sits at x = 55 while its sound is on and at -55 while muted, so its local
            // position shows each switch's state.
            Assert.Equal(new Vector3(55, 0, 0), musicKnob.localPosition);
            s.Do("click " + setting + "yinyue_kaiguan");
            Assert.True(GameEntry.Sound.IsMuted("Music"));
            Assert.False(GameEntry.Sound.IsMuted("UISound"));
            Assert.Equal(new Vector3(-55, 0, 0), musicKnob.localPosition);
            s.Do("click " + setting + "yinxiao_kaiguan", "click " + setting + "yinyue_kaiguan");
            Assert.True(GameEntry.Sound.IsMuted("UISound"));
            Assert.False(GameEntry.Sound.IsMuted("Music"));
            Assert.Equal(new Vector3(-55, 0, 0), s.Host.Find(setting + "yinxiao_kaiguan/Image").transform.localPosition);
            s.Do("click " + setting + "Close", "click MainGame/MainGameUI/AddBtn", "click " + Panel + "Setting");
            // Music was unmuted by its second click, so after reopening the panel the knob is back
            // at 55: the panel reflects the current state.
            Assert.Equal(new Vector3(55, 0, 0), musicKnob.localPosition);
        }

        [Fact]
        public void TheGMInputSetsThePreviewOnlyFromANumber()
        {
            var hidden = new Session(gm: false);
            hidden.LogIn();
            Assert.False(hidden.IsShown("MainGame/MainGameUI/InputField"));

            var s = new Session();
            s.LogIn();
            s.Do("type MainGame/MainGameUI/InputField 25");
            Assert.Equal("别墅", s.Preview);
            // A non-numeric entry leaves the earlier preview unchanged.
            s.Do("type MainGame/MainGameUI/InputField abc");
            Assert.Equal("别墅", s.Preview);
        }
    }
}
