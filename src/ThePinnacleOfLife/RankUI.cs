/*
 * Shows the ranking list in a recycled scroll view, with one row for each entry of the player
 * account's RankList. OnInit connects the loop view to the row template and the scroll rect, then
 * builds its cell pool from the list as it stands. OnOpen hooks the close button and asks the
 * server component to read the ranking list; when that read completes, its callback rebinds the
 * visible cells to the refreshed list. itemCallBack binds every cell: it attaches a RankItem on
 * first use and fills it from the entry at the cell's index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    // 排行榜
    public class RankUI : ThePinnacleOfLife.UI.UGuiForm
    {
        /// <summary>
        /// Row view for one ranking entry. Its Text and Image children are looked up by name once,
        /// in Awake, and SetItem reuses them each time the cell is recycled onto another entry.
        /// </summary>
        public class RankItem : MonoBehaviour
        {
            private readonly string rankStr = "No.{0}";

            private Text text_rank;
            private Text text_name;
            private Text text_count;
            private Image img_icon;
            private Image img_man;
            private Image img_woman;

            private void Awake()
            {
                text_rank = Util.FindChild<Text>(gameObject, "Rank");
                text_name = Util.FindChild<Text>(gameObject, "Name");
                text_count = Util.FindChild<Text>(gameObject, "Count");
                img_icon = Util.FindChild<Image>(gameObject, "Icon");
                img_man = Util.FindChild<Image>(gameObject, "ManSex");
                img_woman = Util.FindChild<Image>(gameObject, "WomanSex");
            }

            public void SetItem(int index)
            {
                // The entry's rank_data is JSON read into an LFData. When parsing reports a
                // negative result, the row keeps showing whatever it was last bound to.
                LFServerComponent.GetRankingListSt rankListData = GameEntry.PlayerAccount.AccountData.RankList[index];
                LFData lfData = new LFData();
                if (lfData.ReadFromJson(rankListData.rank_data) < 0)
                {
                    Debug.LogError("ReadFromJson is Error...");
                    return;
                }

                // The rank shown is one-based, so index 0 becomes No.1.
                text_rank.text = string.Format(rankStr, (index + 1).ToString());
                text_name.text = (string)lfData["name"];
                text_count.text = rankListData.rank_score.ToString();

                // For any sex value other than Male or Female, both icons are hidden.
                img_man.gameObject.SetActive((int)lfData["sex"] == (int)PlayerAccountData.E_Sex.Male);
                img_woman.gameObject.SetActive((int)lfData["sex"] == (int)PlayerAccountData.E_Sex.Female);
            }
        }

        private Button btn_close;
        private GameObject item_rank;
        private ScrollRect scrollView_rank;
        private UGUILoopScrollView loopScrollView_rank;

        private void InitComponent()
        {
            btn_close = Util.FindChild<Button>(gameObject, "Close");
            item_rank = Util.FindChild(gameObject, "RankingItem");
            scrollView_rank = Util.FindChild<ScrollRect>(gameObject, "Scroll View");  // 这个放置在Cell物体的父级处
            loopScrollView_rank = Util.FindChild<UGUILoopScrollView>(gameObject, "LoopScrollView");   // 把滑动框组件放置在这个物体上

            // Both must be set before CreateFixedCell runs in OnInit, because building the pool
            // instantiates mCellObj.
            loopScrollView_rank.mCellObj = item_rank;
            loopScrollView_rank.mScrollView = scrollView_rank;
        }

        private void RegisterEvent()
        {
            btn_close.onClick.AddListener(OnClickBtnCallback);
        }
        private void RemoveEvent()
        {
            btn_close.onClick.RemoveListener(OnClickBtnCallback);
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitComponent();

            // Kept in a field so OnOpen's server callback can rebind with the same binder. It
            // activates the cell because CreateCell does not switch on the cells it creates.
            itemCallBack = (GameObject item, int index) =>
            {
                item.gameObject.SetActive(true);
                item.GetOrAddComponent<RankItem>().SetItem(index);
            };

            loopScrollView_rank.CreateFixedCell(GameEntry.PlayerAccount.AccountData.RankList, itemCallBack);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterEvent();
            // Until this read completes, the list on screen is the one held when the form was
            // initialized. Afterwards the visible window is rebound and the content is resized to
            // the new count.
            LFServerComponent.ReadRankingList((int order) =>
            {
                loopScrollView_rank.SetLoopScrollViewData(GameEntry.PlayerAccount.AccountData.RankList, itemCallBack);
            });
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            RemoveEvent();
        }

        private System.Action<GameObject, int> itemCallBack;

        private void OnClickBtnCallback()
        {
            GameEntry.UI.CloseUIForm(this);
        }
    }
}
