/*
 * Talks to a remote server through HTTP form posts to load and save a player's data and to read a
 * named ranking list, reporting every result through a callback rather than a return value. The
 * static entry points forward to the instance stored in Awake and run a coroutine on it, so the
 * component must have woken in the scene before any of them is called. Payloads in both directions
 * use the form md5hex|base64, checked by GetWebContext on the way in; server replies start with O:
 * on success or E: followed by an error message.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class LFServerComponent : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector; Awake appends each endpoint name to it once, so changes made after
        /// Awake do not reach the derived addresses.
        /// </summary>
        public string ServerUrl;

        private string LoadDataUrl;
        private string SaveDataUrl;
        private string LoadRankingListUrl;

        /// <summary>
        /// Set by the most recent Awake; every static method routes through it.
        /// </summary>
        private static LFServerComponent Instance;

        void Awake()
        {
            Instance = this;
            LoadDataUrl = ServerUrl + "/load_data.php";
            SaveDataUrl = ServerUrl + "/save_data.php";
            LoadRankingListUrl = ServerUrl + "/load_ranking_list.php";
        }

        /// <summary>
        /// Bad base64 gives null instead of an exception, so GetWebContext can report the data as
        /// unreadable.
        /// </summary>
        private byte[] FromBase64String(string s)
        {
            try
            {
                return Convert.FromBase64String(s);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lowercase hex of the MD5 digest, two characters per byte (0x0A becomes 0a), so the
        /// result is always 32 characters.
        /// </summary>
        private string get_md5(byte[] byt)
        {
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(byt);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.AppendFormat("{0:x2}", retVal[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Expects exactly one '|' between an MD5 hex string and base64 data; any other count
        /// returns null. The hash is recomputed over the decoded bytes and compared with the
        /// lowercased sent hash, and only a match returns the bytes as UTF-8 text.
        /// </summary>
        private string GetWebContext(string msg)
        {
            string[] opArr = msg.Split('|');
            if (opArr == null || opArr.Length != 2)
            {
                return null;
            }

            byte[] lstMem = FromBase64String(opArr[1]);
            if (lstMem == null)
            {
                return null;
            }

            if (get_md5(lstMem) != opArr[0].ToLower())
            {
                Debug.LogError("md5 failed! data broken");
                return null;
            }

            return Encoding.UTF8.GetString(lstMem);
        }

        /// <summary>
        /// Posts uid and calls the callback exactly once on every path, with either the verified
        /// reply text or an error string.
        /// </summary>
        private IEnumerator ie_LoadData(string uid, SGS_Callback loadcbk)
        {
            WWWForm form = new WWWForm();
            form.AddField("uid", uid);
            WWW www = new WWW(LoadDataUrl, form);
            yield return www;
            // Transport errors go to the callback as they are, before the reply body is read.
            if (www.error != null)
            {
                // Error
                loadcbk(uid, false, www.error);
                yield break;
            }

            // The body after O: must pass GetWebContext; E: carries the server's own message, and
            // any other reply is passed back whole so it can be inspected.
            if (www.text.StartsWith("O:"))
            {
                string msg = www.text.Substring(2);
                msg = GetWebContext(msg);
                if (msg == null)
                {
                    loadcbk(uid, false, "return data can't read");
                    yield break;
                }

                loadcbk(uid, true, msg);
                yield break;
            }
            else if (www.text.Length >= 2 && www.text.StartsWith("E:"))
            {
                loadcbk(uid, false, www.text.Substring(2));
                yield break;
            }

            loadcbk(uid, false, "return error can't read: msg=" + www.text);
        }

        /// <summary>
        /// Sends the save text and a JSON table of ranking entries, each encoded as md5|base64 the
        /// same way replies are decoded. Entries are keyed by rank_name and hold su, s and d for
        /// sub-id, score and extra data; a null list still sends an empty table. On success the
        /// callback gets null data.
        /// </summary>
        private IEnumerator ie_SaveData(string uid, string saved, List<SetRankingListSt> rankinglist, SGS_Callback loadcbk)
        {
            WWWForm form = new WWWForm();
            form.AddField("uid", uid);

            byte[] byt = System.Text.Encoding.UTF8.GetBytes(saved);
            form.AddField("data", string.Format("{0}|{1}", get_md5(byt), Convert.ToBase64String(byt)));

            var rankingData = new LFData();
            rankingData.MakeTable();
            if (rankinglist != null)
            {
                for (var i = 0; i < rankinglist.Count; i++)
                {
                    var rank = rankinglist[i];
                    var rankData = new LFData();
                    rankData["su"] = rank.rank_subuid;
                    rankData["s"] = rank.rank_score;
                    rankData["d"] = rank.rank_data;

                    rankingData.Add(rank.rank_name, rankData);
                }
            }
            var rankjson = rankingData.ToJson();

            byte[] byt2 = System.Text.Encoding.UTF8.GetBytes(rankjson);
            form.AddField("ranks", string.Format("{0}|{1}", get_md5(byt2), Convert.ToBase64String(byt2)));

            WWW www = new WWW(SaveDataUrl, form);
            yield return www;
            if (www.error != null)
            {
                // Error
                loadcbk(uid, false, www.error);
                yield break;
            }

            if (www.text.StartsWith("O:"))
            {
                loadcbk(uid, true, null);
                yield break;
            }
            else if (www.text.Length >= 2 && www.text.StartsWith("E:"))
            {
                loadcbk(uid, false, www.text.Substring(2));
                yield break;
            }

            loadcbk(uid, false, "return error can't read: msg=" + www.text);
        }

        /// <summary>
        /// On success the verified reply is a table with myorder, count, myscore, optional mydata,
        /// and data, which is itself a JSON string holding the entries.
        /// </summary>
        private IEnumerator ie_LoadRankingListData(string uid, string subuid, string rankname, int rankfrom, int rankto, SGS_RankingListCallback loadcbk)
        {
            WWWForm form = new WWWForm();
            form.AddField("uid", uid);
            form.AddField("subuid", subuid);
            form.AddField("ranking", rankname);
            form.AddField("from", rankfrom);
            form.AddField("to", rankto);

            WWW www = new WWW(LoadRankingListUrl, form);
            yield return www;
            if (www.error != null)
            {
                // Error
                loadcbk(uid, rankname, false, www.error, null, 0, 0, null);
                yield break;
            }

            if (www.text.StartsWith("O:"))
            {
                string msg = www.text.Substring(2);
                msg = GetWebContext(msg);
                if (msg == null)
                {
                    loadcbk(uid, rankname, false, "return data can't read", null, 0, 0, null);
                    yield break;
                }

                var jroot = new LFData();
                // Text that does not parse, or cannot be treated as a table, is rejected here.
                if (jroot.ReadFromJson(msg) < 0 || jroot.IsTableAble() == false)
                {
                    loadcbk(uid, rankname, false, "return json can't read", null, 0, 0, null);
                    yield break;
                }

                List<GetRankingListSt> list = new List<GetRankingListSt>();
                int myorder = 0;
                int count = 0;
                GetRankingListSt myscore = null;

                // When IsTable is false, the fields are not read and success is reported with an
                // empty list, zero counts and a null myscore.
                if (jroot.IsTable())
                {
                    // Any failure while reading these fields is caught and reported as one error,
                    // so the callback never receives a partly filled list.
                    try
                    {
                        myorder = (int)jroot["myorder"];
                        count = (int)jroot["count"];
                        myscore = new GetRankingListSt();
                        myscore.rank_uid = uid;
                        myscore.rank_score = (double)jroot["myscore"];
                        myscore.rank_data = null;
                        // mydata is optional; rank_data stays null unless it is a string.
                        if (jroot["mydata"].IsString())
                        {
                            myscore.rank_data = (string)jroot["mydata"];
                        }
                        var rankData = new LFData();
                        if (rankData.ReadFromJson((string)jroot["data"]) < 0)
                        {
                            throw new Exception("json err");
                        }

                        foreach (var item in rankData)
                        {
                            var rank = new GetRankingListSt();
                            rank.rank_score = item.Value["s"].asDouble();
                            rank.rank_subuid = item.Value["su"].asString();
                            rank.rank_data = item.Value["d"].asString();
                            rank.rank_uid = item.Value["u"].asString();
                            list.Add(rank);
                        }
                    }
                    catch
                    {
                        loadcbk(uid, rankname, false, "return json data can't read", null, 0, 0, null);
                        yield break;
                    }
                }

                // Success passes an empty error string; every failure passes a null list and null
                // myscore with zero counts.
                loadcbk(uid, rankname, true, "", list, count, myorder, myscore);
                yield break;
            }
            else if (www.text.Length >= 2 && www.text.StartsWith("E:"))
            {
                loadcbk(uid, rankname, false, www.text.Substring(2), null, 0, 0, null);
                yield break;
            }

            loadcbk(uid, rankname, false, "return error can't read: msg=" + www.text, null, 0, 0, null);
        }

        /// <summary>
        /// The callback may run frames later, once the request completes on the coroutine.
        /// </summary>
        static public void LoadData(string uid, SGS_Callback loadcbk)
        {
            Instance.StartCoroutine(Instance.ie_LoadData(uid, loadcbk));
        }

        static public void SaveData(string uid, string saved, List<SetRankingListSt> rankinglist, SGS_Callback loadcbk)
        {
            Instance.StartCoroutine(Instance.ie_SaveData(uid, saved, rankinglist, loadcbk));
        }

        static public void LoadRankingListData(string uid, string subuid, string rankname, int rankfrom, int rankto, SGS_RankingListCallback loadcbk)
        {
            Instance.StartCoroutine(Instance.ie_LoadRankingListData(uid, subuid, rankname, rankfrom, rankto, loadcbk));
        }

        /// <summary>
        /// Fetches ranks 0 to 100 of the Rank list for the current account with no sub-id. The
        /// account's RankList is replaced only when a list came back, and clearing the old list
        /// first also empties it for anyone still holding it; action runs even on failure, then
        /// receiving myorder 0.
        /// </summary>
        static public void ReadRankingList (Action<int> action = null)
        {
            LFServerComponent.LoadRankingListData(GameEntry.PlayerAccount.AccountData.Id.ToString(), "", "Rank", 0, 100, (string uid, string rankname, bool isOk, string errout, List<GetRankingListSt> rankinglist, int rankcount, int myorder, GetRankingListSt myrank) =>
            {
                if (rankinglist != null)
                {
                    GameEntry.PlayerAccount.AccountData.RankList.Clear();
                    GameEntry.PlayerAccount.AccountData.RankList = rankinglist;
                }
                if (action != null)
                {
                    action(myorder);
                }
            });
        }

        /// <summary>
        /// Outgoing ranking entry; rank_name selects the list and becomes the entry's key in the
        /// saved table.
        /// </summary>
        public class SetRankingListSt
        {
            public string rank_subuid;
            public string rank_name;
            public double rank_score;
            public string rank_data;

            public SetRankingListSt(string _rank_name = null, double _rank_score = 0, string _rank_data = null, string _rank_subuid = "")
            {
                rank_name = _rank_name;
                rank_score = _rank_score;
                rank_data = _rank_data;
                rank_subuid = _rank_subuid;
            }
        }

        /// <summary>
        /// Incoming ranking entry as read from the server's reply; rank_uid is filled from each
        /// entry's u field.
        /// </summary>
        public class GetRankingListSt
        {
            public string rank_uid;
            public string rank_subuid;
            public double rank_score;
            public string rank_data;

            public GetRankingListSt(string _rank_subuid = null, double _rank_score = 0, string _rank_data = null, string _rank_uid = null)
            {
                rank_uid = _rank_uid;
                rank_subuid = _rank_subuid;
                rank_score = _rank_score;
                rank_data = _rank_data;
            }
        }

        /// <summary>
        /// On success data carries the loaded text for a load and null for a save; on failure it
        /// carries the error message.
        /// </summary>
        public delegate void SGS_Callback(string uid, bool isok, string data);

        // rankfrom 表示起始排名 0表示第一名
        // rankto 表示结束排名
        // uid表示这次查询的发起者 subuid用来表示uid的子模块
        // errout 返回错误原因
        public delegate void SGS_RankingListCallback(string uid, string rankname, bool isok, string errout, List<GetRankingListSt> rankinglist, int rankcount, int myorder, GetRankingListSt myrank);
    }
}
