/*
 * Runs the ranking client calls (`SaveData`, `LoadData`, `LoadRankingListData`) and the ranking
 * screens against a `RankServer` that each test instance starts on its own loopback port. Each
 * test builds a `Session` pointed at that URL and uploads players through `Upload`. It then lets
 * the host run with "wait 0.3" so the callbacks or downloads complete, and checks what they
 * delivered or what the UI shows. xUnit makes a new instance for every test, so servers and ports
 * are never shared, and `Dispose` shuts the server down afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Xunit;
using static ThePinnacleOfLife.LFServerComponent;

namespace ThePinnacleOfLife.Tests
{
    /// <summary>The ranking client against the ranking server stand-in on a free loopback port.</summary>
    public sealed class RankingTests : IDisposable
    {
        private readonly RankServer.RankServer server;
        private readonly string url;

        public RankingTests()
        {
            // Binding to port 0 lets the OS pick a free port. The probe is stopped at once so the
            // server can bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new RankServer.RankServer(port);
            url = "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// xUnit calls this after each test, so the next test's constructor starts a fresh server.
        /// </summary>
        public void Dispose() => server.Dispose();

        /// <summary>
        /// Saves a small JSON object holding the name as the player's data, plus one entry in the
        /// "Rank" list with the score, and sex and name as that entry's extra data. The callback
        /// only records `ok`, so the assertion requires the server to accept the upload.
        /// </summary>
        private static void Upload(Session s, string uid, string name, int sex, double score)
        {
            var rank = new LFData();
            rank.Add("sex", sex);
            rank.Add("name", name);
            bool done = false;
            SaveData(uid, "{\"n\":\"" + name + "\"}", new List<SetRankingListSt> { new SetRankingListSt("Rank", score, rank.ToJson()) }, (u, ok, d) => done = ok);
            // The callback is checked only after the session has advanced 0.3 s of its own time.
            s.Do("wait 0.3");
            Assert.True(done);
        }

        [Fact]
        public void SavedDataAndRankingComeBackInScoreOrder()
        {
            var s = new Session(server: url);
            Upload(s, "a", "甲", 1, 100);
            Upload(s, "b", "乙", 2, 300);
            string data = null;
            LoadData("a", (u, ok, d) => data = ok ? d : "error " + d);
            List<GetRankingListSt> list = null;
            int order = 0, count = 0;
            // Reads the "Rank" list for player a with 0 and 100 as the last two arguments. With a
            // at 100 and b at 300, a stands second of two, hence `(order, count) == (2, 2)`.
            LoadRankingListData("a", "", "Rank", 0, 100, (u, r, ok, e, l, c, o, mine) => { list = l; order = o; count = c; });
            s.Do("wait 0.3");
            Assert.Equal("{\"n\":\"甲\"}", data);
            // Rows come back by descending score: b (300) comes before a (100).
            Assert.Equal(new[] { "b", "a" }, list.ConvertAll(e => e.rank_uid));
            Assert.Equal(300, list[0].rank_score);
            Assert.Equal((2, 2), (order, count));

            // An unknown uid fails, and the callback's text is "no data".
            LoadData("nobody", (u, ok, d) => data = ok ? d : "error " + d);
            s.Do("wait 0.3");
            Assert.Equal("error no data", data);
        }

        [Fact]
        public void ABrokenMd5IsRefused()
        {
            using var client = new HttpClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "uid", "a" }, { "data", "00000000000000000000000000000000|e30=" }, { "ranks", "99914b932bd37a50b983c5e7c90ae93b|e30=" },
            });
            // The data field's hash does not match its payload, so the server refuses it with a
            // reply starting with the error prefix "E:".
            string answer = client.PostAsync(url + "/save_data.php", form).Result.Content.ReadAsStringAsync().Result;
            Assert.StartsWith("E:", answer);
        }

        [Fact]
        public void TheRankingFormShowsOneRowPerPlayer()
        {
            var s = new Session(server: url);
            s.LogIn();
            Upload(s, "a", "甲", 1, 100);
            Upload(s, "b", "乙", 2, 300);
            // Opens the function window, then the ranking, and waits for the list download.
            s.Do("click MainGame/MainGameUI/AddBtn", "click MainGame/MainGameUI/FunctionWindow/Ranking", "wait 0.3");
            const string rows = "MainGame/RankingUI/Scroll View/LoopScrollView/";
            // Row cells are named by index, and the rank text is index + 1. Sex 2 shows `WomanSex`
            // and sex 1 shows `ManSex`. With two players there is no cell "2".
            Assert.Equal("No.1", s.TextAt(rows + "0/Rank"));
            Assert.Equal("乙", s.TextAt(rows + "0/Name"));
            Assert.Equal("300", s.TextAt(rows + "0/Count"));
            Assert.True(s.IsShown(rows + "0/WomanSex"));
            Assert.False(s.IsShown(rows + "0/ManSex"));
            Assert.Equal("甲", s.TextAt(rows + "1/Name"));
            Assert.True(s.IsShown(rows + "1/ManSex"));
            Assert.False(s.IsShown(rows + "2"));
        }

        [Fact]
        public void TheLoopListRebindsItsCellsWhenTheRankingScrolls()
        {
            var s = new Session(server: url);
            s.LogIn();
            // Scores run 1000 down to 981, so pN ends up at row N.
            for (int i = 0; i < 20; i++)
                Upload(s, "p" + i, "P" + i, 1, 1000 - i);
            s.Do("click MainGame/MainGameUI/AddBtn", "click MainGame/MainGameUI/FunctionWindow/Ranking", "wait 0.3");
            const string rows = "MainGame/RankingUI/Scroll View/LoopScrollView";
            // Only 12 cells exist for 20 rows, so cells are reused as the list scrolls.
            Assert.Equal(12, s.Host.Find(rows).transform.childCount);
            Assert.Null(s.Host.Find(rows + "/12"));

            var content = (UnityEngine.RectTransform)s.Host.Find(rows).transform;
            // Moves the content and raises the `ScrollRect`'s change event by hand, as a drag
            // would.
            void Scroll(float y)
            {
                content.anchoredPosition = new UnityEngine.Vector2(0, y);
                s.Host.Find("MainGame/RankingUI/Scroll View").GetComponent<UnityEngine.UI.ScrollRect>().onValueChanged.Invoke(content.anchoredPosition);
            }
            // At y = 500 the cell for row 0 has been taken for a lower row, and the cell now named
            // 15 shows P15 as "No.16".
            Scroll(500);
            Assert.Null(s.Host.Find(rows + "/0"));
            Assert.Equal("No.16", s.TextAt(rows + "/15/Rank"));
            Assert.Equal("P15", s.TextAt(rows + "/15/Name"));

            // Reopened where it was scrolled to, each cell shows the row it stands in.
            s.Do("click MainGame/RankingUI/Close", "click MainGame/MainGameUI/AddBtn", "click MainGame/MainGameUI/FunctionWindow/Ranking", "wait 0.3");
            // Reopening keeps the scroll offset, and every cell shows its own row.
            Assert.Equal("No.16", s.TextAt(rows + "/15/Rank"));
            Assert.Equal("P4", s.TextAt(rows + "/4/Name"));

            // Back near the top, or to the top edge, in one change: every row up to the first comes back.
            Scroll(50);
            Assert.Equal("No.1", s.TextAt(rows + "/0/Rank"));
            Scroll(500);
            Scroll(0);
            Assert.Equal("No.1", s.TextAt(rows + "/0/Rank"));

            // An offset past the end is held at 1100, which leaves the last row, P19, in view.
            Scroll(5000);
            Assert.Equal(1100, content.anchoredPosition.y);
            Assert.Equal("P19", s.TextAt(rows + "/19/Name"));
        }

        [Fact]
        public void AFullBoardEndsTheGameAndTheSettlementShowsTheRank()
        {
            var s = new Session(server: url);
            // Player a's 100000 sits above the score this game reaches, so the settlement ranks
            // the player second.
            Upload(s, "a", "甲", 1, 100000);
            s.LogIn();
            // Fills the 7×6 board in a checkerboard of ids 1 and 11, so equal cards never sit side
            // by side. Cells that already hold a card are skipped, and placing stops once the main
            // UI closes.
            for (int row = 0; row < 7; row++)
                for (int col = 0; col < 6; col++)
                    if (s.IsShown("MainGame/MainGameUI") && s.CellText(row, col) == null)
                        s.Place((row + col) % 2 == 0 ? 1 : 11, row, col);
            s.Do("wait 0.3");
            Assert.False(s.IsShown("MainGame/MainGameUI"));
            const string show = "Settlement/Settlement/BG/Show/";
            Assert.Equal("福不服排行榜第2位", s.TextAt(show + "Gank"));
            Assert.Equal("职员，还差一点，继续努力", s.TextAt(show + "Text"));
            Assert.Equal("小明", s.TextAt(show + "Name"));
            Assert.Equal("自行车", s.TextAt(show + "Item_3/Text"));
        }
    }
}
