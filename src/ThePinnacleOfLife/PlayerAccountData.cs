/*
 * Holds the signed-in player's profile and progress, with helpers to copy it, reset progress and
 * push the total score to the server's Rank list; PlayerRecordData is a separate flat snapshot of
 * a game in progress. UpdateRankingData chains two server calls: a save that sends the score,
 * then, only if the save succeeds, a ranking read that stores the player's order.
 */
using System.Collections.Generic;
using System;
using GameFramework;
using static ThePinnacleOfLife.LFServerComponent;

namespace ThePinnacleOfLife
{
    [Serializable]
    public class PlayerAccountData
    {
        public enum E_Sex
        {
            None,
            Male,
            Female
        }

        public string Id
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public E_Sex Sex
        {
            get; set;
        }

        public int JobTitle
        {
            get; set;
        }

        public int Vehicle
        {
            get; set;
        }

        public int House
        {
            get; set;
        }

        public Dictionary<int, int> PropLevelDic
        {
            get; set;
        }

        public int Mate
        {
            get; set;
        }

        public long TotalScore
        {
            get; set;
        }

        /// <summary>
        /// Filled from the server by UpdateRankingData; Clone does not copy it and ResetData does
        /// not clear it.
        /// </summary>
        public int RankOrder = 0;

        public List<GetRankingListSt> RankList
        {
            get; set;
        }

        /// <summary>
        /// The collections are created here so that PropLevelDic and RankList start non-null for a
        /// fresh account.
        /// </summary>
        public PlayerAccountData(string id, string name, E_Sex sex)
        {
            Id = id;
            Name = name;
            Sex = sex;
            PropLevelDic = new Dictionary<int, int>();
            RankList = new List<GetRankingListSt>();
        }

        /// <summary>
        /// Copies every profile and progress field except RankList and RankOrder. PropLevelDic is
        /// copied entry by entry into this object's own dictionary, so later changes to preData do
        /// not leak in, and it is left untouched when preData has none.
        /// </summary>
        public void Clone(PlayerAccountData preData)
        {
            if (preData == null)
            {
                return;
            }

            Id = preData.Id;
            Name = preData.Name;
            Sex = preData.Sex;
            JobTitle = preData.JobTitle;
            Vehicle = preData.Vehicle;
            House = preData.House;
            if (PropLevelDic == null)
            {
                PropLevelDic = new Dictionary<int, int>();
            }
            if (preData.PropLevelDic != null)
            {
                PropLevelDic.Clear();
                foreach (var item in preData.PropLevelDic)
                {
                    PropLevelDic.Add(item.Key, item.Value);
                }
            }
            Mate = preData.Mate;
            TotalScore = preData.TotalScore;
        }

        /// <summary>
        /// Sends one Rank entry scored by TotalScore, with sex as an int and the name in its data,
        /// and "{}" as the save text. action runs after the ranking read answers, whether or not
        /// that read succeeded, but never when the save fails.
        /// </summary>
        public void UpdateRankingData(Action action = null)
        {
            var rankingListSt = new SetRankingListSt();
            var rankData = new LFData();
            rankData.Add("sex", (int)Sex);
            rankData.Add("name", Name);
            rankingListSt.rank_name = "Rank";
            rankingListSt.rank_score = TotalScore;
            rankingListSt.rank_data = rankData.ToJson();
            List<SetRankingListSt> lst = new List<SetRankingListSt>(1);
            lst.Add(rankingListSt);
            LFServerComponent.SaveData(Id, "{}", lst, (string uid, bool isOk, string data) =>
            {
                if (isOk)
                {
                    ReadRankingList((int order) =>
                    {
                        RankOrder = order;
                        if (action != null)
                        {
                            action();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Resets progress but keeps Id, Name, Sex and the ranking fields; PropLevelDic must be
        /// non-null here.
        /// </summary>
        public void ResetData()
        {
            JobTitle = 0;
            Vehicle = 0;
            House = 0;
            Mate = 0;
            PropLevelDic.Clear();
            TotalScore = 0;
        }
    }

    /// <summary>
    /// Snapshot written to the local record file; unlike PlayerAccountData, TotalScore is a string
    /// and PropLevelDic has string keys.
    /// </summary>
    [Serializable]
    public class PlayerRecordData
    {
        public List<GameMapCell> mCurPlacedMapCells;
        public int[] mCachedCardIdsArray;
        public GamePreviewCell PreviewCell;
        public GameTempStorageCell StorageCell;
        public GameTreasureBoxCell TreasureBox;
        public bool NeedCreateExFriend;
        public int stepSinceMergeMate;
        public string Id;
        public string Name;
        public PlayerAccountData.E_Sex Sex;
        public Dictionary<string, int> PropLevelDic;
        public int Mate;
        public string TotalScore;
    }
}
