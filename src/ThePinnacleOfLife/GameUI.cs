/*
 * Runs the main game screen. OnInit finds the child widgets by name and builds the tweens once.
 * OnOpen wires the button listeners, starts loading the cell background sprites and refreshes the
 * title and score. The game calls InitilizeMapUI to build a row-by-column grid of cell views from
 * cloned templates. From then on it pushes cell, preview, storage, treasure-box and score changes
 * through the public refresh methods. Clicks travel back out through the callbacks it passed in.
 * OnClose assumes InitilizeMapUI has already run, because it walks mMapCellItems.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Resource;
using GameFramework.UI;
using System;
using System.Collections.Generic;
using ThePinnacleOfLife.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// The nested cell classes all read the static tempCellBgSpriteDic, so PreloadCellBgSprite must
    /// have filled it for the needed type IDs before any non-empty cell is refreshed.
    /// </summary>
    public class GameUI : UGuiForm
    {
        #region UI
        //地图区域
        private GameObject mGameAreaObj;

        //cell单元格的根节点
        private GameObject mCellItemGroupRoot;

        //选中的框
        private GameObject mSelectFrameObj;

        //阵营区域
        private GameObject mFactionAreaObj;        

        //生成的按钮
        private Button mAddButton;

        //使用道具按钮
        private Button mUsePropButton;

        //称号显示
        private Text mJobTitleText;

        //积分显示
        private Text mScoreText;

        //当前积分改变时的动画
        private DOTweenAnimation mScoreChangeAnimation;

        //称号变化的动画
        private DOTweenAnimation mJobTitleChangeAnimation;

        //积分增长时候的特效
        private GameObject mScoreChangeEffectObj;

        //积分改变特效的动画
        private Tweener mScoreChangeEffectAnimation;

        //功能面板
        private GameObject mFunctionObj;

        //排行榜按钮
        private Button mRankBtn;

        //图鉴按钮
        private Button mIllustratedBtn;

        //设置按钮
        private Button mSettingBtn;

        //重开按钮
        private Button mResetBtn;

        //保存按钮
        private Button mSaveBtn;

        //功能面板关闭按钮
        private Button mCloseFunctionBtn;

        //Gm指令输入框
        private InputField mInputField;

        //广告
        private GameObject mAdObj;

        //地图网格
        private GameUIMapCellItem[][] mMapCellItems;

        //预览格子
        private GameUIPreviewCellItem mPreviewCellItem;

        //缓存格子
        private GameUITempStorageCellItem mStorageCellItem;

        //宝箱格子
        private GameUITreasureBoxCellItem mTreasureBoxItem;

        /// <summary>
        /// Set by outside code. OnGMInputEndEdit invokes it with the integer typed into the GM
        /// field; when nothing is subscribed, a valid number is dropped without any message.
        /// </summary>
        public Action<int> GMGeneratePreview;

        //保存游戏的回调
        private Action mSaveCallback;

        //道具面板
        private GameObject mPropWindowObj;
        /// <summary>
        /// Wrapper built once in InitComponents around mPropWindowObj. ShowPropWindow toggles the
        /// same object that this wrapper's close button hides.
        /// </summary>
        private GameUIPropWindow mPropWindow;

        #endregion

        /// <summary>
        /// 重开前的提示
        /// </summary>
        private const string RestartConfirmStr = "是否确认重新开始";

        /// <summary>
        /// 数据预加载的标记，为了避免滑动时会读取图片资源，加载过程中会多次IO造成卡顿
        /// </summary>
        public bool bPreloadSpritesFlag
        {
            // Set to false on each open. A sprite load callback sets it to true once the loaded
            // count reaches the number of load requests issued.
            get;private set;
        }

        /// <summary>
        /// Runs once per form instance, before any OnOpen, so the widget lookups here are in place
        /// when RegisterEvent adds listeners.
        /// </summary>
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Must run before RegisterEvent, which dereferences every button and the input field
            // found here.
            InitComponents();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Paired with RemoveEvent in OnClose, so each open adds exactly one listener per
            // button.
            RegisterEvent();
            // Cleared before the preload starts, so callers see false until the asynchronous
            // sprite callbacks have caught up.
            bPreloadSpritesFlag = false;
            // Reloads all backgrounds on each open, so a change of the account's Sex between
            // sessions takes effect.
            PreloadCellBgSprite();
            // Passes false so opening the form only sets the texts and plays no score animation.
            RefreshPlayerAccountDataShow(false);
            // The GM number field is visible only when the account's ShowGM flag is set.
            mInputField.gameObject.SetActive(GameEntry.PlayerAccount.ShowGM);
            // Starts every session with the prop panel hidden until the prop button is clicked.
            ShowPropWindow(false);
            // Keeps the effect hidden until the tween's onPlay handler shows it.
            mScoreChangeEffectObj.SetActive(false);
            //将排行榜的数据读取出来，方便在多个场景进行使用
            LFServerComponent.ReadRankingList(null);
        }

        /// <summary>
        /// Undoes OnOpen in reverse: it removes the form's listeners, clears the cell click
        /// handlers, then hides each cell's content.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            RemoveEvent();
            // Cell click handlers are added only in the cell constructors, so after this the cells
            // stay unclickable until InitilizeMapUI builds new cell objects.
            ReleaseMapCellEvent();
            // Each row is walked with its own length. mMapCellItems must be non-null, so
            // InitilizeMapUI must have been called at least once.
            for (int i = 0; i < mMapCellItems.Length; ++i)
            {
                for (int j = 0; j < mMapCellItems[i].Length; ++j)
                {
                    // Hides only the content child; the cell root and its button stay active.
                    mMapCellItems[i][j].OnClose();
                }
            }
        }

        /// <summary>
        /// 初始化地图单元格
        /// </summary>
        /// <param name="rowsCount"></param>
        /// <param name="colsCount"></param>
        /// <param name="mapCellCallback"></param>
        /// <param name="propCallback"></param>
        /// <param name="treasureBoxCallback"></param>
        /// <param name="storageCallback"></param>
        /// <param name="saveCallback"></param>
        public void InitilizeMapUI(int rowsCount, int colsCount, Action<int,int> mapCellCallback, Action<ConfigPropData> propCallback, Action treasureBoxCallback, Action storageCallback, Action saveCallback)
        {
            //初始化地图UI
            List<Transform> cloneList = Util.CloneInner(mCellItemGroupRoot.transform, rowsCount * colsCount);
            // A jagged array: one array per row, each colsCount long. The grid coordinates used by
            // every refresh method index it as [row][col].
            mMapCellItems = new GameUIMapCellItem[rowsCount][];
            // The clone list holds the templates in row-major order, filled row by row here.
            for (int i = 0; i < rowsCount; ++i)
            {
                // Every row gets the same column count, so later lookups can use any row and
                // column within rowsCount by colsCount.
                mMapCellItems[i] = new GameUIMapCellItem[colsCount];
                for (int j = 0; j < colsCount; ++j)
                {
                    // Row-major flattening. With colsCount 5, the cell at row 2, column 3 takes
                    // clone 2*5+3 = 13.
                    int index = i * colsCount + j;
                    // Each cell view wires its own root button to mapCellCallback, which receives
                    // (row, col).
                    mMapCellItems[i][j] = new GameUIMapCellItem(cloneList[index], i, j, mapCellCallback);
                }
            }

            //初始化预览
            var previewItem = Util.FindChild(gameObject, "PreviewItem").transform;
            // Found by child name under the whole form. The preview has no click callback.
            mPreviewCellItem = new GameUIPreviewCellItem(previewItem);

            //初始化宝箱的格子
            var treasureBoxItem = Util.FindChild(gameObject, "baoxiang").transform;
            // The treasure-box view calls treasureBoxCallback with no arguments when clicked.
            mTreasureBoxItem = new GameUITreasureBoxCellItem(treasureBoxItem, treasureBoxCallback);

            //初始化缓存
            var storageItem = Util.FindChild(gameObject, "chucun").transform;
            // The storage view calls storageCallback with no arguments when clicked.
            mStorageCellItem = new GameUITempStorageCellItem(storageItem, storageCallback);
            // Kept for OnClickSaveBtn, which runs it when the save button is clicked.
            mSaveCallback = saveCallback;

            //初始化道具面板
            mPropWindow?.InitPropItems(propCallback);
        }

        /// <summary>
        /// 设置道具面板的显示
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowPropWindow(bool isShow)
        {
            // Only toggles the panel object. The prop items and their callback come from
            // InitilizeMapUI.
            mPropWindowObj.SetActive(isShow);
        }

        /// <summary>
        /// 释放地图格子的点击事件
        /// </summary>
        private void ReleaseMapCellEvent()
        {
            // Every cell, the storage cell and the treasure-box cell drop all of their button
            // listeners, not just the ones this class added.
            for(int i=0,count= mMapCellItems.Length; i < count; ++i)
            {
                for(int j=0,colCount= mMapCellItems[i].Length; j < colCount; ++j)
                {
                    mMapCellItems[i][j].ReleaseEvent();
                }
            }
            // Also clears the stored callback, so a late click reaches no game code.
            mStorageCellItem.ReleaseEvent();
            // These two single cells are rebuilt along with the grid in InitilizeMapUI.
            mTreasureBoxItem.ReleaseEvent();
        }

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitComponents()
        {
            //地图区域
            mGameAreaObj = Util.FindChild(gameObject, "GameArea");
            //地图网格根节点
            mCellItemGroupRoot = Util.FindChild(gameObject, "MapCellGroup");
            //选中框
            mSelectFrameObj = Util.FindChild(gameObject, "SelectFrame");
            //阵营区域
            mFactionAreaObj = Util.FindChild(gameObject, "FactionArea");
            //产生按钮
            mAddButton = Util.FindChild<Button>(gameObject, "AddBtn");
            //使用按钮
            mUsePropButton = Util.FindChild<Button>(gameObject, "PropBtn");
            //称号显示
            mJobTitleText = Util.FindChild<Text>(gameObject, "jobtitle");
            // This DOTweenAnimation sits on the title text object. DoTitleChangeAnimations
            // restarts it.
            mJobTitleChangeAnimation = mJobTitleText.GetComponent<DOTweenAnimation>();
            //积分显示
            mScoreText = Util.FindChild<Text>(gameObject, "currency");
            // This DOTweenAnimation sits on the score text. RefreshPlayerAccountDataShow restarts
            // it when asked to animate.
            mScoreChangeAnimation = mScoreText.GetComponent<DOTweenAnimation>();
            //GMInput
            mInputField = Util.FindChild<InputField>(gameObject, "InputField");
            //广告部分
            mAdObj = Util.FindChild(gameObject, "GUANGGAO");
            //道具窗口
            mPropWindowObj = Util.FindChild(gameObject, "PropWindow");
            // The wrapper's constructor wires the close button. The items are filled later by
            // InitilizeMapUI.
            mPropWindow = new GameUIPropWindow(mPropWindowObj.transform);

            //功能区域
            mFunctionObj = Util.FindChild(gameObject, "FunctionWindow");
            // The function panel buttons are looked up from the form root, not from mFunctionObj.
            mRankBtn = Util.FindChild<Button>(gameObject, "Ranking");
            mIllustratedBtn = Util.FindChild<Button>(gameObject, "IllustratedBooks");
            mSettingBtn = Util.FindChild<Button>(gameObject, "Setting");
            mResetBtn = Util.FindChild<Button>(gameObject, "RestartButton");
            // A background button that covers the panel. Clicking it hides the function panel.
            mCloseFunctionBtn = Util.FindChild<Button>(gameObject, "FunctionCloseBg");
            // Save runs the game's save callback and then closes the panel.
            mSaveBtn = Util.FindChild<Button>(gameObject, "SaveButton");

            //每次新增加积分的时候的特效
            mScoreChangeEffectObj = Util.FindChild(gameObject, "light");
            // The tween is created once. Its end point is the score text's world position at init
            // time; only the start point is changed per play in PlayScoreChangeEffectAnim. Each
            // play lasts 0.75 seconds.
            mScoreChangeEffectAnimation = mScoreChangeEffectObj.transform.DOMove(mScoreText.transform.position, 0.75f, false);
            // A short delay before each run, applied again on every Restart.
            mScoreChangeEffectAnimation.SetDelay(0.01f);
            // InQuad starts slowly and speeds up toward the score text.
            mScoreChangeEffectAnimation.SetEase(Ease.InQuad);
            // Paused right away so the tween does not start moving as soon as it is created.
            mScoreChangeEffectAnimation.Pause();
            // The effect object is hidden while idle. It becomes visible only when the tween
            // starts playing.
            mScoreChangeEffectAnimation.onPlay = () =>
            {
                // PlayScoreChangeEffectAnim hides the object before each restart, and this handler
                // shows it again.
                mScoreChangeEffectObj.SetActive(true);
            };
            // Keeps the tween alive after it completes. Without this, DOTween would kill it after
            // the first run, and later Restart and ChangeStartValue calls would have no effect.
            mScoreChangeEffectAnimation.SetAutoKill(false);
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvent()
        {
            // The GM field reacts when editing ends, not on every keystroke.
            mInputField.onEndEdit.AddListener(OnGMInputEndEdit);
            mUsePropButton.onClick.AddListener(OnClickUseProp);

            //点击生成按钮事件
            mAddButton.onClick.AddListener(OnClickAddBtn);
            mRankBtn.onClick.AddListener(OnClickRankBtn);
            mIllustratedBtn.onClick.AddListener(OnClickIllustratedBtn);
            mSettingBtn.onClick.AddListener(OnClickSettingBtn);
            mResetBtn.onClick.AddListener(OnClickResetBtn);
            mSaveBtn.onClick.AddListener(OnClickSaveBtn);
            // The panel's background button closes the panel.
            mCloseFunctionBtn.onClick.AddListener(OnClickCloseFunctionBtn);
        }

        /// <summary>
        /// 移除事件
        /// </summary>
        private void RemoveEvent()
        {
            // Removes the same method groups added in RegisterEvent. Delegates for the same method
            // on the same instance compare equal, so exactly those listeners come off.
            mInputField.onEndEdit.RemoveListener(OnGMInputEndEdit);
            mUsePropButton.onClick.RemoveListener(OnClickUseProp);
            mAddButton.onClick.RemoveListener(OnClickAddBtn);

            // Other listeners on these buttons stay in place; only this form's handlers are
            // removed.
            mRankBtn.onClick.RemoveListener(OnClickRankBtn);
            mIllustratedBtn.onClick.RemoveListener(OnClickIllustratedBtn);
            mSettingBtn.onClick.RemoveListener(OnClickSettingBtn);
            mResetBtn.onClick.RemoveListener(OnClickResetBtn);
            mSaveBtn.onClick.RemoveListener(OnClickSaveBtn);
            mCloseFunctionBtn.onClick.RemoveListener(OnClickCloseFunctionBtn);
        }

        /// <summary>
        /// 点击使用道具
        /// </summary>
        private void OnClickUseProp()
        {
            // Opens the prop panel. Choosing a prop reaches the game through the propCallback
            // given to InitilizeMapUI.
            ShowPropWindow(true);
        }

        /// <summary>
        /// 点击排行榜
        /// </summary>
        private void OnClickRankBtn()
        {
            // Opens the ranking form in the "MainGame" UI group and hides the function panel
            // behind it.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("RankingUI"), "MainGame");
            mFunctionObj.SetActive(false);
        }

        /// <summary>
        /// 点击重新开始
        /// </summary>
        private void OnClickResetBtn()
        {
            // The panel is hidden before the dialog appears, so cancelling returns to the plain
            // game screen.
            mFunctionObj.SetActive(false);
            //弹窗提示是否确认重开
            GameEntry.TipsWindow.ShowConfirmTips(RestartConfirmStr, () => {
                // Closing first runs OnClose, which removes the listeners and cell handlers before
                // the game is reset.
                GameEntry.UI.CloseUIForm(this);
                // The reset runs only when the current procedure is ProcedureMainGame; otherwise
                // the form just closes.
                if(GameEntry.Procedure.CurrentProcedure is ProcedureMainGame)
                {
                    (GameEntry.Procedure.CurrentProcedure as ProcedureMainGame).ResetGame();
                }

            }, () => {

            }, "提示");
        }

        /// <summary>
        /// 点击保存
        /// </summary>
        private void OnClickSaveBtn()
        {
            // The callback is null until InitilizeMapUI has run, so before then the click only
            // closes the panel.
            if (mSaveCallback != null)
            {
                mSaveCallback.Invoke();
            }
            // Reuses the close handler so the panel hides after saving.
            OnClickCloseFunctionBtn();
        }

        /// <summary>
        /// 点击图鉴
        /// </summary>
        private void OnClickIllustratedBtn()
        {
            // Opens the illustrated book form in the "MainGame" group, like the ranking and
            // settings buttons.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("IllustratedBooks"), "MainGame");
            mFunctionObj.SetActive(false);
        }

        /// <summary>
        /// 点击设置
        /// </summary>
        private void OnClickSettingBtn()
        {
            // Opens the settings form in the "MainGame" group and hides the function panel.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("Setting"), "MainGame");
            mFunctionObj.SetActive(false);
        }

        /// <summary>
        /// 点击生成
        /// </summary>
        private void OnClickAddBtn()
        {
            // Shows the panel that holds the ranking, book, settings, restart and save buttons.
            mFunctionObj.SetActive(true);
        }

        /// <summary>
        /// 点击关闭功能面板
        /// </summary>
        private void OnClickCloseFunctionBtn()
        {
            // Also used by OnClickSaveBtn after saving.
            mFunctionObj.SetActive(false);
        }

        /// <summary>
        /// GM输入
        /// </summary>
        /// <param name="value"></param>
        private void OnGMInputEndEdit(string value)
        {
            // An empty entry, including a field cleared before leaving it, is ignored without
            // logging.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            int number = 0;
            // Only whole numbers pass. "42" becomes 42; "4.2" or "abc" logs an error and stops.
            if (!int.TryParse(value, out number))
            {
                Debug.LogError("输入错误，请输入数字...");
                return;
            }
            //临时将输入的数字当做生成用的ID
            GMGeneratePreview?.Invoke(number);
        }

        /// <summary>
        /// 预热缓存一些格子的背景图片
        /// </summary>
        public static Dictionary<int, Sprite> tempCellBgSpriteDic = new Dictionary<int, Sprite>();
        /// <summary>
        /// Fills the static tempCellBgSpriteDic, keyed by config type ID, which every cell view
        /// reads when it draws its background. It is cleared and reloaded on each open, using the
        /// background for the account's Sex. The dictionary is static, so it is shared by every
        /// instance of this form.
        /// </summary>
        private void PreloadCellBgSprite()
        {
            // Clearing drops the sprites loaded for the previous Sex, so each TypeID is requested
            // again.
            tempCellBgSpriteDic.Clear();
            // Counts the load requests issued. The lambdas capture it, so callbacks compare
            // against its current value.
            int tempSpriteCount = 0;
            ConfigTypes.ForeachConfig((configTypeData)=> {
                // Skips a TypeID that already has a sprite, so a duplicate type ID starts no
                // second load.
                if (!tempCellBgSpriteDic.ContainsKey(configTypeData.TypeID))
                {
                    // Types without a background for the current Sex are skipped and get no
                    // dictionary entry.
                    if (configTypeData.IconBgDic.ContainsKey(GameEntry.PlayerAccount.AccountData.Sex))
                    {
                        //加载背景图
                        string bgAssetName = string.Format("Resources/Icon/{0}", configTypeData.IconBgDic[GameEntry.PlayerAccount.AccountData.Sex]);
                        // The success callback builds the sprite. The failure callback is empty,
                        // so a failed type gets no entry and the count of loaded sprites stays
                        // below the number requested.
                        GameEntry.Resource.LoadAsset(AssetUtility.GetImageAssetName(bgAssetName, "png"), new LoadAssetCallbacks(
                        (assetName, asset, duration, userData) => {
                            // A Sprite is made from the loaded Texture2D rather than loading a
                            // Sprite asset directly.
                            Texture2D tempTexture = asset as Texture2D;
                            //通过sprite来显示图片
                            Sprite tempSprite = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0, 0));
                            // Indexer assignment, so a repeated callback for the same TypeID
                            // replaces the entry instead of throwing.
                            tempCellBgSpriteDic[configTypeData.TypeID] = tempSprite;
                            // When callbacks arrive after the loop has issued every request, this
                            // turns true on the last success. With three requests, the first two
                            // successes give counts 1 and 2 against 3, and the third gives 3 >= 3.
                            bPreloadSpritesFlag = tempCellBgSpriteDic.Count >= tempSpriteCount;
                        }, (assetName, status, errorMessage, userData) => {
                        }));
                        // Incremented only after a load was actually requested, so skipped types
                        // do not count.
                        ++tempSpriteCount;
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// 选中某一个格子
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        public void SetCellSelect(int rowIndex, int colIndex)
        {
            // The frame is shown and moved to the cell root's world position. It is not
            // reparented.
            mSelectFrameObj.SetActive(true);
            // Row and column index the grid built in InitilizeMapUI and must lie within its
            // bounds.
            mSelectFrameObj.transform.position = mMapCellItems[rowIndex][colIndex].mCellRootTrans.position;
        }

        /// <summary>
        /// 取消选中格子
        /// </summary>
        public void SetCellNonSelect()
        {
            // Only hides the frame; its last position is kept until the next selection.
            mSelectFrameObj.SetActive(false);
        }

        /// <summary>
        /// 开启、关闭显示预览格子的透明效果
        /// </summary>
        /// <param name="IsPreview"></param>
        public void SetPreviewCellStatus(bool IsPreview)
        {
            // Only changes the alpha of the preview's icon image.
            mPreviewCellItem.SetPreviewStatus(IsPreview);
        }

        /// <summary>
        /// 刷新某个区域内的所有格子的展示,或者可以预览
        /// </summary>
        /// <param name="gameMapCells"></param>
        public void RefreshMapCellShow(List<GameMapCell> gameMapCells,bool showMergePreview = false)
        {
            //当前选择的格子
            var curSelectCell = gameMapCells[gameMapCells.Count-1];
            // The last entry of the list is taken as the selected cell, so the list must be
            // non-empty and end with that cell.
            var curSelectGameUICell = mMapCellItems[curSelectCell.RowIndex][curSelectCell.ColIndex];
            foreach (var gameMapCell in gameMapCells)
            {
                // The cell's data is redrawn first; the merge preview is then applied on top.
                mMapCellItems[gameMapCell.RowIndex][gameMapCell.ColIndex].RefreshCellShow(gameMapCell);
                // Every listed cell nudges toward the selected cell. The selected cell itself
                // matches mergeCell == this and pauses instead.
                mMapCellItems[gameMapCell.RowIndex][gameMapCell.ColIndex].ShowMergePreview(showMergePreview, curSelectGameUICell);
            }
        }

        /// <summary>
        /// 更新单个格子的显示
        /// </summary>
        /// <param name="gameMapCell"></param>
        public void RefreshMapCellShow(GameMapCell gameMapCell)
        {
            // Redraws the cell only and leaves its merge preview tween as it is.
            mMapCellItems[gameMapCell.RowIndex][gameMapCell.ColIndex].RefreshCellShow(gameMapCell);
        }

        /// <summary>
        /// 获取UI格子的根节点的transform
        /// </summary>
        /// <param name="gameMapCell"></param>
        public Transform FindUIMapCellItem(GameMapCell gameMapCell)
        {
            // Returns the cell root, which is also the target for the select frame and the score
            // effect.
            return mMapCellItems[gameMapCell.RowIndex][gameMapCell.ColIndex].mCellRootTrans;
        }

        /// <summary>
        /// 获取UI格子的根节点的RectTransform
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        public RectTransform FindUIMapCellTrans(int rowIndex,int colIndex)
        {
            // The as cast yields null if the root is not a RectTransform.
            return mMapCellItems[rowIndex][colIndex].mCellRootTrans as RectTransform;
        }

        /// <summary>
        /// 刷新预览格子的显示
        /// </summary>
        /// <param name="gamePreviewCell"></param>
        public void RefreshPreviewCellShow(GamePreviewCell gamePreviewCell)
        {
            // Uses the base refresh: it hides the content when empty, otherwise draws the
            // background, icon, name and level.
            mPreviewCellItem.RefreshCellShow(gamePreviewCell);
        }

        /// <summary>
        /// 刷新临时存储格子的显示
        /// </summary>
        /// <param name="gameTempStorageCell"></param>
        public void RefreshStorageCellShow(GameTempStorageCell gameTempStorageCell)
        {
            // Draws the stored item first, then sets the time and ad indicators.
            mStorageCellItem.RefreshCellShow(gameTempStorageCell);
            // IsAvaliable picks which of the two indicator objects is shown, and FreeTime is
            // written as plain text.
            mStorageCellItem.RefreshTime(gameTempStorageCell.IsAvaliable, gameTempStorageCell.FreeTime);
        }

        /// <summary>
        /// 刷新宝箱格子的显示
        /// </summary>
        /// <param name="gameTreasureBoxCell"></param>
        public void RefreshTreasureBoxShow(GameTreasureBoxCell gameTreasureBoxCell)
        {
            // The treasure-box override also switches its free and no-free indicators.
            mTreasureBoxItem.RefreshCellShow(gameTreasureBoxCell);
        }

        /// <summary>
        /// 刷新宝箱的倒计时
        /// </summary>
        /// <param name="time"></param>
        public void RefreshTreasureBoxCountDown(float time)
        {
            // The seconds are formatted as mm:ss by the treasure-box view.
            mTreasureBoxItem.RefreshTimeShow(time);
        }

        /// <summary>
        /// 设置合成格子的可以合成的预览
        /// </summary>
        /// <param name="mateCell">预计合成等待的合成目标格</param>
        /// <param name="IsPreview">是否具有预览合成的属性</param>
        /// <param name="resultData">预计合成结果，可能没有</param>
        public void SetEnsureMergeCellItemPreview(GameMapCell mateCell,bool IsPreview, ConfigTypeRescData resultData = null)
        {
            //可以合成的提示
            mMapCellItems[mateCell.RowIndex][mateCell.ColIndex].ShowMateMergePreview(IsPreview);
        }

        /// <summary>
        /// 刷新个人账户数据的显示，称号和积分的刷新
        /// </summary>
        public void RefreshPlayerAccountDataShow(bool playScoreChangeAnimation = true, GameMapCell curSelectCell = null)
        {
            //称号数据，如果没有累积称号，用于显示无庸称号
            if(GameEntry.PlayerAccount.AccountData.JobTitle == 0)
            {
                // With no title yet, both texts are set and the method returns early, so no score
                // animation or effect plays even when one is requested.
                mJobTitleText.text = "无";
                // The score text is set on this path too, so it is not left showing an old value.
                mScoreText.text = GameEntry.PlayerAccount.AccountData.TotalScore.ToString();
                return;
            }

            // JobTitle is used as an id into ConfigTypeRescs, and the title shows that entry's
            // name.
            var configData = ConfigTypeRescs.GetData(GameEntry.PlayerAccount.AccountData.JobTitle);
            // If no config exists for the id, the method returns before touching either text,
            // leaving the old title and score showing.
            if (configData == null)
            {
                return;
            }
            mJobTitleText.text = configData.GetName;
            //积分数据
            mScoreText.text = GameEntry.PlayerAccount.AccountData.TotalScore.ToString();
            // The score text changes either way; only the pulse on the score text and the flying
            // effect depend on this flag.
            if (playScoreChangeAnimation)
            {
                //播放缩小动画
                mScoreChangeAnimation.DORestart(false);
                // The effect is skipped when curSelectCell is null, which is the default.
                PlayScoreChangeEffectAnim(curSelectCell);
            }
        }

        /// <summary>
        /// 播放积分的特效
        /// </summary>
        /// <param name="curMapCell">源的cell，从什么位置开始</param>
        public void PlayScoreChangeEffectAnim(GameMapCell curMapCell)
        {
            // A null cell means there is no start point, so no effect is shown.
            if(curMapCell == null)
            {
                return;
            }
            // Pausing first stops a run in progress before its start point is moved.
            if (mScoreChangeEffectAnimation.IsPlaying())
            {
                mScoreChangeEffectAnimation.Pause();
            }
            // The cell's grid coordinates must lie within the grid built by InitilizeMapUI.
            var curSelectGameUICell = mMapCellItems[curMapCell.RowIndex][curMapCell.ColIndex];
            if (curSelectGameUICell != null)
            {
                // Hiding before the restart avoids a one-frame flash at the old position; onPlay
                // shows the object again.
                mScoreChangeEffectObj.SetActive(false);
                // The object is placed at the source cell so it starts from the right spot even
                // before the tween updates it.
                mScoreChangeEffectObj.transform.position = curSelectGameUICell.mCellRootTrans.position;
                //更新动画的起始位置，重新进行初始化
                mScoreChangeEffectAnimation.ChangeStartValue(curSelectGameUICell.mCellRootTrans.position, -1f);
                // Restart replays from the new start and applies the 0.01 second delay again.
                mScoreChangeEffectAnimation.Restart();
            }
        }

        /// <summary>
        /// 执行Title改变的动画
        /// </summary>
        public void DoTitleChangeAnimations()
        {
            // Restarts the title animation from its beginning, even if it is already running.
            mJobTitleChangeAnimation.DORestart(false);
        }

        /// <summary>
        /// 单一的Cell格子基础类
        /// </summary>
        private class GameUICellBase
        {
            /// <summary>
            /// A child named "CellItem" under the root. Hiding it makes the cell look empty while
            /// the root and its button stay active.
            /// </summary>
            protected GameObject mCellContentObj;
            protected Image mContentBgImage;
            protected Image mContentImage;
            protected Text mContentText;
            protected Text mLevelText;
            protected GameCellBase mCellData;
            /// <summary>
            /// Root passed to the constructor. Other code positions the select frame and the score
            /// effect from it.
            /// </summary>
            public Transform mCellRootTrans
            {
                get;private set;
            }
            public GameUICellBase(Transform rootTrans)
            {
                mCellRootTrans = rootTrans;

                // Template layout contract: the root must have "CellItem", and that child must
                // have "Image", "Text" and "Lv" children.
                mCellContentObj = rootTrans.Find("CellItem").gameObject;
                mContentBgImage = mCellContentObj.GetComponent<Image>();
                mContentImage = Util.FindChild<Image>(mCellContentObj, "Image");
                mContentText = Util.FindChild<Text>(mCellContentObj, "Text");
                mLevelText = Util.FindChild<Text>(mCellContentObj, "Lv");
            }

            /// <summary>
            /// Stores the data, then hides the content for Empty cells or draws the background,
            /// icon, name and level from config. When the resc or type config is missing, it
            /// returns and leaves the previous visuals in place.
            /// </summary>
            public virtual void RefreshCellShow(GameCellBase gameCellData)
            {
                // The data is stored before any early return, so mCellData always points at the
                // last data given.
                mCellData = gameCellData;
                // Only Empty hides the content; every other status goes through the config
                // lookups.
                if (gameCellData.CurStatus == GameCellStatus.Empty)
                {
                    mCellContentObj.SetActive(false);
                    return;
                }
                //显示数据
                var rescData = ConfigTypeRescs.GetData(gameCellData.ShowDataIndex);
                // ShowDataIndex is the id into ConfigTypeRescs for the shown item.
                if (rescData == null)
                {
                    return;
                }
                //数据
                var typeData = ConfigTypes.GetData(rescData.Type);
                // The resc entry's Type selects the type config, whose TypeID keys the preloaded
                // background sprite.
                if (typeData == null)
                {
                    return;
                }
                //显示背景
                mContentBgImage.overrideSprite = tempCellBgSpriteDic[typeData.TypeID];
                //显示Icon图标
                Util.SetIcon(mContentImage, rescData.IconDic[GameEntry.PlayerAccount.AccountData.Sex]);
                //显示文字
                mContentText.text = rescData.GetName;

                //可合成的类型显示等级
                if (typeData.Function == (int)MergeType.BaseMerge)
                {
                    // Only types whose Function is BaseMerge show a level.
                    mLevelText.gameObject.SetActive(true);
                    //如果是最高级，特殊表示，到达了最高级
                    if (ConfigTypeRescs.IsMaxLevel(rescData.Type, rescData.LvID))
                    {
                        // The top level of the type shows "MAX" instead of a number.
                        mLevelText.text = "MAX";
                    }
                    else
                    {
                        // Other levels show the LvID; for example, level 3 shows "Lv:3".
                        mLevelText.text = string.Format("Lv:{0}", rescData.LvID);
                    }
                }
                else
                {
                    // Non-mergeable types hide the level text.
                    mLevelText.gameObject.SetActive(false);
                }

                //显示GameObject
                mCellContentObj.SetActive(true);
            }
        }

        /// <summary>
        /// 地图格子
        /// </summary>
        private class GameUIMapCellItem : GameUICellBase
        {
            /// <summary>
            /// 底部的按钮
            /// </summary>
            private Button mCellBgButton;
            /// <summary>
            /// Row in the grid, fixed at construction and passed to the click callback.
            /// </summary>
            public int RowIndex
            {
                get;private set;
            }
            /// <summary>
            /// Column in the grid, fixed at construction and passed with RowIndex.
            /// </summary>
            public int ColIndex
            {
                get;private set;
            }
            /// <summary>
            /// Cleared in ReleaseEvent, so clicks after that do nothing.
            /// </summary>
            private Action<int, int> mClickCallback;
            /// <summary>
            /// 可以进行合成的显示Obj
            /// </summary>
            private GameObject mCanMergeMateShowObj;
            /// <summary>
            /// 预览合成时的动态效果
            /// </summary>
            private Tweener mMergePreviewTween;

            //预置动画
            private DOTweenAnimation mPresetTweener;

            /// <summary>
            /// Wires the cell's root button to report (row, col), hides the mate marker, and sets
            /// up the paused preset and merge preview animations.
            /// </summary>
            public GameUIMapCellItem(Transform rootTrans, int rowIndex, int colIndex, Action<int,int> onClickCallback):base(rootTrans)
            {
                RowIndex = rowIndex;
                ColIndex = colIndex;
                mClickCallback = onClickCallback;                
                // The root must carry a Button. Its listener is removed only through ReleaseEvent.
                mCellBgButton = rootTrans.GetComponent<Button>();
                mCellBgButton.onClick.AddListener(OnClickBg);

                // Child marker found by name; it is shown when this cell is the merge target.
                mCanMergeMateShowObj = Util.FindChild(rootTrans.gameObject, "xin");
                mCanMergeMateShowObj.SetActive(false);

                // The DOTweenAnimation on the content child is paused here and restarted only for
                // Preset cells.
                mPresetTweener = mCellContentObj.GetComponent<DOTweenAnimation>();
                mPresetTweener.DOPause();

                //合成预览的动画
                // This is a looping yoyo nudge of the icon from the cell centre. The end value is
                // set for each preview in ShowMergePreview. It starts paused.
                mMergePreviewTween = mContentImage.transform.DOLocalMove(Vector3.zero, 0.5f);
                // -1 loops without end. Yoyo moves the icon out to the end value and back.
                mMergePreviewTween.SetLoops(-1, LoopType.Yoyo);
                mMergePreviewTween.SetEase(Ease.InOutQuad);
                // It stays paused until ShowMergePreview gives it a direction.
                mMergePreviewTween.Pause();
            }

            /// <summary>
            /// Runs the base redraw, then resets the marker, the icon offset and the content scale,
            /// so no leftover offset or scale from an earlier animation remains.
            /// </summary>
            public override void RefreshCellShow(GameCellBase gameCellData)
            {
                base.RefreshCellShow(gameCellData);
                mCanMergeMateShowObj.SetActive(false);
                // Puts the icon back at the cell centre, where the merge preview tween starts.
                mContentImage.transform.localPosition = Vector3.zero;
                mCellContentObj.transform.localScale = Vector3.one;
                // Only Preset cells loop the preset animation; other statuses pause it.
                if (gameCellData.CurStatus == GameCellStatus.Preset)
                {
                    mPresetTweener.DORestart(false);
                    
                }
                else
                {
                    mPresetTweener.DOPause();
                }
                
            }

            /// <summary>
            /// 释放事件
            /// </summary>
            public void ReleaseEvent()
            {
                // Removes every listener on the cell button, including ones added outside this
                // class.
                mCellBgButton.onClick.RemoveAllListeners();
                mClickCallback = null;
            }

            /// <summary>
            /// 显示合成的预览
            /// </summary>
            /// <param name="isPreview"></param>
            /// <param name="mergeCell"></param>
            public void ShowMergePreview(bool isPreview, GameUIMapCellItem mergeCell)
            {
                //如果不具有预览，或者相互的格子为同一个格子的话，就不会显示预览
                if (!isPreview || mergeCell == this)
                {
                    // Pausing leaves the icon wherever the tween stopped, until the next
                    // RefreshCellShow resets it.
                    mMergePreviewTween.Pause();
                }
                else
                {
                    //计算方向
                    Vector3 dir = (mergeCell.mCellRootTrans.position - mCellRootTrans.position).normalized;
                    // The end value is 20 units along the unit direction. For example, a target
                    // straight to the right gives (20,0,0), and the icon swings between the centre
                    // and 20 units right.
                    mMergePreviewTween.ChangeEndValue(dir * 20, false);
                    // Play resumes the looping tween toward the new end value.
                    mMergePreviewTween.Play();
                }
            }

            /// <summary>
            /// 显示可以被合成的效果
            /// </summary>
            /// <param name="isPreview"></param>
            public void ShowMateMergePreview(bool isPreview)
            {
                // Only toggles the marker; RefreshCellShow hides it again.
                mCanMergeMateShowObj.SetActive(isPreview);
            }

            private void OnClickBg()
            {
                // Reports this cell's fixed row and column to the grid callback.
                mClickCallback?.Invoke(RowIndex, ColIndex);
            }

            public void OnClose()
            {
                // Hides only the content, matching how an Empty cell looks.
                mCellContentObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 预览格子
        /// </summary>
        private class GameUIPreviewCellItem : GameUICellBase
        {
            /// <summary>
            /// No extra parts; the preview uses only the base redraw and the alpha switch below.
            /// </summary>
            public GameUIPreviewCellItem(Transform rootTrans) : base(rootTrans)
            {
            }

            /// <summary>
            /// 设置预览格子是否预览，添加透明度
            /// </summary>
            /// <param name="IsPreview"></param>
            public void SetPreviewStatus(bool IsPreview)
            {
                if (IsPreview)
                {
                    // Seventy percent opacity with no tint marks a preview.
                    mContentImage.color = new Color(1,1,1,0.7f);
                }
                else
                {
                    // Full opacity for a normal display.
                    mContentImage.color = Color.white;
                }
            }
        }

        /// <summary>
        /// 临时存储格子
        /// </summary>
        private class GameUITempStorageCellItem:GameUICellBase
        {
            /// <summary>
            /// 底部的按钮
            /// </summary>
            private Button mCellBgButton;
            private GameObject mADHaveTime;
            private Text mFreeTime;
            private GameObject mAdNoTime;
            private GameObject mStorageTextObj;
            private Action mClickCallback;
            /// <summary>
            /// Wires the storage root button to the callback and finds the indicator objects by
            /// child name.
            /// </summary>
            public GameUITempStorageCellItem(Transform rootTrans,Action clickCallback) :base(rootTrans)
            {
                mCellBgButton = rootTrans.GetComponent<Button>();
                mStorageTextObj = Util.FindChild(rootTrans.gameObject, "chucunText");
                mADHaveTime = Util.FindChild(rootTrans.gameObject, "adHaveTime");
                mFreeTime = Util.FindChild<Text>(rootTrans.gameObject, "countText");
                mAdNoTime = Util.FindChild(rootTrans.gameObject, "adNoTime");
                mCellBgButton.onClick.AddListener(OnClickCell);
                mClickCallback = clickCallback;
            }

            public void ReleaseEvent()
            {
                // Removes all listeners on the root button and drops the callback.
                mCellBgButton.onClick.RemoveAllListeners();
                mClickCallback = null;
            }

            /// <summary>
            /// 刷新免费时间和带Ad的时间
            /// </summary>
            /// <param name="haveTime"></param>
            /// <param name="time"></param>
            public void RefreshTime(bool haveTime,int time)
            {
                // Exactly one of the two indicator objects is active at a time, chosen by
                // haveTime.
                mADHaveTime.SetActive(haveTime);
                mAdNoTime.SetActive(!haveTime);
                // The number is shown as is, with no time formatting.
                mFreeTime.text = time.ToString();
            }

            private void OnClickCell()
            {
                mClickCallback?.Invoke();
            }
        }

        /// <summary>
        /// 宝箱
        /// </summary>
        private class GameUITreasureBoxCellItem : GameUICellBase
        {
            /// <summary>
            /// 底部的按钮
            /// </summary>
            private Button mCellBgButton;
            private GameObject mFreeObj;
            private GameObject mNoFreeObj;
            private Action mClickCallback;
            private Text mCountDownTime;
            /// <summary>
            /// Wires the treasure-box root button and finds the countdown text and the two
            /// indicator objects by child name.
            /// </summary>
            public GameUITreasureBoxCellItem(Transform rootTrans, Action clickCallback) : base(rootTrans)
            {
                mCellBgButton = rootTrans.GetComponent<Button>();
                mCountDownTime = Util.FindChild<Text>(rootTrans.gameObject, "TimeCountDown");
                mFreeObj = Util.FindChild(rootTrans.gameObject, "adHaveTime");
                mNoFreeObj = Util.FindChild(rootTrans.gameObject, "adNoTime");
                mCellBgButton.onClick.AddListener(OnClickCell);
                mClickCallback = clickCallback;
            }

            /// <summary>
            /// Runs the base redraw, then sets the indicators only when the data is a
            /// GameTreasureBoxCell; any other type returns after the base redraw.
            /// </summary>
            public override void RefreshCellShow(GameCellBase gameCellData)
            {
                base.RefreshCellShow(gameCellData);
                //加载正常
                var treasureBoxData = gameCellData as GameTreasureBoxCell;
                if (treasureBoxData == null)
                {
                    return;
                }

                // The free indicator is hidden on every refresh; only the no-free indicator
                // changes.
                mFreeObj.SetActive(false);
                // The no-free indicator is shown when FreeTimes is zero or less.
                if (treasureBoxData.FreeTimes > 0)
                {
                    mNoFreeObj.SetActive(false);
                }
                else
                {
                    mNoFreeObj.SetActive(true);
                }
            }

            public void RefreshTimeShow(float time)
            {
                // Convert.ToInt32 rounds to the nearest whole second, so 125.6 becomes 126 and
                // shows "02:06".
                TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(time));
                // Only minutes and seconds are shown, so the hours are dropped: 3725 seconds shows
                // "02:05".
                mCountDownTime.text = string.Format("{0}:{1}", ts.Minutes.ToString("00"), ts.Seconds.ToString("00"));
            }

            public void ReleaseEvent()
            {
                // Removes all listeners on the root button and drops the callback.
                mCellBgButton.onClick.RemoveAllListeners();
                mClickCallback = null;
            }

            private void OnClickCell()
            {
                mClickCallback?.Invoke();
            }
        }

        private class GameUIPropWindow
        {
            private GameObject mWindowObj;
            private Button mBgCloseBtn;
            private Transform mPropGrid;
            public GameUIPropWindow(Transform mWindowRootTrans)
            {
                // Wraps the prop panel: a background close button and a grid that is filled with
                // one item per configured prop.
                mWindowObj = mWindowRootTrans.gameObject;
                mBgCloseBtn = Util.FindChild<Button>(mWindowObj, "PropCloseBg");
                mPropGrid = Util.FindChild(mWindowObj, "PropGrid").transform;
                // Clears first so the close button holds exactly one CloseWindow listener.
                mBgCloseBtn.onClick.RemoveAllListeners();
                mBgCloseBtn.onClick.AddListener(CloseWindow);
            }

            public void InitPropItems(Action<ConfigPropData> propItemCallback)
            {
                // Runs on every open, so the items call the current game's callback; CloneInner
                // reuses the items made before.
                var tempDict = ConfigProps.GetConfigPropList;

                // One clone per configured prop; the grid's inner template is reused for cloning.
                var cloneList = Util.CloneInner(mPropGrid, tempDict.Count);
                int tempIndex = 0;
                foreach (var item in tempDict)
                {
                    // The item object is not stored. It stays reachable through the listener on
                    // its button.
                    new GameUIPropItem(cloneList[tempIndex++], item.Value, propItemCallback);
                }
            }

            private void CloseWindow()
            {
                // Only hides the panel; the items and their callback stay in place.
                mWindowObj.SetActive(false);
            }
        }

        private class GameUIPropItem
        {
            private Image mPropImage;
            private Button mPropBtn;
            private Text mPropNameText;
            private Action<ConfigPropData> mPropClickCallback;
            private ConfigPropData mPropItemData;

            public GameUIPropItem(Transform itemTrans, ConfigPropData propData, Action<ConfigPropData> propItemCallback)
            {
                // The image, button and "PropName" text come from the cloned item.
                mPropImage = itemTrans.GetComponent<Image>();
                mPropBtn = itemTrans.GetComponent<Button>();
                mPropNameText = itemTrans.Find("PropName").GetComponent<Text>();
                mPropItemData = propData;
                mPropClickCallback = propItemCallback;
                // Clears first so a reused clone does not keep the previous item's handler.
                mPropBtn.onClick.RemoveAllListeners();
                mPropBtn.onClick.AddListener(OnClickPropBtn);
                RefreshPropItemShow();
            }

            private void RefreshPropItemShow()
            {
                // With null data the clone keeps whatever icon and name it showed before.
                if(mPropItemData != null)
                {
                    Util.SetIcon(mPropImage, mPropItemData.Icon);
                    mPropNameText.text = mPropItemData.Name;
                }
            }

            private void OnClickPropBtn()
            {
                // Passes this item's config data to the callback given to InitilizeMapUI.
                mPropClickCallback?.Invoke(mPropItemData);
            }
        }
    }
}
