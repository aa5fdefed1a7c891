/*
 * Runs the character-creation form. The player picks a sex using either the picture or the text
 * button and types a name. Start checks the sex, then the name, then sensitive words, and on
 * success stores new PlayerAccountData and invokes StartGameCallBack. On open, if a saved record
 * exists, a confirm dialog either loads it and invokes the same callback, or clears it. Listeners
 * and state are reset on each open, and the callback is cleared on close.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    public class LoginUI : UI.UGuiForm
    {
        private Button manPicBtn;
        private Button womanPicBtn;
        private Button manBtn;
        private Button womanBtn;
        private Image selectManPicImage;
        private Image selectWomanPicImage;
        private InputField nameInput;
        private Button startGameBtn;

        /// <summary>
        /// Stays None until a sex button is pressed; start is refused while it is None.
        /// </summary>
        private PlayerAccountData.E_Sex selectSex;

        /// <summary>
        /// Cleared in OnClose, so the opener must assign it again for each opening of the form.
        /// </summary>
        public System.Action StartGameCallBack;

        private const string InputNameStr = "请您先输入名称";
        private const string SelectSexStr = "请您先选择性别";
        private const string InvalidNameStr = "名称中包含敏感字，请重新输入";
        private const string LoadRecordConfirmStr = "检测到您有保存的游戏记录，是否加载并继续之前的游戏？";

        private void InitComponent()
        {
            // transform.Find returns null for a wrong path, so any path that does not match the
            // prefab throws at GetComponent.
            manPicBtn = transform.Find("BG/Show/Button_nan_pic").GetComponent<Button>();
            womanPicBtn = transform.Find("BG/Show/Button_nv_pic").GetComponent<Button>();
            manBtn = transform.Find("BG/Show/Button_nan").GetComponent<Button>();
            womanBtn = transform.Find("BG/Show/Button_nv").GetComponent<Button>();
            selectManPicImage = transform.Find("BG/Show/Button_nan_pic/Select").GetComponent<Image>();
            selectWomanPicImage = transform.Find("BG/Show/Button_nv_pic/Select").GetComponent<Image>();
            nameInput = transform.Find("BG/Show/InputField").GetComponent<InputField>();
            startGameBtn = transform.Find("BG/Show/Button_Start").GetComponent<Button>();
        }

        private void RegisterEvent()
        {
            // The picture and text buttons for each sex share one handler, so both act the same.
            manPicBtn.onClick.AddListener(OnClickManBtn);
            manBtn.onClick.AddListener(OnClickManBtn);
            womanPicBtn.onClick.AddListener(OnClickWomanBtn);
            womanBtn.onClick.AddListener(OnClickWomanBtn);
            startGameBtn.onClick.AddListener(OnClickStartGameBtn);
        }

        private void RemoveEvent()
        {
            manPicBtn.onClick.RemoveListener(OnClickManBtn);
            manBtn.onClick.RemoveListener(OnClickManBtn);
            womanPicBtn.onClick.RemoveListener(OnClickWomanBtn);
            womanBtn.onClick.RemoveListener(OnClickWomanBtn);
            startGameBtn.onClick.RemoveListener(OnClickStartGameBtn);
        }

        private void OnClickManBtn()
        {
            selectSex = PlayerAccountData.E_Sex.Male;
            selectManPicImage.gameObject.SetActive(true);
            selectWomanPicImage.gameObject.SetActive(false);
        }

        private void OnClickWomanBtn()
        {
            selectSex = PlayerAccountData.E_Sex.Female;
            selectManPicImage.gameObject.SetActive(false);
            selectWomanPicImage.gameObject.SetActive(true);
        }

        private void OnClickStartGameBtn()
        {
            // Checks run in order (sex, then empty name, then sensitive words), and the first
            // failure shows a hint and stops.
            if (selectSex == PlayerAccountData.E_Sex.None)
            {
                GameEntry.TipsWindow.ShowHintTips(SelectSexStr, "提示");
                return;
            }

            // Only null or empty is rejected; a whitespace-only name passes this check.
            if (string.IsNullOrEmpty(nameInput.text))
            {
                GameEntry.TipsWindow.ShowHintTips(InputNameStr, "提示");
                return;
            }

            string filterStr;
            // When the check returns true, the hint is shown, the input is replaced by the
            // returned filterStr, and the player must press start again.
            if (SensitiveWordManager.GetInstance.CheckFilterWordAndReplace(nameInput.text, out filterStr, true, '*'))
            {
                GameEntry.TipsWindow.ShowHintTips(InvalidNameStr, "提示");
                nameInput.text = filterStr;
                return;
            }

            GameEntry.PlayerAccount.AccountData = new PlayerAccountData(CreateUID(), nameInput.text, selectSex);
            StartGameCallBack?.Invoke();
        }

        private string CreateUID()
        {
            // The id is the current tick count followed by the device identifier, so two starts on
            // one device differ whenever their tick counts differ.
            return System.DateTime.Now.Ticks.ToString() + SystemInfo.deviceUniqueIdentifier;
        }

        private void LoadRecord()
        {
            // Only reached from the confirm dialog that OnOpen shows when HasRecord is true.
            var record = GameEntry.PlayerAccount.LoadGameRecord();
            GameEntry.PlayerAccount.AccountData = new PlayerAccountData(record.Id, record.Name, record.Sex);
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitComponent();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterEvent();
            // Reset on every open, because InitComponent runs only once in OnInit and the form
            // keeps its last state.
            nameInput.text = "";
            selectSex = PlayerAccountData.E_Sex.None;
            selectManPicImage.gameObject.SetActive(false);
            selectWomanPicImage.gameObject.SetActive(false);

            if (GameEntry.PlayerAccount.HasRecord)
            {
                // Confirm loads the saved account and starts at once; cancel deletes the record
                // and leaves the form open for a new character.
                GameEntry.TipsWindow.ShowConfirmTips(LoadRecordConfirmStr, () =>
                {
                    GameEntry.PlayerAccount.UseRecord = true;
                    LoadRecord();
                    StartGameCallBack?.Invoke();
                }, () => { GameEntry.PlayerAccount.ClearGameRecord(); }, "提示");
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            RemoveEvent();

            nameInput.text = "";
            selectSex = PlayerAccountData.E_Sex.None;
            // Drops the callback so a later open cannot fire a stale handler.
            StartGameCallBack = null;
            selectManPicImage.gameObject.SetActive(false);
            selectWomanPicImage.gameObject.SetActive(false);
        }
    }
}
