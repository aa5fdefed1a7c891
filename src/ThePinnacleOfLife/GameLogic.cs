/*
 * Runs a card-merging game on a 7-row by 6-column board. It builds the game state, handles the
 * clicks the UI forwards from the map, preview card, storage slot, treasure box and prop buttons,
 * and sends each change back to the UI. Clicking an empty cell places the preview card as a
 * tentative Preset and highlights what it would merge with. Clicking that cell again commits the
 * card, then merges, scores, adjusts levels, draws the next preview card and checks for game over.
 * Merges and recycles first store a snapshot of the affected cells, the preview card and the
 * account, so the Undo prop can roll back one step. A per-frame countdown refills the treasure
 * box, and SaveRecord and LoadRecord persist the board, the queued preview cards and the account.
 */
using GameFramework.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// Holds all state for one session. Initialize must run first. The UI-dependent methods need
    /// mGameUI, which is set only when OnOpenUISuccess sees the GameUI form open. The class also
    /// implements IGuidanceLogic so the guidance system can find target transforms and hook step
    /// starts and the end of guidance.
    /// </summary>
    public class GameLogic : IGuidanceLogic
    {
        //DATA
        public bool b_GameStartFlag { get; private set; }
        /// <summary>
        /// Set by GameOver. It keeps GameOver from running twice and stops CheckNeedCreateExFirend
        /// from placing cards after the game has ended.
        /// </summary>
        public bool b_GameEndFlag { get; private set; }
        /// <summary>
        /// True while a tentative Preset card sits on mCachedSelectCell. ResetPreviewFlags reads it
        /// to know that the card must be removed before any other action.
        /// </summary>
        private bool b_IsPreviewFlag;
        /// <summary>
        /// True while mCachedSelectCell shows a Precycle preview waiting for a second click to
        /// confirm the recycle.
        /// </summary>
        private bool b_IsPreviewRecycleFlag;
        /// <summary>
        /// Becomes true after the first successful EnsureMerge. While it is false,
        /// CheckEnsureMergeCells keeps the merge previews on the two special cells, and DoCellMerge
        /// applies the score multiplier and stores Mate.
        /// </summary>
        private bool b_HasMergeMate;
        /// <summary>
        /// Marks an ex card as pending. It is placed on a random empty cell once stepSinceMergeMate
        /// reaches the configured ExAppearStep.
        /// </summary>
        private bool b_NeedCreateExFriend;
        /// <summary>
        /// Moves counted since the pending ex card was armed. CheckNeedCreateExFirend increments it
        /// and UnDo steps it back.
        /// </summary>
        private int stepSinceMergeMate;
        /// <summary>
        /// Filled by GameMap.CheckCanMerge. The code treats the last entry as the cell being placed
        /// and reads type and level from the second-to-last entry.
        /// </summary>
        private List<GameMapCell> mCachedMergeCellList = new List<GameMapCell>();
        /// <summary>
        /// Preview card ids set aside by ReplacePreviewCellItemData. GeneratePreviewObject pops
        /// these before drawing random cards, so a replaced card comes back after the replacement
        /// is used.
        /// </summary>
        private Stack<int> mCachedPreviewItemStack = new Stack<int>();
        /// <summary>
        /// Pre-action copies of every cell the last merge, recycle or ex-card placement changed. A
        /// non-empty list means Undo is available, and UnDo clears it, so only one step can be
        /// undone.
        /// </summary>
        private List<GameMapCell> mUndoCacheCellList = new List<GameMapCell>();
        /// <summary>
        /// Passed to GameMap and the UI, and used as loop bounds when the whole map is redrawn.
        /// </summary>
        private const int RowsCount = 7;
        private const int ColsCount = 6;
        /// <summary>
        /// Seconds between countdown label updates, so the label does not redraw every frame.
        /// </summary>
        private const float CountDownRefreshTime = 0.3f;
        /// <summary>
        /// Time left before the next label update. Setting it to 0 forces the label to update on
        /// the next frame.
        /// </summary>
        private float curCountDownShowLeftTime;
        /// <summary>
        /// The cell under a Preset or Precycle preview, or the special cell awaiting the
        /// EnsureMerge confirmation. It is null when nothing is selected.
        /// </summary>
        private GameMapCell mCachedSelectCell;
        /// <summary>
        /// Preview card as it was before the last undoable action. UnDo puts it back into the
        /// preview slot.
        /// </summary>
        private GamePreviewCell mUndoCachePreviewCell;
        /// <summary>
        /// Set only when the last DoCellMerge gained the Mate, so UnDo knows to clear
        /// b_HasMergeMate.
        /// </summary>
        private bool b_NeedUndoMergeMateFlag;
        /// <summary>
        /// Set when the last CheckNeedCreateExFirend call placed an ex card, so UnDo can re-arm
        /// b_NeedCreateExFriend.
        /// </summary>
        private bool b_NeedUndoCreateExFriend;
        /// <summary>
        /// Receives a Clone of the live account before each merge or recycle. UnDo copies it back.
        /// </summary>
        private PlayerAccountData mUndoCachePlayerAccountData;
        //UI数据
        private GameMap mGameMap;
        private GamePreviewCell mPreviewCell;
        private GameTempStorageCell mTempStoreCell;
        private GameTreasureBoxCell mTreasureBox;
        /// <summary>
        /// Null until OnOpenUISuccess runs, and set to null again by GameOver.
        /// </summary>
        private GameUI mGameUI;

        //TIPS
        private const string TreasureBoxNotAvaliableStr = "当前宝箱不可用，请等待倒计时结束";
        private const string UseRecycleStr = "只能用吸尘器赶走Ta";
        private const string CantUndoStr = "当前操作无法撤销";
        private const string GuidanceEndStr = "引导结束，游戏开始";
        private const string ExFriendAppearStr = "前任出现";
        /// <summary>
        /// Format placeholders: {0} is the clicked card's name, {1} is the next-level card's name
        /// and {2} is the bonus percentage computed in ClickOnPlacedCell.
        /// </summary>
        private const string OppositeSexMergeStr = "{0}与越高职位的人合成\n提升身价越高\n是否合成{1}职位 当前身价加成{2} %";
        /// <summary>
        /// {0} is the clicked special card's name and {1} is the name of the level-1 counterpart
        /// card.
        /// </summary>
        private const string OppositeSexCantMergeStr = "{0}与越高职位的人合成\n提升身价越高\n选择{0}合成之后{1}将消失";
        /// <summary>
        /// {0} is the name of the preview card that could not merge.
        /// </summary>
        private const string ALLMergeTypeCantMergeStr = "当前位置不可合成，继续放置{0}卡片将随机产生一只卡片，是否继续？";
        private const string SaveContentStr = "保存成功";

        #region 初始化
        //初始化
        public void Initialize()
        {
            // Subscribes before the UI is opened, so the open-success event for MainGameUI is
            // caught. ShutDown removes this handler.
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUISuccess);
            b_GameStartFlag = b_GameEndFlag = false;
            // State is reset before the UI is requested, so the first refresh in GameStart reads
            // freshly built data.
            InitGameData();
            OpenGameUI();
        }
        /// <summary>
        /// Does nothing until the UI exists and has preloaded its sprites, so callers can retry it.
        /// GameStart ignores every call after the first.
        /// </summary>
        public void CheckGameStart()
        {
            if (mGameUI == null || mGameUI.bPreloadSpritesFlag == false)
            {
                return;
            }
            GameStart();
        }
        #endregion

        #region 帧更新
        public void OnGameUpdate(float elapseSeconds, float realElapseSeconds)
        {
            // Only the treasure box countdown depends on frame time. The pause it honours comes
            // from b_UpdateTimeFlag.
            RefreshTreasureBoxTime(elapseSeconds);
        }
        #endregion

        #region 收尾
        public void ShutDown()
        {
            // Removes the handler added in Initialize.
            GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUISuccess);
        }
        #endregion

        #region 游戏数据逻辑
        private void InitGameData()
        {
            // Clears the merge cache, the queued preview cards and the undo data, so nothing
            // carries over from an earlier session.
            mCachedMergeCellList.Clear();
            mCachedPreviewItemStack.Clear();
            mUndoCacheCellList.Clear();
            mUndoCachePreviewCell = null;
            b_NeedUndoMergeMateFlag = false;
            b_NeedUndoCreateExFriend = false;

            var saveAccount = GameEntry.PlayerAccount.AccountData;
            // Dictionary.Add throws on a duplicate key, so this line depends on ResetData leaving
            // key 1 absent. Key 1 is the job type that CheckLevelUp maps to JobTitle, so the
            // player starts at job level 1.
            saveAccount.ResetData();
            saveAccount.JobTitle = 1;
            saveAccount.PropLevelDic.Add(1, 1);
            // A separate account object used only as the undo snapshot. It shares the player's id,
            // name and sex.
            mUndoCachePlayerAccountData = new PlayerAccountData(saveAccount.Id, saveAccount.Name, saveAccount.Sex);

            //UI数据初始化
            mGameMap = new GameMap(RowsCount, ColsCount);
            mPreviewCell = new GamePreviewCell();
            // The preview slot starts Placed because it always holds a card to place. The storage
            // slot and the treasure box start Empty.
            mPreviewCell.CurStatus = GameCellStatus.Placed;
            mTempStoreCell = new GameTempStorageCell();
            mTempStoreCell.CurStatus = GameCellStatus.Empty;
            // FreeTime counts the storage uses left. ADTime is how many uses one ad adds.
            mTempStoreCell.FreeTime = GameEntry.Config.GetInt("SaveFreeTime");
            mTempStoreCell.ADTime = GameEntry.Config.GetInt("SaveADTime");
            mTempStoreCell.IsAvaliable = true;
            mTreasureBox = new GameTreasureBoxCell();
            mTreasureBox.CurStatus = GameCellStatus.Empty;
            // The first unlock of the box waits TreasureBoxOpenTime seconds. Later rerolls use
            // TreasureBoxRandomTime instead, as set in GenerateTreasureBoxItem.
            mTreasureBox.f_CountDownTime = GameEntry.Config.GetFloat("TreasureBoxOpenTime");
            curCountDownShowLeftTime = 0;
            mTreasureBox.FreeTimes = GameEntry.Config.GetInt("TreasureBoxFreeTime");
            // The box cannot be used until the first countdown ends, but the timer runs from the
            // start.
            mTreasureBox.b_IsAvaliableFlag = false;
            mTreasureBox.b_UpdateTimeFlag = true;

            //预览数据Flag初始化
            mCachedSelectCell = null;
            b_IsPreviewFlag = false;
            b_IsPreviewRecycleFlag = false;
            b_HasMergeMate = false;
            b_NeedCreateExFriend = false;
            stepSinceMergeMate = 0;
        }

        //刷新整个地图
        private void GameStart()
        {
            // GameStart is one-shot. A repeated CheckGameStart call after the UI is ready has no
            // effect.
            if (b_GameStartFlag == true)
            {
                return;
            }

            // The special ensure-merge cards are created before the full redraw, so they appear
            // with the rest of the board.
            mGameMap.CreateEnsureMergeCells();
            RefreshGameMapCellShowAll();
            RefreshStorageCellShow();
            mGameUI.RefreshTreasureBoxShow(mTreasureBox);
            mGameUI.SetCellNonSelect();
            // The first random preview comes from the generation table for JobTitle 1, which
            // InitGameData set.
            GeneratePreviewObject();
            b_GameStartFlag = true;
            // A saved record replaces the fresh board and skips guidance. The record is deleted
            // right after loading, so it can only be resumed once.
            if (GameEntry.PlayerAccount.UseRecord == true)
            {
                LoadRecord();
                GameEntry.PlayerAccount.UseRecord = false;
                //加载后清除存档，只有退出游戏前保存才记录，防止回退到之前的存档
                GameEntry.PlayerAccount.ClearGameRecord();
                return;
            }
            // Guidance starts only in a new game with no record to load.
            if (GameEntry.Guidance.NeedDoGuide == true)
            {
                GameEntry.Guidance.StartGuidance(this);
                return;
            }
        }

        //游戏结束
        private void GameOver()
        {
            // Guard so the settlement form opens only once, even if several paths detect game
            // over.
            if (b_GameEndFlag == true)
            {
                return;
            }

            // After this, mGameUI is null, and b_GameEndFlag is the flag later steps check.
            if (mGameUI != null)
            {
                GameEntry.UI.CloseUIForm(mGameUI);
                mGameUI = null;
            }

            // The record is deleted so a finished game cannot be resumed.
            GameEntry.PlayerAccount.ClearGameRecord();

            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("Settlement"), "Settlement");
            b_GameEndFlag = true;
        }
        /// <summary>
        /// GM测试代码，生成对应ID卡片
        /// </summary>
        private void GMGeneratePreviewObject(int index)
        {
            // Any pending preview is cleared before the preview slot is overwritten with the
            // requested id.
            ResetPreviewFlags();
            mPreviewCell.ShowDataIndex = index;
            RefreshPreviewCellShow();
        }
        #endregion

        #region UI界面逻辑
        private void OpenGameUI()
        {
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("MainGameUI"), "MainGame");
        }

        /// <summary>
        /// Reacts to any form whose Logic is a GameUI. It stores that form and hands it the click
        /// callbacks, which route back into this class.
        /// </summary>
        private void OnOpenUISuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = e as OpenUIFormSuccessEventArgs;
            if(ne!=null && ne.UIForm.Logic is GameUI)
            {
                mGameUI = ne.UIForm.Logic as GameUI;
                mGameUI.InitilizeMapUI(RowsCount, ColsCount, OnClickGameMapCell, OnClickPropItem, OnClickTreasureBoxItem,
                    OnClickStorageCell,SaveRecord);

                //Editor测试接口
                mGameUI.GMGeneratePreview = GMGeneratePreviewObject;
            }
        }

        private void RefreshGameMapCellShowAll()
        {
            // Redraws all 42 cells, row by row.
            for (int i = 0; i < RowsCount; i++)
            {
                for (int j = 0; j < ColsCount; j++)
                {
                    mGameUI.RefreshMapCellShow(mGameMap.FindCell(i, j));
                }
            }
        }

        private void RefreshPreviewCellShow()
        {
            mGameUI.RefreshPreviewCellShow(mPreviewCell);
        }

        private void RefreshStorageCellShow()
        {
            mGameUI.RefreshStorageCellShow(mTempStoreCell);
        }
        #endregion

        #region 记录存取
        private void SaveRecord()
        {
            // Open previews are cleared first, so no Preset or Precycle cell is written into the save.
            ResetPreviewFlags();
            PlayerRecordData saveData = new PlayerRecordData();



            // Only non-empty cells are written. LoadRecord writes them back over the board.
            mGameMap.RecordNotEmptyCells(ref saveData.mCurPlacedMapCells);
            // The id array stays null when no preview cards are queued, and LoadRecord checks for
            // that.
            if (mCachedPreviewItemStack.Count > 0)
            {
                saveData.mCachedCardIdsArray = new int[mCachedPreviewItemStack.Count];
                // Stack.CopyTo writes in pop order, top first. For example, pushing A then B gives
                // the array [B, A]. LoadRecord pushes from the last index down, so B is again on
                // top.
                mCachedPreviewItemStack.CopyTo(saveData.mCachedCardIdsArray,0);
            }
            saveData.PreviewCell = mPreviewCell;
            saveData.StorageCell = mTempStoreCell;
            saveData.TreasureBox = mTreasureBox;
            saveData.NeedCreateExFriend = b_NeedCreateExFriend;
            saveData.stepSinceMergeMate = stepSinceMergeMate;
            

            // Integer keys are saved as strings. LoadRecord turns them back into ints with
            // int.Parse.
            saveData.PropLevelDic = new Dictionary<string, int>();
            foreach (KeyValuePair<int, int> item in GameEntry.PlayerAccount.AccountData.PropLevelDic)
            {
                saveData.PropLevelDic.Add(item.Key.ToString(), item.Value);
            }

            var accountdata = GameEntry.PlayerAccount.AccountData;
            saveData.Id = accountdata.Id;
            saveData.Name = accountdata.Name;
            saveData.Sex = accountdata.Sex;
            saveData.Mate = GameEntry.PlayerAccount.AccountData.Mate;
            // The score is saved as text and restored with long.Parse.
            saveData.TotalScore = GameEntry.PlayerAccount.AccountData.TotalScore.ToString();

            GameEntry.PlayerAccount.SaveGameRecord(saveData);
            GameEntry.TipsWindow.ShowHintTips(SaveContentStr, "提示");
        }

        private void LoadRecord()
        {
            // The saved board is applied only if it holds at least one cell. Otherwise the fresh
            // board from GameStart stays.
            PlayerRecordData loadData =  GameEntry.PlayerAccount.LoadGameRecord();

            //地图为空时不加载地图
            if (loadData.mCurPlacedMapCells != null && loadData.mCurPlacedMapCells.Count > 0)
            {
                //清除初始地图数据
                mGameMap.FirstLoveCell.CurStatus = GameCellStatus.Empty;
                // The two special cards that GameStart placed are emptied first. Any saved special
                // cards come back with the saved cell list below.
                mGameMap.FirstLoveCell.ShowDataIndex = 0;
                mGameUI.RefreshMapCellShow(mGameMap.FirstLoveCell);
                mGameMap.OppositeSexCell.CurStatus = GameCellStatus.Empty;
                mGameMap.OppositeSexCell.ShowDataIndex = 0;
                mGameUI.RefreshMapCellShow(mGameMap.OppositeSexCell);
                foreach (GameMapCell item in loadData.mCurPlacedMapCells)
                {
                    // Values are copied into the map's own cell objects, found by row and column,
                    // so the map keeps its own instances.
                    GameMapCell mapCell = mGameMap.FindCell(item.RowIndex, item.ColIndex);
                    mapCell.CurStatus = item.CurStatus;
                    mapCell.ShowDataIndex = item.ShowDataIndex;
                }
                mGameUI.RefreshMapCellShow(loadData.mCurPlacedMapCells, false);
                // Runs only after every saved cell has been written back.
                mGameMap.RedirectMateCells();
            }

            // The stack is rebuilt in reverse array order so the saved top card pops first again.
            mCachedPreviewItemStack.Clear();
            if (loadData.mCachedCardIdsArray != null && loadData.mCachedCardIdsArray.Length>0)
            {
                for (int i = loadData.mCachedCardIdsArray.Length-1; i >=0; i--)
                {
                    mCachedPreviewItemStack.Push(loadData.mCachedCardIdsArray[i]);
                }
            }

            // Status and card id are copied field by field into the existing objects, which the UI
            // refresh calls then display.
            mPreviewCell.CurStatus = loadData.PreviewCell.CurStatus;
            mPreviewCell.ShowDataIndex = loadData.PreviewCell.ShowDataIndex;
            mGameUI.RefreshPreviewCellShow(mPreviewCell);

            mTempStoreCell.CurStatus = loadData.StorageCell.CurStatus;
            mTempStoreCell.ShowDataIndex = loadData.StorageCell.ShowDataIndex;
            mTempStoreCell.IsAvaliable = loadData.StorageCell.IsAvaliable;
            mTempStoreCell.ADTime = loadData.StorageCell.ADTime;
            mTempStoreCell.FreeTime = loadData.StorageCell.FreeTime;
            mGameUI.RefreshStorageCellShow(mTempStoreCell);

            mTreasureBox.CurStatus = loadData.TreasureBox.CurStatus;
            mTreasureBox.ShowDataIndex = loadData.TreasureBox.ShowDataIndex;
            mTreasureBox.b_UpdateTimeFlag = loadData.TreasureBox.b_UpdateTimeFlag;
            mTreasureBox.b_IsAvaliableFlag = loadData.TreasureBox.b_IsAvaliableFlag;
            mTreasureBox.FreeTimes = loadData.TreasureBox.FreeTimes;
            // The remaining countdown is restored too, so the box timer resumes where it stopped.
            mTreasureBox.f_CountDownTime = loadData.TreasureBox.f_CountDownTime;
            mGameUI.RefreshTreasureBoxShow(mTreasureBox);

            b_NeedCreateExFriend = loadData.NeedCreateExFriend;
            stepSinceMergeMate = loadData.stepSinceMergeMate;

            GameEntry.PlayerAccount.AccountData.Mate = loadData.Mate;
            GameEntry.PlayerAccount.AccountData.TotalScore = long.Parse(loadData.TotalScore);

            // Prop levels are rebuilt from the save. For keys 1, 2 and 3, the matching account
            // field gets the RescID of the config entry at the saved level.
            GameEntry.PlayerAccount.AccountData.PropLevelDic = new Dictionary<int, int>();
            foreach (KeyValuePair<string, int> item in loadData.PropLevelDic)
            {
                int key = int.Parse(item.Key);
                GameEntry.PlayerAccount.AccountData.PropLevelDic.Add(key, item.Value);

                ConfigTypeRescData data = FindConfigTypeRescData(key, item.Value);
                if(data!= null)
                {
                    switch (key)
                    {
                        case 1:
                            GameEntry.PlayerAccount.AccountData.JobTitle = data.RescID;
                            break;
                        case 2:
                            GameEntry.PlayerAccount.AccountData.Vehicle = data.RescID;
                            break;
                        case 3:
                            GameEntry.PlayerAccount.AccountData.House = data.RescID;
                            break;
                    }
                }
            }
            mGameUI.RefreshPlayerAccountDataShow(false, null);
            // The Mate flag is not saved. It is derived from whether a Mate id was restored.
            b_HasMergeMate = GameEntry.PlayerAccount.AccountData.Mate != 0;
            // Redraws the special-cell merge previews against the loaded board.
            CheckEnsureMergeCells();
        }

        private void OnClickStorageCell()
        {
            // With no free uses left, a completed ad adds ADTime free uses and then uses the slot
            // at once.
            if (mTempStoreCell.IsAvaliable == false)
            {
                AdManager.Instance.PlayAD(delegate
                {
                    mTempStoreCell.FreeTime += mTempStoreCell.ADTime;
                    mTempStoreCell.IsAvaliable = true;
                    UseStoreCell();
                }, null, null);
                return;
            }
            UseStoreCell();
        }
        private void UseStoreCell()
        {
            ResetPreviewFlags();
            // An empty slot stores the current preview card and a new preview is drawn. A full
            // slot swaps its card with the preview card.
            if (mTempStoreCell.CurStatus == GameCellStatus.Empty)
            {
                mTempStoreCell.CurStatus = GameCellStatus.Placed;
                mTempStoreCell.ShowDataIndex = mPreviewCell.ShowDataIndex;
                GeneratePreviewObject();
            }
            else
            {
                // Swap example: slot holds 12 and preview holds 5. Afterwards the slot holds 5 and
                // the preview holds 12.
                int tempValue = mTempStoreCell.ShowDataIndex;
                mTempStoreCell.ShowDataIndex = mPreviewCell.ShowDataIndex;
                mPreviewCell.ShowDataIndex = tempValue;
            }

            //唤起广告后不减免费次数
            if(mTempStoreCell.IsAvaliable == true)
            {
                // Each use costs one free use. For example, FreeTime 1 drops to 0, IsAvaliable
                // becomes false, and the next click goes through the ad path.
                mTempStoreCell.FreeTime--;
                mTempStoreCell.IsAvaliable = mTempStoreCell.FreeTime > 0;
            }
            RefreshPreviewCellShow();
            RefreshStorageCellShow();
        }

        //点击出现随机宝箱，点击后显示
        private void OnClickTreasureBoxItem()
        {
            // The box stays unusable until its first countdown ends.
            if (mTreasureBox.b_IsAvaliableFlag == false)
            {
                GameEntry.TipsWindow.ShowHintTips(TreasureBoxNotAvaliableStr, "提示");
                return;
            }
            ResetPreviewFlags();
            // Free openings are spent first. After that, each opening goes through an ad.
            if(mTreasureBox.FreeTimes > 0)
            {
                mTreasureBox.FreeTimes -= 1;
                UseTreasureBox();
                return;
            }

            PlayTreasureBoxAd();
        }

        private void RefreshTreasureBoxTime(float elapseSeconds)
        {
            if (mTreasureBox.b_UpdateTimeFlag == true)
            {
                // When the countdown reaches zero, the box becomes usable and gets a new card.
                // GenerateTreasureBoxItem also restarts the countdown, so the box card rerolls at
                // regular intervals.
                if(mTreasureBox.f_CountDownTime <= 0)
                {
                    if (mTreasureBox.b_IsAvaliableFlag != true)
                    {
                        mTreasureBox.b_IsAvaliableFlag = true;
                    }
                    GenerateTreasureBoxItem();
                    return;
                }

                // The label updates at most once per CountDownRefreshTime. At about 60 frames per
                // second, 0.3 seconds is about every 18th frame.
                if (curCountDownShowLeftTime <= 0)
                {
                    mGameUI.RefreshTreasureBoxCountDown(mTreasureBox.f_CountDownTime);
                    curCountDownShowLeftTime = CountDownRefreshTime;
                }
                else
                {
                    curCountDownShowLeftTime -= elapseSeconds;
                }

                // The countdown is reduced after the zero check, so it can fall slightly below
                // zero before the next frame handles it.
                mTreasureBox.f_CountDownTime -= elapseSeconds;
            }
        }

        private void GenerateTreasureBoxItem()
        {
            // The first refill turns the Empty box into Placed. Later refills only replace its
            // card.
            if (mTreasureBox.CurStatus == GameCellStatus.Empty)
            {
                mTreasureBox.CurStatus = GameCellStatus.Placed;
            }
            ConfigGenerateData configGenerateData = ConfigGenerates.GetData(GameEntry.PlayerAccount.AccountData.JobTitle);
            if (configGenerateData == null)
            {
                // With no generation data for the current job, the countdown is not reset, so the
                // refill is tried again on the next frame.
                return;
            }
            // A new countdown and a forced label update start along with the new card.
            mTreasureBox.ShowDataIndex = configGenerateData.GenerateTreausreBoxRandomNumber();
            mTreasureBox.f_CountDownTime = GameEntry.Config.GetFloat("TreasureBoxRandomTime");
            curCountDownShowLeftTime = 0f;
            mGameUI.RefreshTreasureBoxShow(mTreasureBox);
        }

        private void UseTreasureBox()
        {
            // Does nothing when there is no preview card to swap out.
            if (mPreviewCell.CurStatus == GameCellStatus.Empty || mPreviewCell.ShowDataIndex == 0)
            {
                return;
            }
            // The current preview card is pushed onto the queue and will come back after the box
            // card is used. The box then rerolls its own card.
            ReplacePreviewCellItemData(mTreasureBox.ShowDataIndex, true);
            GenerateTreasureBoxItem();
        }


        private void PlayTreasureBoxAd()
        {
            // The countdown pauses while the ad plays. StopTimeOut, passed for all three
            // callbacks, resumes it.
            mTreasureBox.b_UpdateTimeFlag = false;
            AdManager.Instance.PlayAD(delegate
            {
                UseTreasureBox();
                StopTimeOut();
            }, StopTimeOut, StopTimeOut);
        }

        public void StopTimeOut()
        {
            mTreasureBox.b_UpdateTimeFlag = true;
        }
        #endregion

        #region 合成逻辑
        private void OnClickGameMapCell(int rowIndex, int colIndex)
        {
            // FindCell may return null, and that click is ignored.
            GameMapCell gameMapCell = mGameMap.FindCell(rowIndex, colIndex);
            if (gameMapCell == null)
            {
                return;
            }
            switch (gameMapCell.CurStatus)
            {
                case GameCellStatus.Empty:
                    ClickOnEmptyCell(gameMapCell);
                    break;
                case GameCellStatus.Preset:
                    ClickOnPresetCell(gameMapCell);
                    break;
                case GameCellStatus.Placed:
                    ClickOnPlacedCell(gameMapCell);
                    break;
                case GameCellStatus.Precycle:
                    ClickOnPrecycleCell(gameMapCell);
                    break;
            }
        }

        private void ClickOnEmptyCell(GameMapCell mapCell)
        {
            // Any pending preview elsewhere is cleared first, so only one tentative placement
            // exists at a time.
            ResetPreviewFlags();
            //空格子，所有预览全部取消
            ConfigTypeRescData configTypeRescData = ConfigTypeRescs.GetData(mPreviewCell.ShowDataIndex);
            // The preview card's config decides what happens. Missing config ends the click.
            if (configTypeRescData == null)
            {
                return;
            }

            ConfigTypeData configType = ConfigTypes.GetData(configTypeRescData.Type);
            if (configType == null)
            {
                return;
            }
            // Recycle cards only act on placed cards, never on empty cells.
            if (configType.Function == (int)MergeType.Recycle)
            {
                return;
            }
                
            // The cell gets the preview card tentatively as Preset. A second click in
            // ClickOnPresetCell commits it, and ResetPreviewFlags can undo it.
            b_IsPreviewFlag = true;
            mCachedSelectCell = mapCell;
            mCachedSelectCell.CurStatus = GameCellStatus.Preset;
            mCachedSelectCell.ShowDataIndex = mPreviewCell.ShowDataIndex;
            mGameUI.SetCellSelect(mCachedSelectCell.RowIndex, mCachedSelectCell.ColIndex);
            mGameUI.SetPreviewCellStatus(true);
            //搜索合成
            bool b_canMerge = mGameMap.CheckCanMerge(mCachedSelectCell.RowIndex, mCachedSelectCell.ColIndex, ref mCachedMergeCellList);
            if (b_canMerge)
            {
                mGameUI.RefreshMapCellShow(mCachedMergeCellList, true);
            }
            else
            {
                //全职类型不能合成，弹出提示框
                if(configType.Function == (int)MergeType.AllMerge)
                {
                    // The dialog sits 300 pixels above the cell on screen, centred horizontally.
                    // For example, a cell at screen (200, 800) with a screen width of 1080 gives
                    // (540, 1100), which is then converted back to world space.
                    Vector3 worldPos = GameEntry.UI.UICamera.WorldToScreenPoint(mGameUI.FindUIMapCellItem(mapCell).position);
                    worldPos += new Vector3(0, 300f, 0);
                    worldPos.x = Screen.width / 2;
                    worldPos = GameEntry.UI.UICamera.ScreenToWorldPoint(worldPos);

                    string dialogContent = string.Format(ALLMergeTypeCantMergeStr, configTypeRescData.GetName);
                    GameEntry.TipsWindow.ShowConfirmTips(dialogContent, delegate
                     {
                         // Confirm path: the card becomes a random card from the current job's
                         // generation table. The draw repeats while the result's Type is 7 or 8.
                         ConfigGenerateData configGenerateData = ConfigGenerates.GetData(GameEntry.PlayerAccount.AccountData.JobTitle);
                         if (configGenerateData == null)
                         {
                             return;
                         }
                         mCachedSelectCell.CurStatus = GameCellStatus.Placed;
                         int randomNum = configGenerateData.GenerateRandomNumber();
                         ConfigTypeRescData tempConfigTypeRescData = ConfigTypeRescs.GetData(randomNum);
                         while (tempConfigTypeRescData.Type == 7 || tempConfigTypeRescData.Type == 8)
                         {
                             randomNum = configGenerateData.GenerateRandomNumber();
                             tempConfigTypeRescData = ConfigTypeRescs.GetData(randomNum);
                         }
                         mCachedSelectCell.ShowDataIndex = randomNum;

                         // The score added is that of the random card placed. The flow then
                         // matches a normal commit: level check, special previews, new preview
                         // card and game-over or ex-card check.
                         DoCellMerge();
                         GameEntry.PlayerAccount.AccountData.TotalScore += tempConfigTypeRescData.Score;
                         CheckEnsureMergeCells();
                         mGameUI.RefreshMapCellShow(mCachedSelectCell);
                         mGameUI.RefreshPlayerAccountDataShow(true, mCachedSelectCell);
                         mCachedSelectCell = null;
                         mCachedMergeCellList.Clear();
                         mGameUI.SetCellNonSelect();
                         GeneratePreviewObject();
                         mGameUI.SetPreviewCellStatus(false);

                         if (mGameMap.CheckGameOver())
                         {
                             GameOver();
                         }
                         else
                         {
                             CheckNeedCreateExFirend();
                         }
                     }, delegate
                     {
                         // Cancel path: the tentative card is removed and the selection is
                         // cleared.
                         mGameUI.SetCellNonSelect();
                         mGameUI.SetPreviewCellStatus(false);
                         mCachedSelectCell.CurStatus = GameCellStatus.Empty;
                         mCachedSelectCell.ShowDataIndex = 0;
                         mGameUI.RefreshMapCellShow(mCachedSelectCell);
                         mCachedSelectCell = null;
                         b_IsPreviewFlag = false;
                     }, worldPos, false, "提示");
                }
                else
                {
                    mGameUI.RefreshMapCellShow(mCachedMergeCellList, false);
                }
            }

            // During guidance the odd step numbers are finished here, and the even ones on the
            // confirming click in ClickOnPresetCell.
            if (GameEntry.Guidance.IsDoGuideNow)
            {
                GameEntry.Guidance.FinishGuideStep(1);
                GameEntry.Guidance.FinishGuideStep(3);
                GameEntry.Guidance.FinishGuideStep(5);
                GameEntry.Guidance.FinishGuideStep(7);
                GameEntry.Guidance.FinishGuideStep(9);
            }
        }

        //完成合成时的格子点击
        private void ClickOnPresetCell(GameMapCell mapCell)
        {
            // Only a second click on the same tentative cell commits it. Any other Preset cell is
            // ignored.
            if(mCachedSelectCell != null && mapCell == mCachedSelectCell)
            {
                mCachedSelectCell.CurStatus = GameCellStatus.Placed;
                // The card id is read again from the preview slot when the card is committed.
                mCachedSelectCell.ShowDataIndex = mPreviewCell.ShowDataIndex;
                b_IsPreviewFlag = false;
                ConfigTypeRescData configTypeRescData = ConfigTypeRescs.GetData(mCachedSelectCell.ShowDataIndex);
                if(configTypeRescData == null)
                {
                    return;
                }
                // The merge runs before the score update, so CheckLevelUp inside DoCellMerge sees
                // the merged result. The score added is the placed card's Score.
                DoCellMerge();
                GameEntry.PlayerAccount.AccountData.TotalScore += configTypeRescData.Score;
                // The special-cell previews are redrawn against the board after the merge.
                CheckEnsureMergeCells();
                mGameUI.RefreshMapCellShow(mCachedMergeCellList, false);
                mGameUI.RefreshPlayerAccountDataShow(configTypeRescData.Score != 0, mCachedSelectCell);
                mCachedSelectCell = null;
                mCachedMergeCellList.Clear();
                mGameUI.SetCellNonSelect();
                // During guidance no random preview is drawn. DoOnStepStart supplies the next
                // step's card instead.
                if (!GameEntry.Guidance.IsDoGuideNow)
                {
                    GeneratePreviewObject();
                }
                mGameUI.SetPreviewCellStatus(false);

                // Game over is checked first. The pending ex card is only considered while the
                // game continues.
                if (mGameMap.CheckGameOver())
                {
                    GameOver();
                }
                else
                {
                    CheckNeedCreateExFirend();
                }
            }
            else
            {
                return;
            }

            if (GameEntry.Guidance.IsDoGuideNow)
            {
                GameEntry.Guidance.FinishGuideStep(2);
                GameEntry.Guidance.FinishGuideStep(4);
                GameEntry.Guidance.FinishGuideStep(6);
                GameEntry.Guidance.FinishGuideStep(8);
                GameEntry.Guidance.FinishGuideStep(10);
            }
        }

        //已放置卡片的格子
        private void ClickOnPlacedCell(GameMapCell mapCell)
        {
            // EnsureMerge cards ask for confirmation of a special merge. Other placed cards can
            // only be recycled, and only when the preview card is a Recycle card.
            ConfigTypeRescData configTypeRescData = ConfigTypeRescs.GetData(mapCell.ShowDataIndex);
            if(configTypeRescData == null)
            {
                return;
            }
            ConfigTypeData configType = ConfigTypes.GetData(configTypeRescData.Type);
            if(configType == null)
            {
                return;
            }
            ResetPreviewFlags();
            //搜索合成
            MergeType mergeType = (MergeType)configType.Function;
            if (mergeType == MergeType.EnsureMerge)
            {
                Vector3 worldPos = GameEntry.UI.UICamera.WorldToScreenPoint(mGameUI.FindUIMapCellItem(mapCell).position);
                if (mGameMap.CheckCanMerge(mapCell.RowIndex, mapCell.ColIndex, ref mCachedMergeCellList))
                {
                    // The merge result is one level above the second-to-last card in the merge
                    // list. Nothing happens at max level.
                    ConfigTypeRescData loveData = ConfigTypeRescs.GetData(mCachedMergeCellList[mCachedMergeCellList.Count - 2].ShowDataIndex);
                    if (ConfigTypeRescs.IsMaxLevel(loveData.Type, loveData.LvID))
                    {
                        return;
                    }
                    ConfigTypeRescData propData = FindConfigTypeRescData(loveData.Type, loveData.LvID + 1);
                    if (propData == null)
                    {
                        return;
                    }
                    // Multiplying is in ten-thousandths. For example, 12000 gives (12000 - 10000)
                    // / 100 = 20, shown as a 20 % bonus.
                    float augmentation = (propData.Multiplying - 10000) / 100f;
                    string outMessage = string.Format(OppositeSexMergeStr, configTypeRescData.GetName, propData.GetName, augmentation.ToString());
                    // The clicked special cell becomes the merge target that DoCellMerge uses
                    // after the dialog is confirmed.
                    mCachedSelectCell = mapCell;
                    worldPos += new Vector3(0, 300f, 0);
                    worldPos.x = Screen.width / 2;
                    worldPos = GameEntry.UI.UICamera.ScreenToWorldPoint(worldPos);
                    GameEntry.TipsWindow.ShowConfirmTips(outMessage, delegate
                        {
                            DoEnsureCellMerge();
                        }, null, worldPos, false, "提示");
                }
                else
                {
                    // The hint sits 220 pixels above the cell, again centred horizontally.
                    worldPos += new Vector3(0, 220f, 0);
                    worldPos.x = Screen.width / 2;
                    worldPos = GameEntry.UI.UICamera.ScreenToWorldPoint(worldPos);
                    ConfigTypeRescData cantOppositeData = null;
                    // The hint names the level-1 card of the opposite special type.
                    if (configTypeRescData.Type == (int)CardType.Love)
                    {
                        cantOppositeData = FindConfigTypeRescData((int)CardType.OppositeSex, 1);
                    }
                    else if (configTypeRescData.Type == (int)CardType.OppositeSex)
                    {
                        cantOppositeData = FindConfigTypeRescData((int)CardType.Love, 1);
                    }
                    if (cantOppositeData == null)
                    {
                        return;
                    }
                    string outMessage = string.Format(OppositeSexCantMergeStr, configTypeRescData.GetName, cantOppositeData.GetName);
                    GameEntry.TipsWindow.ShowHintTips(outMessage, worldPos, false, "提示");
                }
            }
            else
            {
                // For non-special cards, the preview card decides the outcome: a Recycle card
                // starts a recycle preview.
                ConfigTypeRescData recycleTypeData = ConfigTypeRescs.GetData(mPreviewCell.ShowDataIndex);
                if(recycleTypeData == null)
                {
                    return;
                }
                ConfigTypeData recycleType = ConfigTypes.GetData(recycleTypeData.Type);
                if (recycleType == null)
                {
                    return;
                }
                if(recycleType.Function == (int)MergeType.Recycle)
                {
                    SetRecycleCellPreview(mapCell);

                    if (GameEntry.Guidance.IsDoGuideNow)
                    {
                        GameEntry.Guidance.FinishGuideStep(11);
                    }
                }
                else if(mergeType == MergeType.NoneMerge)
                {
                    GameEntry.TipsWindow.ShowHintTips(UseRecycleStr, "提示");
                }
            }
        }

        //回收预览时点击回收格
        private void ClickOnPrecycleCell(GameMapCell mapCell)
        {
            // A second click on the same Precycle cell confirms the recycle and uses up the
            // Recycle preview card.
            if (b_IsPreviewRecycleFlag)
            {
                if (mapCell == mCachedSelectCell)
                {
                    // The preview reset puts the cell back to Placed and clears the selection
                    // before DoCellRecycle empties it.
                    ResetRecycleCellPreview();
                    DoCellRecycle(mapCell);

                    CheckNeedCreateExFirend();
                    GeneratePreviewObject();
                }

                if (GameEntry.Guidance.IsDoGuideNow)
                {
                    GameEntry.Guidance.FinishGuideStep(12);
                }
            }
        }

        //合成
        private void DoCellMerge()
        {
            // The undo snapshot is rebuilt before anything changes: the account, copies of the
            // merge partners, and the preview card id.
            mUndoCacheCellList.Clear();
            b_NeedUndoMergeMateFlag = false;
            mUndoCachePlayerAccountData.Clone(GameEntry.PlayerAccount.AccountData);

            for (int i = 0; i < mCachedMergeCellList.Count; i++)
            {
                if (mCachedMergeCellList[i] != mCachedSelectCell)
                {
                    mUndoCacheCellList.Add(mCachedMergeCellList[i].Clone());
                }
            }

            ConfigTypeRescData loveData = ConfigTypeRescs.GetData(mCachedSelectCell.ShowDataIndex);
            MergeType mergeType = (MergeType)ConfigTypes.GetData(loveData.Type).Function;
            // A normal or AllMerge placement filled an empty cell, so its undo state is Empty. An
            // EnsureMerge stores copies of both special cells instead.
            if (mergeType == MergeType.BaseMerge || mergeType == MergeType.AllMerge)
            {
                GameMapCell emptyCell = new GameMapCell(mCachedSelectCell.RowIndex, mCachedSelectCell.ColIndex);
                emptyCell.CurStatus = GameCellStatus.Empty;
                emptyCell.ShowDataIndex = 0;
                mUndoCacheCellList.Add(emptyCell);
            }
            else if(mergeType == MergeType.EnsureMerge)
            {
                mUndoCacheCellList.Add(mGameMap.FirstLoveCell.Clone());
                mUndoCacheCellList.Add(mGameMap.OppositeSexCell.Clone());
            }
            mUndoCachePreviewCell = new GamePreviewCell(mPreviewCell.ShowDataIndex);

            // Fewer than three cells means no merge. Only the undo snapshot and the level check
            // apply.
            if (mCachedMergeCellList.Count >= 3)
            {
                // Example: three level-2 cards [a, b, c] with c placed. a and b are emptied, and c
                // becomes the level-3 card. At max level the method returns before CheckLevelUp.
                ConfigTypeRescData propData = ConfigTypeRescs.GetData(mCachedMergeCellList[mCachedMergeCellList.Count - 2].ShowDataIndex);
                if (ConfigTypeRescs.IsMaxLevel(propData.Type, propData.LvID))
                {
                    return;
                }
                ConfigTypeRescData propAfterMergeData = FindConfigTypeRescData(propData.Type, propData.LvID + 1);
                if (propAfterMergeData == null)
                {
                    return;
                }
                for (int i = 0, iMax = mCachedMergeCellList.Count - 1; i < iMax; i++)
                {
                    mCachedMergeCellList[i].CurStatus = GameCellStatus.Empty;
                    mCachedMergeCellList[i].ShowDataIndex = 0;
                }

                // Only the first EnsureMerge does this. It scales the score by Multiplying /
                // 10000, for example 500 × 15000 / 10000 = 750, stores Mate and arms the ex-card
                // countdown at step 0.
                if (!b_HasMergeMate && mergeType == MergeType.EnsureMerge)
                {
                    b_HasMergeMate = true;
                    b_NeedUndoMergeMateFlag = true;
                    GameEntry.PlayerAccount.AccountData.TotalScore = (long)(GameEntry.PlayerAccount.AccountData.TotalScore * (propAfterMergeData.Multiplying / 10000f));
                    GameEntry.PlayerAccount.AccountData.Mate = loveData.RescID;

                    mGameMap.ResetMateCells(mCachedSelectCell);

                    b_NeedCreateExFriend = true;
                    stepSinceMergeMate = 0;
                }

                mCachedSelectCell.CurStatus = GameCellStatus.Placed;
                mCachedSelectCell.ShowDataIndex = propAfterMergeData.RescID;
                GameEntry.Sound.PlayUISound("cellmerge", null);
            }
            // Raises the recorded levels if the resulting card is higher than before.
            CheckLevelUp();
        }

        private void DoCellRecycle(GameMapCell gameMapCell)
        {
            // A missing config leaves the cell untouched and only refreshes the view.
            ConfigTypeRescData recycleData = ConfigTypeRescs.GetData(gameMapCell.ShowDataIndex);
            if (recycleData != null)
            {
                mUndoCachePlayerAccountData.Clone(GameEntry.PlayerAccount.AccountData);
                mUndoCacheCellList.Clear();
                mUndoCacheCellList.Add(gameMapCell.Clone());
                mUndoCachePreviewCell = new GamePreviewCell(mPreviewCell.ShowDataIndex);
                // Recycling an ex card re-arms the ex countdown, so another ex card will appear
                // later.
                if (recycleData.RescID == GameEntry.Config.GetInt("ExTypeRescId"))
                {
                    b_NeedCreateExFriend = true;
                    stepSinceMergeMate = 0;
                }
                gameMapCell.CurStatus = GameCellStatus.Empty;
                gameMapCell.ShowDataIndex = 0;
                // The score is floored at zero. For example, 30 minus a card Score of 50 gives 0.
                GameEntry.PlayerAccount.AccountData.TotalScore = (long)Mathf.Max(0, GameEntry.PlayerAccount.AccountData.TotalScore - recycleData.Score);
                // The removed card's level may have been the highest of its type, so the recorded
                // level is recomputed.
                CheckLevelDown(recycleData.Type, recycleData.LvID);
            }
            mGameUI.RefreshMapCellShow(gameMapCell);
            mGameUI.RefreshPlayerAccountDataShow(recycleData.Score != 0, null);
        }

        private void DoEnsureCellMerge()
        {
            // The special cells merge only with each other, so the preview card is not used and no
            // new one is drawn. The move still counts toward the ex card.
            DoCellMerge();
            mGameUI.RefreshMapCellShow(mGameMap.FirstLoveCell);
            mGameUI.RefreshMapCellShow(mGameMap.OppositeSexCell);
            mGameUI.RefreshMapCellShow(mCachedMergeCellList, false);
            CheckNeedCreateExFirend();
            mGameUI.RefreshPlayerAccountDataShow(true, mCachedSelectCell);
            mCachedSelectCell = null;
            mCachedMergeCellList.Clear();
            mGameUI.SetCellNonSelect();
        }

        #region 特殊格子合成逻辑
        /// <summary>
        /// 在没有对象时，特殊格子预览合成
        /// </summary>
        private void CheckEnsureMergeCells()
        {
            // While no Mate has been gained, both special cells show whether they can merge and
            // what they would become. After that, no previews are drawn.
            if (b_HasMergeMate == false)
            {
                CheckEnsureCellMerge(mGameMap.FirstLoveCell);
                CheckEnsureCellMerge(mGameMap.OppositeSexCell);
            }
        }

        private void CheckEnsureCellMerge(GameMapCell gameMapCell)
        {
            // A local list is used so that a pending preview in mCachedMergeCellList is left
            // untouched.
            List<GameMapCell> list = new List<GameMapCell>();
            bool b_canMerge = mGameMap.CheckCanMerge(gameMapCell.RowIndex, gameMapCell.ColIndex, ref list);
            ConfigTypeRescData outputPropData = null;
            if (b_canMerge)
            {
                ConfigTypeRescData loveData = ConfigTypeRescs.GetData(list[list.Count - 2].ShowDataIndex);
                // At max level, or with no next-level entry, the method returns without updating
                // the cell preview.
                if (ConfigTypeRescs.IsMaxLevel(loveData.Type, loveData.LvID))
                {
                    return;
                }
                outputPropData = FindConfigTypeRescData(loveData.Type, loveData.LvID + 1);
                if (outputPropData == null)
                {
                    return;
                }
            }
            mGameUI.SetEnsureMergeCellItemPreview(gameMapCell, b_canMerge, outputPropData);
        }
        #endregion

        #region 预览控制
        /// <summary>
        /// 重置所有预览内容，每次进行格子预览时都会重置，防止残留预览部分
        /// </summary>
        private void ResetPreviewFlags()
        {
            // Runs at the start of most actions, so a tentative placement or recycle preview never
            // survives into a different action.
            if (b_IsPreviewFlag)
            {
                ResetPreviewCells();
            }
            if (b_IsPreviewRecycleFlag)
            {
                ResetRecycleCellPreview();
            }
        }
        private void ResetPreviewCells()
        {
            // Only a cell still in Preset is cleared. A committed card is left alone, and just the
            // flag is reset.
            if (mCachedSelectCell != null && mCachedSelectCell.CurStatus == GameCellStatus.Preset)
            {
                mCachedSelectCell.CurStatus = GameCellStatus.Empty;
                mCachedSelectCell.ShowDataIndex = 0;
                mGameUI.RefreshMapCellShow(mCachedMergeCellList, false);
                mGameUI.SetPreviewCellStatus(false);
                mGameUI.SetCellNonSelect();
                mCachedSelectCell = null;
            }
            b_IsPreviewFlag = false;
        }
        #endregion

        //卡片回收预览
        private void SetRecycleCellPreview(GameMapCell gameMapCell)
        {
            // Keeps the card's id and only changes its status, so cancelling restores the cell by
            // setting it back to Placed.
            mCachedSelectCell = gameMapCell;
            mCachedSelectCell.CurStatus = GameCellStatus.Precycle;
            mGameUI.SetCellSelect(gameMapCell.RowIndex, gameMapCell.ColIndex);
            mGameUI.SetPreviewCellStatus(true);
            b_IsPreviewRecycleFlag = true;
        }

        private void ResetRecycleCellPreview()
        {
            // Restores the selected cell to Placed and clears the selection.
            if (mCachedSelectCell != null)
            {
                mGameUI.SetPreviewCellStatus(false);
                mGameUI.SetCellNonSelect();
                mCachedSelectCell.CurStatus = GameCellStatus.Placed;
                mCachedSelectCell = null;
            }
            b_IsPreviewRecycleFlag = false;
        }
        #endregion

        #region 预览卡片
        /// <summary>
        /// 生成预览卡片
        /// </summary>
        private void GeneratePreviewObject()
        {
            // Queued preview cards come first. Random draws from the current job's generation
            // table happen only when the queue is empty.
            if(mCachedPreviewItemStack.Count > 0)
            {
                mPreviewCell.ShowDataIndex = mCachedPreviewItemStack.Pop();
            }
            else
            {
                ConfigGenerateData configGenerateData = ConfigGenerates.GetData(GameEntry.PlayerAccount.AccountData.JobTitle);
                if(configGenerateData == null)
                {
                    // With no generation data, the previous preview card stays.
                    return;
                }
                mPreviewCell.ShowDataIndex = configGenerateData.GenerateRandomNumber();
            }
            RefreshPreviewCellShow();
        }
        private void ReplacePreviewCellItemData(int newDataId, bool saveCurrentId)
        {
            // With saveCurrentId, the card being replaced comes back later. Guidance passes false
            // so its scripted cards do not pile up in the queue.
            if (saveCurrentId == true)
            {
                mCachedPreviewItemStack.Push( mPreviewCell.ShowDataIndex);
            }
            mPreviewCell.ShowDataIndex = newDataId;
            mGameUI.RefreshPreviewCellShow(mPreviewCell);
        }

        #endregion

        #region 查找MAPCELL和ConfigTypeRescData
        public static ConfigTypeRescData FindConfigTypeRescData(int type, int level)
        {
            //查找目标ConfigTypeRescData
            ConfigTypeRescData resultData = null;
            // Linear scan. Returning false from the callback stops ForeachConfig at the first
            // entry matching both type and level, and null means no match.
            ConfigTypeRescs.ForeachConfig(delegate (ConfigTypeRescData config)
            {
                if (config.Type == type && config.LvID == level)
                {
                    resultData = config;
                    return false;
                }
                return true;
            });
            return resultData;
        }
        #endregion




        #region 身价变化
        /// <summary>
        /// 当前操作存在升级可能
        /// </summary>
        private void CheckLevelUp()
        {
            // Only a committed card counts. A missing config ends the check.
            if (mCachedSelectCell == null || mCachedSelectCell.CurStatus != GameCellStatus.Placed)
            {
                return;
            }
            ConfigTypeRescData configTypeResc = ConfigTypeRescs.GetData(mCachedSelectCell.ShowDataIndex);
            if (configTypeResc == null)
            {
                return;
            }
            
            // Levels in PropLevelDic only rise here. The indexer adds a missing type key, and
            // types 1, 2 and 3 also update JobTitle, Vehicle or House.
            if(!GameEntry.PlayerAccount.AccountData.PropLevelDic.ContainsKey(configTypeResc.Type)||
                GameEntry.PlayerAccount.AccountData.PropLevelDic[configTypeResc.Type] < configTypeResc.LvID)
            {
                GameEntry.PlayerAccount.AccountData.PropLevelDic[configTypeResc.Type] = configTypeResc.LvID;
                switch (configTypeResc.Type)
                {
                    case 1:
                        GameEntry.PlayerAccount.AccountData.JobTitle = configTypeResc.RescID;
                        // Only a job change plays the title animation.
                        mGameUI.DoTitleChangeAnimations();
                        break;
                    case 2:
                        GameEntry.PlayerAccount.AccountData.Vehicle = configTypeResc.RescID;
                        break;
                    case 3:
                        GameEntry.PlayerAccount.AccountData.House = configTypeResc.RescID;
                        break;
                }
            }
        }
        /// <summary>
        /// 若操作合成职位退级，需要降低职位(如：职员合成职员=>职员合成经理=>合成主管 = >合成职员 = >退级至经理)
        /// </summary>
        private void CheckLevelDown(int type, int preLevel)
        {
            // Recomputes the level only when the removed card was at or above the recorded level.
            // The new level is the highest card of that type still on the board.
            if (GameEntry.PlayerAccount.AccountData.PropLevelDic.ContainsKey(type) &&
                preLevel >= GameEntry.PlayerAccount.AccountData.PropLevelDic[type])
            {
                //在已获得的卡片中查找最高等级与对应卡片Id
                int maxLvId;
                int cardId;
                if (!mGameMap.FindMaxLevel(type, out maxLvId, out cardId))
                {
                    // With no job card left, the job falls back to level 1 and card id 1. Other
                    // types take whatever FindMaxLevel returned.
                    if (type == (int)CardType.Job)
                    {
                        maxLvId = 1;
                        cardId = 1;
                    }
                }
                GameEntry.PlayerAccount.AccountData.PropLevelDic[type] = maxLvId;
                switch (type)
                {
                    case 1:
                        GameEntry.PlayerAccount.AccountData.JobTitle = cardId;
                        break;
                    case 2:
                        GameEntry.PlayerAccount.AccountData.Vehicle = cardId;
                        break;
                    case 3:
                        GameEntry.PlayerAccount.AccountData.House = cardId;
                        break;
                }
            }
        }
        #endregion


        #region 前任逻辑
        private void CheckNeedCreateExFirend()
        {
            // Cleared on every call, so UnDo only re-arms the ex card if this call placed one.
            b_NeedUndoCreateExFriend = false;
            if (b_GameEndFlag)
            {
                return;
            }
            if (b_NeedCreateExFriend)
            {
                // Example with ExAppearStep 3: calls raise the counter 0→1→2→3, and the fourth
                // call places the ex card.
                if(stepSinceMergeMate < GameEntry.Config.GetInt("ExAppearStep"))
                {
                    stepSinceMergeMate++;
                    return;
                }
                GameMapCell randomCell = mGameMap.FindRandomEmptyCell();
                // With no empty cell, the ex card stays pending and is tried again on the next
                // move.
                if (randomCell == null)
                {
                    return;
                }
                // The empty cell's copy joins the undo list, so Undo also removes the ex card.
                mUndoCacheCellList.Add(randomCell.Clone());
                b_NeedUndoCreateExFriend = true;
                randomCell.ShowDataIndex = GameEntry.Config.GetInt("ExTypeRescId");
                randomCell.CurStatus = GameCellStatus.Placed;
                mGameUI.RefreshMapCellShow(randomCell);
                b_NeedCreateExFriend = false;

                // Placing the ex card can fill the last free cell, so game over is checked here as
                // well.
                if (mGameMap.CheckGameOver())
                {
                    GameOver();
                }
                else
                {
                    GameEntry.TipsWindow.ShowHintTips(ExFriendAppearStr, "提示");
                }
            }
        }
        #endregion



        #region 撤销
        private void UnDo()
        {
            // With an empty undo list nothing happens. OnClickPropItem only offers Undo when the
            // list is non-empty.
            if (mUndoCacheCellList.Count > 0)
            {
                for (int i = 0; i < mUndoCacheCellList.Count; i++)
                {
                    GameMapCell mapCell = mGameMap.FindCell(mUndoCacheCellList[i].RowIndex, mUndoCacheCellList[i].ColIndex);
                    mapCell.CurStatus = mUndoCacheCellList[i].CurStatus;
                    mapCell.ShowDataIndex = mUndoCacheCellList[i].ShowDataIndex;
                }
                mGameUI.RefreshMapCellShow(mUndoCacheCellList, false);
            }
            else
            {
                return;
            }
            mUndoCacheCellList.Clear();
            // The current preview card is pushed onto the queue and the pre-action card is
            // restored, so the current card comes back next.
            ReplacePreviewCellItemData(mUndoCachePreviewCell.ShowDataIndex, true);
            if (b_NeedUndoMergeMateFlag && b_HasMergeMate)
            {
                b_HasMergeMate = false;
            }
            CheckEnsureMergeCells();
            // The ex countdown steps back one move. For example, 2 becomes 1, and at 1 or 0 the
            // pending ex card is cancelled. If an ex card was just placed, it is armed again.
            if(b_NeedCreateExFriend)
            {
                if(stepSinceMergeMate > 1)
                {
                    stepSinceMergeMate--;
                }
                else
                {
                    stepSinceMergeMate = 0;
                    b_NeedCreateExFriend = false;
                }
            }
            else if(b_NeedUndoCreateExFriend)
            {
                b_NeedCreateExFriend = true;
            }
            if (mUndoCachePlayerAccountData != null)
            {
                // Checked before restoring the account, so the UI animates the score only if it
                // changes.
                bool b_scoreFlag = mUndoCachePlayerAccountData.TotalScore != GameEntry.PlayerAccount.AccountData.TotalScore;
                GameEntry.PlayerAccount.AccountData.Clone(mUndoCachePlayerAccountData);
                mGameUI.RefreshPlayerAccountDataShow(b_scoreFlag, null);
            }
        }
        #endregion

        #region 引导
        public RectTransform FindGuideTargetTrans(ConfigGuideData guideStepData)
        {
            RectTransform targetTrans = null;
            switch ((TargetType)guideStepData.TargetType)
            {
                case TargetType.GameGrid:
                    // A grid target path has the form "row&col". For example, "3&2" gives row 3,
                    // column 2. Any other shape returns null.
                    string[] splitGridIndex = guideStepData.TargetPath.Split('&');
                    if (splitGridIndex.Length == 2)
                    {
                        int row = int.Parse(splitGridIndex[0]);
                        int col = int.Parse(splitGridIndex[1]);
                        targetTrans = mGameUI.FindUIMapCellTrans(row, col);
                    }
                    break;
                case TargetType.GameUI:
                    // A UI target is a path under the UI root, and the result is null if it is not
                    // found or not a RectTransform.
                    targetTrans = GameEntry.UI.transform.Find(guideStepData.TargetPath) as RectTransform;
                    break;
            }
            return targetTrans;
        }

        public void DoOnStepStart(ConfigGuideData guideStepData)
        {
            int cardId = guideStepData.CardID;
            if (cardId != 0)
            {
                // Step card 0 leaves the preview as it is. Other ids replace it without queuing
                // the old card.
                ReplacePreviewCellItemData(cardId, false);
            }
        }

        public void DoOnGuideStop()
        {
            // Stores the finished flag and saves settings.
            GameEntry.Setting.SetBool("Setting.HasFinishGuide", true);
            GameEntry.Setting.Save();

            GameEntry.TipsWindow.ShowHintTips(GuidanceEndStr, "提示");
        }
        #endregion

        #region 道具处理
        private void OnClickPropItem(ConfigPropData propData)
        {
            // Pending previews are cleared before any prop acts.
            ResetPreviewFlags();
            switch ((PropType)propData.UseType)
            {
                case PropType.Undo:
                    // Undo needs a stored step and runs only after the ad completes. Otherwise a
                    // hint is shown.
                    if (mUndoCacheCellList.Count > 0)
                    {
                        AdManager.Instance.PlayAD(UnDo, null, null);
                    }
                    else
                    {
                        GameEntry.TipsWindow.ShowHintTips(CantUndoStr, "提示");
                    }
                    break;
                case PropType.ReplacePreview:
                    AdManager.Instance.PlayAD(delegate
                    {
                        // The current preview card is queued and comes back after the prop's card
                        // is used.
                        ReplacePreviewCellItemData(propData.TypeRescID, true);
                    }, null, null);
                    break;
                default:
                    break;
            }
            // The prop window closes whichever prop was chosen, even before the ad finishes.
            mGameUI.ShowPropWindow(false);
        }
        #endregion
    }
}
