/*
 * Unit tests for the support libraries: the shared-memory IPC writer and reader, the CSV config
 * core and its layered clearing, the LitJson separator extensions, the sensitive-word masker,
 * LFData and the toggle group. The assembly-wide attribute turns off xUnit's parallel runs because
 * tests across the classes share static state, such as the config tables, GameEntry and the word
 * manager singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using ThePinnacleOfLife;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThePinnacleOfLife.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void IpcWriterAndReaderRoundTripOverOneBox()
        {
            // Writer and reader work over the same block, so the reader sees what was written; 4 +
            // 2 + 8 + 3 bytes leave it at 17.
            var box = new HGMemoary_Box(32);
            var writer = new IPCWriter(box.ptr, box.size);
            writer.Write(0x12345678);
            writer.Write((ushort)65535);
            writer.Write(2.5);
            writer.Write(new byte[] { 7, 8, 9 });
            var reader = new IPCReader(box.ptr, box.size);
            Assert.Equal(0x12345678, reader.ReadInt32());
            Assert.Equal((ushort)65535, reader.ReadUInt16());
            Assert.Equal(2.5, reader.ReadDouble());
            Assert.Equal(new byte[] { 7, 8, 9 }, reader.ReadBytes(3));
            Assert.Equal(17, reader.Position);
            box.clear();
            Assert.Equal(IntPtr.Zero, box.ptr);
        }

        [Fact]
        public void IpcOverflowAndSeekOutOfRangeAreRefused()
        {
            var box = new HGMemoary_Box(8);
            var writer = new IPCWriter(box.ptr, box.size);
            writer.Write(1L);
            // A write that would pass the 8-byte end throws and does not move the position.
            Assert.Throws<Exception>(() => writer.Write((byte)1));
            Assert.Equal(8, writer.Position);
            // From the end, -4 lands at 4; +1 would be past the end and throws.
            writer.Seek(-4, SeekOrigin.End);
            Assert.Equal(4, writer.Position);
            Assert.Throws<Exception>(() => writer.Seek(1, SeekOrigin.End));

            var reader = new IPCReader(box.ptr, box.size);
            reader.Seek(8, SeekOrigin.Begin);
            // Position 8 is reachable by Seek, but reading there throws, and the refused seeks
            // leave the position at 8.
            Assert.Throws<Exception>(() => reader.ReadByte());
            Assert.Throws<Exception>(() => reader.Seek(-9));
            Assert.Throws<Exception>(() => reader.Seek(0, SeekOrigin.End));
            Assert.Equal(8, reader.Position);
        }

        [Fact]
        public void ConfigCoreReadsQuotedCsvAndTypedCells()
        {
            // The text has a quoted field holding a comma, doubled quotes and a newline, both CRLF
            // and LF line ends, and a blank line that yields no row, so two rows result.
            var rows = LFConfigCore.LoadCSV("ID,Name,On,Rate,List\r\n1,\"a, \"\"b\"\"\nc\",yes,1.5,1;;2\r\n\r\n2,x,0,bad,\n");
            Assert.Equal(2, rows.Count);
            Assert.Equal("a, \"b\"\nc", LFConfigCore.GetString(rows[0], "Name"));
            Assert.Equal(1, LFConfigCore.GetInt(rows[0], "ID"));
            Assert.True(LFConfigCore.GetBool(rows[0], "On"));
            Assert.False(LFConfigCore.GetBool(rows[1], "On"));
            Assert.Equal(1.5f, LFConfigCore.GetFloat(rows[0], "Rate"));
            var pieces = new List<string>();
            LFConfigCore.GetList(rows[0], "List", pieces.Add, ';');
            // An empty piece between two separators reaches the callback rather than being
            // dropped.
            Assert.Equal(new[] { "1", "", "2" }, pieces);

            // Assert.Throws matches the exact type, so each failure, including int.Parse's
            // FormatException in the GetList callback, reaches the caller as a plain Exception.
            Assert.Throws<Exception>(() => LFConfigCore.GetInt(rows[1], "Name"));
            Assert.Throws<Exception>(() => LFConfigCore.GetFloat(rows[1], "Rate"));
            Assert.Throws<Exception>(() => LFConfigCore.GetString(rows[1], "Missing"));
            Assert.Throws<Exception>(() => LFConfigCore.GetList(rows[0], "Name", s => int.Parse(s), '|'));
        }

        [Fact]
        public void ClearingALayerEmptiesOnlyItsTables()
        {
            var temp = new Dictionary<int, int> { { 1, 1 } };
            var kept = new Dictionary<int, int> { { 2, 2 } };
            // ClearTempCSVData empties the table registered under layer 1 and leaves the layer-0
            // one.
            LFConfigCore.RegConfigClearLayer(temp, 1);
            LFConfigCore.RegConfigClearLayer(kept, 0);
            new CatsAndDogs.GameDataManager().ClearTempCSVData();
            Assert.Empty(temp);
            Assert.Single(kept);
        }

        private class Pair : AutoFromString<Separator.Auto>
        {
            public int Id;
            public string Name;
        }

        [Fact]
        public void LitJsonExtensionsSplitCellsOnTheirSeparator()
        {
            var pair = new Pair();
            // Parts fill the fields in declaration order; a non-number for Id fails, and so do too
            // few parts.
            Assert.True(pair.OnReadString("3&x"));
            Assert.Equal(3, pair.Id);
            Assert.Equal("x", pair.Name);
            Assert.False(new Pair().OnReadString("notanumber|x"));
            Assert.False(new Pair().OnReadString("1"));

            var bar = new JsonList<int, Separator.VerticalBar>();
            // Empty pieces from doubled bars are skipped, giving 1 and 2.
            Assert.True(bar.OnReadString("1||2"));
            Assert.Equal(new List<int> { 1, 2 }, (List<int>)bar);
            var amp = new JsonList<string, Separator.Ampersand>();
            Assert.True(amp.OnReadString("a&b|c"));
            Assert.Equal(new List<string> { "a", "b|c" }, (List<string>)amp);
            var semi = new JsonList<int, Separator.Semicolon>();
            Assert.False(semi.OnReadString("1;x"));
            // A failed piece makes the read false but keeps the items parsed before it.
            Assert.Equal(new List<int> { 1 }, (List<int>)semi);
            var auto = new JsonList<int, Separator.Auto>();
            Assert.True(auto.OnReadString("7;9"));
            Assert.Equal(new List<int> { 7, 9 }, (List<int>)auto);
            // Auto picks the separator from the text, and a mix of two separators fails.
            Assert.False(new JsonList<int, Separator.Auto>().OnReadString("7|8;9"));
        }

        [Fact]
        public void SensitiveWordsAreMaskedAndOtherTextIsLeft()
        {
            // LoadConfig gives null on success, where a bad table gives a message.
            Assert.Null(ConfigMaskWords.LoadConfig("ID,MaskWord\n1,笨蛋\n2,坏人\n"));
            var manager = SensitiveWordManager.GetInstance;
            manager.InitializeWordMap();
            Assert.True(manager.CheckFilterWordAndReplace("你是笨蛋吗", out string masked, true, '*'));
            Assert.Equal("你是**吗", masked);
            Assert.False(manager.CheckFilterWordAndReplace("好人", out string same, true, '*'));
            Assert.Equal("好人", same);
            manager.CheckFilterWordAndReplace("笨蛋蛋", out masked, true, '*');
            Assert.Equal("**蛋", masked);

            // A word that another word starts: the longest word that ended is masked.
            Assert.Null(ConfigMaskWords.LoadConfig("ID,MaskWord\n1,笨蛋\n2,笨蛋猪\n"));
            new SensitiveWordManager().CheckFilterWordAndReplace("笨蛋猪", out masked, true, '*');
            Assert.Equal("***", masked);
            // The longer word never completes here, so the shorter one that did end is masked.
            Assert.Null(ConfigMaskWords.LoadConfig("ID,MaskWord\n1,笨蛋\n2,笨蛋猪头\n"));
            new SensitiveWordManager().CheckFilterWordAndReplace("笨蛋猪x", out masked, true, '*');
            Assert.Equal("**猪x", masked);
        }

        [Fact]
        public void LFDataRoundTripsATableAndRefusesBadJson()
        {
            var data = new LFData();
            data.Add("name", "张三");
            data.Add("sex", 2);
            var inner = new LFData();
            inner["s"] = 12.5;
            data.Add("rank", inner);
            var read = new LFData();
            Assert.Equal(0, read.ReadFromJson(data.ToJson()));
            Assert.True(read.IsTable());
            Assert.Equal("张三", (string)read["name"]);
            Assert.Equal(2, (int)read["sex"]);
            Assert.Equal(12.5, read["rank"]["s"].asDouble());
            var keys = new List<string>();
            foreach (var pair in read) keys.Add(pair.Key);
            Assert.Equal(new[] { "name", "sex", "rank" }, keys);
            // A missing key yields a value that is simply not a string; only the int cast below
            // throws.
            Assert.False(read["missing"].IsString());

            Assert.True(new LFData().ReadFromJson("{\"a\":") < 0);
            Assert.Throws<InvalidCastException>(() => (int)read["missing"]);
        }

        private class Toggle : ToggleItem
        {
            public Toggle(int key) : base(key)
            {
                mOnObj = new GameObject("on" + key);
                mOffObj = new GameObject("off" + key);
            }

            public bool IsOn => mOnObj.activeSelf && !mOffObj.activeSelf;

            public void Click() => OnClickToggle();
        }

        [Fact]
        public void ToggleGroupKeepsOneToggleOn()
        {
            var selected = new List<int>();
            var toggles = new Dictionary<int, ToggleItem> { { 1, new Toggle(1) }, { 2, new Toggle(2) } };
            // Creating the group turns key 1 on and reports it, a click on 2 switches and reports
            // 2, and a second click on the selected toggle reports nothing, so selected ends as 1,
            // 2.
            var group = new ToggleItemsGroup(toggles, 1, selected.Add);
            var one = (Toggle)toggles[1];
            var two = (Toggle)toggles[2];
            Assert.True(one.IsOn);
            two.Click();
            Assert.True(two.IsOn);
            Assert.False(one.IsOn);
            two.Click();
            Assert.Equal(new[] { 1, 2 }, selected);
            two.OnRelease();
            Assert.Null(group.GetToggleItem(2));
        }
    }
}
