/*
 * Covers the special cards on the grid: the first-love card, the ex-partner, the cleaner (id 30)
 * and the wildcard (id 31). Each test logs in a fresh `Session` and places cards by id through the
 * GM input. It then reads cell texts, score, title, preview and tip text.
 */
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    public class SpecialCardTests
    {
        private const string Confirm = "click " + Session.Tips + "ConfirmButton";

        [Fact]
        public void FirstLoveMergesWithJobsAndTheExPartnerFollows()
        {
            var s = new Session();
            s.LogIn();
            // The first-love card is on the board from login. `other` is the row above it, or the
            // row below when it sits in row 0. `col - 1` relies on the card not being in column 0.
            var (row, col) = s.FindCard("初恋女友");
            int other = row == 0 ? 1 : row - 1;
            // Two clerks (id 1) go next to and diagonal to the first-love card, so clicking it
            // offers to merge into a team leader.
            s.Place(1, row, col - 1);
            s.Place(1, other, col - 1);
            s.Do("click " + Session.Cell(row, col));
            Assert.Equal("初恋女友与越高职位的人合成\n提升身价越高\n是否合成组长职位 当前身价加成10 %", s.TipsText);
            s.Do(Confirm);
            Assert.Equal("组长", s.CellText(row, col));
            // The merge empties the neighbouring cell and removes any girlfriend card.
            Assert.Null(s.CellText(row, col - 1));
            Assert.Equal((-1, -1), s.FindCard("女朋友"));
            Assert.Equal("22", s.Score);
            Assert.Equal(27, GameEntry.PlayerAccount.AccountData.Mate);

            // Puts id 21 cards on empty cells of one checkerboard colour. The loop rechecks for
            // the ex-partner before each row, so it stops once the ex-partner appears; that takes
            // three placements.
            int placed = 0;
            foreach (int c in Session.SafeCols)
                for (int r = 0; r < 7 && s.FindCard("前女友").row < 0; r++)
                    if (s.CellText(r, c) == null && (r + c) % 2 == 0)
                    {
                        s.Place(21, r, c);
                        placed++;
                    }
            Assert.Equal(3, placed);
            Assert.Equal("前任出现", s.TipsText);

            var ex = s.FindCard("前女友");
            // After the tip is confirmed, placing card 11 on the ex-partner is refused: only the
            // cleaner can remove it.
            s.Do(Confirm, "type MainGame/MainGameUI/InputField 11", "click " + Session.Cell(ex.row, ex.col));
            Assert.Equal("只能用吸尘器赶走Ta", s.TipsText);
            Assert.Equal("前女友", s.CellText(ex.row, ex.col));
        }

        [Fact]
        public void TheCleanerRemovesACardAndTheTitleFallsBack()
        {
            var s = new Session();
            s.LogIn();
            s.Place(1, 0, 0);
            s.Place(1, 1, 0);
            s.Place(1, 2, 0);
            Assert.Equal("组长", s.Title);
            // The first click with the cleaner leaves the card in place, and the second click
            // removes it. Losing the team leader drops the score to 0 and the title back to clerk.
            s.Do("type MainGame/MainGameUI/InputField 30", "click " + Session.Cell(2, 0));
            Assert.Equal("组长", s.CellText(2, 0));
            s.Do("click " + Session.Cell(2, 0));
            Assert.Null(s.CellText(2, 0));
            Assert.Equal("0", s.Score);
            Assert.Equal("职员", s.Title);

            // The cleaner on an empty cell leaves it empty.
            s.Do("type MainGame/MainGameUI/InputField 30", "click " + Session.Cell(5, 5));
            Assert.Null(s.CellText(5, 5));
        }

        [Fact]
        public void TheWildcardMergesAsItsNeighboursOrOffersARandomCard()
        {
            var s = new Session();
            s.LogIn();
            s.Place(11, 0, 0);
            s.Place(11, 1, 0);
            // The wildcard at (2,0) merges with the two id 11 cards into an e-bike at its own
            // cell, and (0,0) is cleared.
            s.Place(31, 2, 0);
            Assert.Equal("电动车", s.CellText(2, 0));
            Assert.Null(s.CellText(0, 0));

            // With no merge at (6,5), a tip offers a random card. Cancel leaves the cell empty,
            // and confirm places a card that is neither the wildcard nor the cleaner and changes
            // the score from 40.
            s.Do("type MainGame/MainGameUI/InputField 31", "click " + Session.Cell(6, 5));
            Assert.StartsWith("当前位置不可合成，继续放置万能卡卡片将随机产生一只卡片", s.TipsText);
            s.Do("click " + Session.Tips + "CancelButton");
            Assert.Null(s.CellText(6, 5));
            s.Do("click " + Session.Cell(6, 5), Confirm);
            Assert.NotNull(s.CellText(6, 5));
            Assert.NotEqual("万能卡", s.CellText(6, 5));
            Assert.NotEqual("吸尘器", s.CellText(6, 5));
            Assert.NotEqual("40", s.Score);

            // Prop #0 undoes that placement: the cell empties, the score returns to 40 and the
            // wildcard is back in the preview.
            s.Do("click MainGame/MainGameUI/PropBtn", "click MainGame/MainGameUI/PropWindow/PropGrid/#0");
            Assert.Null(s.CellText(6, 5));
            Assert.Equal("40", s.Score);
            Assert.Equal("万能卡", s.Preview);
        }
    }
}
