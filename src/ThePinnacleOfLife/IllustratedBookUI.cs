/*
 * Shows the card catalogue form. On init it finds its child widgets, then for config types 1, 2
 * and 3 it clones a template row per config entry under the matching vertical layout group. It
 * attaches a component that fills in the name and level. Job rows also show an opposite-sex line
 * and the next level's value bonus, and hide themselves at max level. The close button listener is
 * added on open and removed on close.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThePinnacleOfLife
{
    public class IllustratedBookUI : UI.UGuiForm
    {
        UnityEngine.UI.Button btn_close;
        /// <summary>
        /// The {0} placeholder receives ConfigTypeRescs.GetOppositeSex() in OnInit.
        /// </summary>
        readonly string cleanerStr = "除初恋/{0}可以吸收任何卡片";
        GameObject item_job;
        UnityEngine.UI.VerticalLayoutGroup group_job;
        /// <summary>
        /// Clones made so far for the job list; CreateIllustratedItem reuses them and only adds the
        /// missing ones.
        /// </summary>
        List<GameObject> list_jobItem = new List<GameObject>();

        GameObject item_vehicle;
        UnityEngine.UI.VerticalLayoutGroup group_vehicle;
        List<GameObject> list_vehicleItem = new List<GameObject>();

        GameObject item_house;
        UnityEngine.UI.VerticalLayoutGroup group_house;
        List<GameObject> list_houseItem = new List<GameObject>();

        UnityEngine.UI.Text text_cleanerItem;

        private void InitComponent()
        {
            btn_close = Util.FindChild<UnityEngine.UI.Button>(this.gameObject, "Close");

            item_job = Util.FindChild(this.gameObject, "JobItem");
            group_job = Util.FindChild<UnityEngine.UI.VerticalLayoutGroup>(this.gameObject, "JobGroup");

            item_vehicle = Util.FindChild(this.gameObject, "VehicleItem");
            group_vehicle = Util.FindChild<UnityEngine.UI.VerticalLayoutGroup>(this.gameObject, "VehicleGroup");

            item_house = Util.FindChild(this.gameObject, "HouseItem");
            group_house = Util.FindChild<UnityEngine.UI.VerticalLayoutGroup>(this.gameObject, "HouseGroup");

            text_cleanerItem = Util.FindChild<UnityEngine.UI.Text>(this.gameObject, "CleanerItemText");
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitComponent();
            // Rows are built once in OnInit, not on each open, so reopening the form does not
            // rebuild them.
            CreateIllustratedItem<IllustratedJobItem>(ConfigTypeRescs.GetConfigsByType(1), item_job, group_job.transform, list_jobItem);
            CreateIllustratedItem<IllustratedVehicleItem>(ConfigTypeRescs.GetConfigsByType(2), item_vehicle, group_vehicle.transform, list_vehicleItem);
            CreateIllustratedItem<IllustratedHouseItem>(ConfigTypeRescs.GetConfigsByType(3), item_house, group_house.transform, list_houseItem);
            text_cleanerItem.text = string.Format(cleanerStr, ConfigTypeRescs.GetOppositeSex());
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Added per open and removed in OnClose, so repeated opens do not stack click
            // handlers.
            btn_close.onClick.AddListener(OnClickCloseBtn);
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);

            btn_close.onClick.RemoveListener(OnClickCloseBtn);
        }

        private void OnClickCloseBtn()
        {
            GameEntry.UI.CloseUIForm(this);
        }

        /// <summary>
        /// New clones are created only for entries past list_Item.Count, starting at that index and
        /// bound to data[i]. Existing clones are never rebound. If the list already has enough, the
        /// extras are hidden instead: with 5 clones and 3 rows, clones 0–2 stay active and 3–4 are
        /// hidden.
        /// </summary>
        private void CreateIllustratedItem<T>(List<ConfigTypeRescData> data, GameObject item, Transform parent, List<GameObject> list_Item) where T : IllustratedItemBase
        {
            GameObject obj;
            if (list_Item.Count < data.Count)
            {
                for (int i = list_Item.Count, j = data.Count; i < j; i++)
                {
                    obj = GameObject.Instantiate(item);
                    obj.SetActive(true);
                    list_Item.Add(obj);
                    obj.transform.SetParent(parent);
                    // SetParent keeps world scale by default, so scale is reset to avoid clones
                    // inheriting a distorted size under the canvas.
                    obj.transform.localScale = Vector3.one;
                    // SetItem needs the fields found in Awake; the clone was activated above so
                    // that AddComponent can run Awake right away when its parent is active.
                    obj.AddComponent<T>().SetItem(data[i]);
                }
            }
            else
            {
                var len = data.Count;
                for (int i = 0, j = list_Item.Count; i < j; i++)
                {
                    list_Item[i].gameObject.SetActive((i < len));
                }
            }
        }

        public class IllustratedItemBase : MonoBehaviour
        {
            UnityEngine.UI.Text text_name;
            UnityEngine.UI.Text text_lv;
            readonly string lvStr = "Lv{0}";

            private void Awake()
            {
                InitComponent();
            }

            protected virtual void InitComponent()
            {
                text_name = Util.FindChild<UnityEngine.UI.Text>(this.gameObject, "Name");
                text_lv = Util.FindChild<UnityEngine.UI.Text>(this.gameObject, "LV");
            }

            public virtual void SetItem(ConfigTypeRescData data)
            {
                text_name.text = data.GetName;
                // At max level, "Max" replaces the level number.
                if (!ConfigTypeRescs.IsMaxLevel(data.Type, data.LvID))
                {
                    text_lv.text = string.Format(lvStr, data.LvID);
                }
                else
                {
                    text_lv.text = "Max";
                }
            }
        }

        public class IllustratedJobItem : IllustratedItemBase
        {
            UnityEngine.UI.Text text_other;
            UnityEngine.UI.Text text_addition;
            readonly string otherStr = "初恋/{0}";
            readonly string additionStr = "身价加成{0}%";
            readonly string noaddtionStr = "无加成";

            protected override void InitComponent()
            {
                base.InitComponent();
                text_other = Util.FindChild<UnityEngine.UI.Text>(this.gameObject, "Other");
                text_addition = Util.FindChild<UnityEngine.UI.Text>(this.gameObject, "Addition");
            }

            public override void SetItem(ConfigTypeRescData data)
            {
                base.SetItem(data);
                text_other.text = string.Format(otherStr, ConfigTypeRescs.GetOppositeSex());
                // Job rows at max level are hidden, which overrides the SetActive(true) from
                // CreateIllustratedItem.
                if (!ConfigTypeRescs.IsMaxLevel(data.Type, data.LvID))
                {
                    gameObject.SetActive(true);
                    // The bonus shown is the one from the next level's row, not the current one.
                    var nextData = GameLogic.FindConfigTypeRescData(data.Type, data.LvID + 1);
                    // When no next-level row exists, text_addition keeps whatever text it already
                    // had.
                    if (nextData != null)
                    {
                        // Example: Multiplying = 12500 gives (12500 − 10000) / 100 = 25, so the
                        // text reads "身价加成25%".
                        text_addition.text = string.Format(additionStr, (nextData.Multiplying - 10000) / 100f);
                    }
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Uses only the base name and level display; the separate type exists for
        /// AddComponent&lt;T&gt;.
        /// </summary>
        public class IllustratedVehicleItem : IllustratedItemBase
        {

        }

        public class IllustratedHouseItem : IllustratedItemBase
        {

        }
    }
}
