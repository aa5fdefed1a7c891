/*
 * Plays the start of a game through Session command scripts: the login form, its refusals and a
 * successful login, then placing and merging job cards.
 */
using System.Collections.Generic;
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    public class GameTests
    {
        [Fact]
        public void TheStartReachesTheLoginForm()
        {
            var s = new Session();
            Assert.True(s.IsShown("Login/Login"));
            Assert.Equal(Session.Login + "InputField: \n", s.Do("show"));
            Assert.False(s.IsShown("MainGame/MainGameUI"));
        }

        [Fact]
        public void LoginRefusesNoSexAnEmptyNameAndAMaskedWord()
        {
            var s = new Session();
            s.Do("type " + Session.Login + "InputField 小红", "click " + Session.Login + "Button_Start");
            // The checks run in order: sex first, then an empty name, then masked words.
            Assert.Equal("请您先选择性别", s.TextAt(Session.Tips + "Content"));

            s.Do("click " + Session.Tips + "ConfirmButton", "click " + Session.Login + "Button_nv_pic",
                "type " + Session.Login + "InputField ", "click " + Session.Login + "Button_Start");
            Assert.Equal("请您先输入名称", s.TextAt(Session.Tips + "Content"));

            s.Do("type " + Session.Login + "InputField 我是笨蛋", "click " + Session.Login + "Button_Start");
            Assert.Equal("名称中包含敏感字，请重新输入", s.TextAt(Session.Tips + "Content"));
            // A refused name is written back into the input with its masked characters turned into
            // asterisks.
            Assert.Equal("我是**", s.TextAt(Session.Login + "InputField"));
            Assert.True(s.IsShown("Login/Login"));

            s.Do("type " + Session.Login + "InputField 小红", "click " + Session.Login + "Button_Start", "wait 0.3");
            Assert.False(s.IsShown("Login/Login"));
            Assert.True(s.IsShown("MainGame/MainGameUI"));
            Assert.Equal("小红", GameEntry.PlayerAccount.AccountData.Name);
            Assert.Equal(PlayerAccountData.E_Sex.Female, GameEntry.PlayerAccount.AccountData.Sex);
            Assert.Contains(": 初恋男友", s.Screen());
        }

        [Fact]
        public void APlacedCardIsPreviewedThenConfirmedAndThreeJobsMerge()
        {
            var s = new Session();
            s.LogIn();
            // Typing 1 into the GM input sets the preview; the first click only previews and adds
            // no currency, the second confirms and adds 10.
            s.Do("type MainGame/MainGameUI/InputField 1", "click " + Session.Cell(0, 0));
            Assert.Equal("职员", s.CellText(0, 0));
            Assert.Equal("0", s.TextAt("MainGame/MainGameUI/currency"));
            s.Do("click " + Session.Cell(0, 0));
            Assert.Equal("10", s.TextAt("MainGame/MainGameUI/currency"));

            s.Place(1, 1, 0);
            s.Place(1, 2, 0);
            // The third job pulls the first two into its own cell, (2, 0), as a level-2 card;
            // currency reaches 30 and the job title follows.
            Assert.Null(s.CellText(0, 0));
            Assert.Null(s.CellText(1, 0));
            Assert.Equal("组长", s.CellText(2, 0));
            Assert.Equal("Lv:2", s.TextAt(Session.Cell(2, 0) + "/CellItem/Lv"));
            Assert.Equal("30", s.TextAt("MainGame/MainGameUI/currency"));
            Assert.Equal("组长", s.TextAt("MainGame/MainGameUI/jobtitle"));
        }
    }
}
