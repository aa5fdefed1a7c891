/*
 * Covers the `Util` helpers (child search, object paths, child cloning, `WWW`), `LFConfigTools`
 * vector parsing, text assets and temporary CSV tables, and the player account JSON. `Tree` builds
 * a small hierarchy that the search and clone tests work on. The `WWW` test starts its own
 * `RankServer` on a free loopback port, and the account test plays one placement through a
 * `Session`.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ThePinnacleOfLife.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// Counts its `OnShow` and `OnHide` calls so the test can check when `CloneInnerItem` shows
        /// or hides each row.
        /// </summary>
        private class Row : ItemBase
        {
            public int Shown;
            public int Hidden;

            public override void OnInit() => RootTrans.name = "row";

            public override void OnShow() => Shown++;

            public override void OnHide() => Hidden++;
        }

        /// <summary>
        /// Builds Root → Panel → Icon (a `Text` reading "x") and Root → List → Item. Item is the
        /// template that the clone tests copy.
        /// </summary>
        private static GameObject Tree()
        {
            var root = new GameObject("Root");
            var panel = new GameObject("Panel");
            panel.transform.SetParent(root.transform);
            var icon = new GameObject("Icon");
            icon.transform.SetParent(panel.transform);
            icon.AddComponent<Text>().text = "x";
            var list = new GameObject("List");
            list.transform.SetParent(root.transform);
            new GameObject("Item").transform.SetParent(list.transform);
            return root;
        }

        [Fact]
        public void FindChildSearchesEveryDepthAndPathsLeadBack()
        {
            GameObject root = Tree();
            // A bare name finds Icon two levels down, and a relative path finds the same object.
            // The typed search gives null when the object has no such component.
            GameObject icon = Util.FindChild(root, "Icon");
            Assert.Equal("Root/Panel/Icon", Util.GetGameObjectPath(icon));
            Assert.Same(icon, Util.FindChild(root, "Panel/Icon"));
            Assert.Equal("x", Util.FindChild<Text>(root, "Icon").text);
            Assert.Null(Util.FindChild<Text>(root, "Panel"));
            Assert.Null(Util.FindChild(root, "Missing"));
        }

        [Fact]
        public void CloneInnerShowsCountChildrenAndHidesTheRest()
        {
            Transform list = Util.FindChild(Tree(), "List").transform;
            // Two clones are added next to Item and named "Item(Clone)". A later smaller count
            // keeps every child but deactivates those past the count.
            List<Transform> shown = list.CloneInner(3);
            Assert.Equal(3, list.childCount);
            Assert.Equal("Item(Clone)", shown[2].name);
            list.CloneInner(1);
            Assert.True(list.GetChild(0).gameObject.activeSelf);
            Assert.False(list.GetChild(2).gameObject.activeSelf);

            var rows = new List<Row>();
            // Growing to 4 builds four rows and shows each once. Shrinking to 2 hides rows 2 and 3
            // once each.
            list.CloneInnerItem(4, rows);
            Assert.Equal(4, rows.Count);
            Assert.Equal(4, list.childCount);
            Assert.All(rows, r => Assert.Equal(1, r.Shown));
            list.CloneInnerItem(2, rows);
            Assert.Equal(new[] { 0, 0, 1, 1 }, rows.ConvertAll(r => r.Hidden));
            Assert.False(list.GetChild(3).gameObject.activeSelf);
        }

        [Fact]
        public void WWWFetchesFromTheRankingServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (new RankServer.RankServer(port))
            {
                // The request itself succeeds (no error), and the server answers "E:no uid"
                // because no uid was sent.
                WWW www = Util.WWW("http://127.0.0.1:" + port + "/load_data.php");
                Assert.Null(www.error);
                Assert.Equal("E:no uid", www.text);
            }
        }

        [Fact]
        public void ConfigToolsParseVectorsAndRefuseShortOrBadText()
        {
            // "1|2|9" yields (1, 2): parts beyond the second are ignored. Empty text or a part
            // that is not a number throws.
            Assert.Equal(new Vector3(1, 2), (Vector3)LFConfigTools.GetVector2("1|2|9"));
            Assert.Equal(new Vector3(1, 2.5f, -3), LFConfigTools.GetVector3("1;2.5;-3", ';'));
            Assert.Throws<Exception>(() => LFConfigTools.GetVector2(""));
            Assert.Throws<Exception>(() => LFConfigTools.GetVector3("1|x|3"));
        }

        [Fact]
        public void TextAssetsAndTempTablesComeFromTheGamesData()
        {
            var data = new CatsAndDogs.GameDataManager();
            // A missing asset throws `NullReferenceException` rather than returning null.
            Assert.StartsWith("ID,MaskWord", data.LoadTextAsset("CSV/MaskWord"));
            Assert.Throws<NullReferenceException>(() => data.LoadTextAsset("CSV/Missing"));

            var config = new GameObject("config").AddComponent<GameConfigComponent>();
            // The Guide table loads with `LoadConfig` returning null. Its row 1 is found until
            // `ClearTempCSVData` empties the temporary tables.
            Assert.Null(ConfigGuides.LoadConfig(config.LoadTextAsset("CSV/Guide"), 1));
            Assert.NotNull(ConfigGuides.GetData(1));
            config.ClearTempCSVData();
            Assert.Null(ConfigGuides.GetData(1));
            Assert.Null(ConfigGuides.LoadConfig(config.LoadTextAsset("CSV/Guide"), 0));
        }

        [Fact]
        public void ThePlayersAccountIsWrittenAsJson()
        {
            var s = new Session();
            s.LogIn();
            s.Place(11, 0, 0);
            var json = new LFData();
            // `ReadFromJson` returns 0 for the account JSON. Vehicle 11 and `TotalScore` 20 follow
            // from the single id 11 card placed above.
            Assert.Equal(0, json.ReadFromJson(GameEntry.PlayerAccount.GetPlayerAccountJsonData()));
            Assert.Equal("小明", (string)json["Name"]);
            Assert.Equal(11, (int)json["Vehicle"]);
            Assert.Equal(20, (int)json["TotalScore"]);
            Assert.Equal(1, (int)json["PropLevelDic"]["2"]);
        }
    }
}
