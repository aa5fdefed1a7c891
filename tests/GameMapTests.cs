/*
 * Checks GameMap's merge detection, game-over test and empty-cell search on hand-built 7 by 6
 * boards, and the config loaders on inline CSV, against the shipped tables. Map places cards
 * straight into cells without merging; Merge asserts CheckCanMerge's answer and returns the cells
 * it gathered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    /// <summary>GameMap's merge rules and the tables' rules, on the shipped tables.</summary>
    public class GameMapTests
    {
        public GameMapTests()
        {
            // xUnit builds a new instance for each test, so the shipped tables are reloaded before
            // every test.
            new GameObject("config").AddComponent<GameConfigComponent>().LoadCSVData();
        }

        private static GameMap Map(params (int row, int col, int rescId)[] cards)
        {
            var map = new GameMap(7, 6);
            foreach (var card in cards)
            {
                GameMapCell cell = map.FindCell(card.row, card.col);
                cell.CurStatus = GameCellStatus.Placed;
                cell.ShowDataIndex = card.rescId;
            }
            return map;
        }

        private static List<GameMapCell> Merge(GameMap map, int row, int col, bool expected)
        {
            var list = new List<GameMapCell>();
            // CheckCanMerge fills the ref list even when it answers false, as the single-cell
            // result below shows.
            Assert.Equal(expected, map.CheckCanMerge(row, col, ref list));
            return list;
        }

        [Fact]
        public void BaseCardsMergeInThreesAndChainUpTheLevels()
        {
            // Trace: the three id-1 jobs in row 0 merge at (0, 2) into a level-2 card, which forms
            // a second three with the two level-2 cards below; all five cells are listed, placed
            // cell last.
            var map = Map((0, 0, 1), (0, 1, 1), (0, 2, 1), (1, 2, 2), (2, 2, 2));
            List<GameMapCell> list = Merge(map, 0, 2, true);
            Assert.Equal(5, list.Count);
            Assert.Same(map.FindCell(0, 2), list[4]);
            Assert.Equal(2, ConfigTypeRescs.GetData(list[3].ShowDataIndex).LvID);

            Assert.Single(Merge(Map((0, 0, 1), (0, 1, 1)), 0, 1, false));
            // A different card between equal ones breaks the chain, and three id-8 cards do not
            // merge under the shipped tables.
            Merge(Map((0, 0, 1), (0, 1, 11), (0, 2, 1)), 0, 2, false);
            Merge(Map((0, 0, 8), (0, 1, 8), (0, 2, 8)), 0, 2, false);
        }

        [Fact]
        public void SpecialCardsMergeWithTheirTypesOnly()
        {
            // Card 31 merges only with two 11s, and 27 with two 1s but not two 11s; three 29s, or
            // two 1s with 30, do not merge.
            Assert.Equal(3, Merge(Map((3, 1, 11), (3, 2, 11), (3, 3, 31)), 3, 3, true).Count);
            Merge(Map((3, 2, 11), (3, 3, 31)), 3, 3, false);
            Assert.Equal(3, Merge(Map((1, 0, 1), (2, 0, 1), (0, 0, 27)), 0, 0, true).Count);
            Merge(Map((1, 0, 11), (2, 0, 11), (0, 0, 27)), 0, 0, false);
            Merge(Map((1, 0, 29), (2, 0, 29), (0, 0, 29)), 0, 0, false);
            Merge(Map((1, 0, 1), (2, 0, 1), (0, 0, 30)), 0, 0, false);
        }

        [Fact]
        public void TheGameIsOverOnlyWhenEveryCellIsTaken()
        {
            var map = new GameMap(7, 6);
            for (int row = 0; row < 7; row++)
                for (int col = 0; col < 6; col++)
                    map.FindCell(row, col).Preset(1);
            Assert.True(map.CheckGameOver());
            map.FindCell(6, 5).ResetMapCell();
            Assert.False(map.CheckGameOver());
            // With the other 41 cells filled, the random search can only return (6, 5).
            Assert.Same(map.FindCell(6, 5), map.FindRandomEmptyCell());
        }

        [Fact]
        public void TheSettlementTextFollowsTheVehicleAndHouseLevels()
        {
            Assert.Equal("经理，有车有房，人生赢家", ConfigSettlements.GetAchievementStr(4, 13, 23));
            Assert.Equal("经理，还差一点，继续努力", ConfigSettlements.GetAchievementStr(4, 13, 0));
            Assert.Equal("经理，一无所有，从头再来", ConfigSettlements.GetAchievementStr(4, 12, 22));
        }

        [Fact]
        public void ALoaderReportsABadRowAndKeepsTheRowsBeforeIt()
        {
            try
            {
                // A repeated GenerateID stops the load with a message, yet the row read before it
                // stays in the table.
                Assert.Equal("GenerateID=1 is repeated",
                    ConfigProps.LoadConfig("GenerateID,Name,UseType,TypeRescID,Icon\n1,a,1,0,x\n1,b,2,0,y\n"));
                Assert.Equal("a", ConfigProps.GetData(1).Name);
                Assert.NotNull(ConfigTypes.LoadConfig("TypeID,Name,Merge,IconBG,Function\n1,a,x,1|b,1\n"));
                Assert.NotNull(ConfigGuides.LoadConfig("StepID\n1\n"));
            }
            finally
            {
                // The inline CSV replaced the shared tables, so they are reloaded from the shipped
                // files, the guide table explicitly from CSV/Guide.
                var config = new GameObject("config").AddComponent<GameConfigComponent>();
                config.LoadCSVData();
                ConfigGuides.LoadConfig(config.LoadTextAsset("CSV/Guide"));
            }
        }
    }
}
