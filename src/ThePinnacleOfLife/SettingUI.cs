/*
 * Settings form with two switches that mute or unmute the Music and UISound sound groups. Each
 * switch is a button whose child Image slides to one side when the group is muted and to the other
 * when it plays. OnOpen places both knobs from the current mute state. Each click flips the state,
 * applies it to the group and moves the knob to match.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    //设置界面
    public class SettingUI : ThePinnacleOfLife.UI.UGuiForm
    {
        /// <summary>
        /// Knob offset for the unmuted side; the muted side uses its negation. The knob therefore
        /// sits at x 55 when the group plays and at x -55 when it is muted.
        /// </summary>
        private readonly Vector3 OnBlockPos = new Vector3(55, 0, 0);

        private Button mCloseBtn;
        private Button mMusicToggleBtn;
        private Transform mMusicToggleBlock;

        private Button mUISoundToggleBtn;
        private Transform mUISoundToggleBlock;

        private const string MusicGroupName = "Music";
        private const string UISoundGroupName = "UISound";

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitComponents();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterEvent();

            // Read again on every open, so the knobs reflect mute changes made while the form was
            // closed.
            SetBlockPos(mMusicToggleBlock, GameEntry.Sound.IsMuted(MusicGroupName));
            SetBlockPos(mUISoundToggleBlock, GameEntry.Sound.IsMuted(UISoundGroupName));
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterEvent();
        }

        private void InitComponents()
        {
            mCloseBtn = Util.FindChild<Button>(gameObject, "Close");

            mMusicToggleBtn = Util.FindChild<Button>(gameObject, "yinyue_kaiguan");
            mMusicToggleBlock = mMusicToggleBtn.transform.Find("Image");

            mUISoundToggleBtn = Util.FindChild<Button>(gameObject, "yinxiao_kaiguan");
            mUISoundToggleBlock = mUISoundToggleBtn.transform.Find("Image");
        }

        /// <summary>
        /// Listeners are added on open and removed on close, which keeps one handler per button
        /// across repeated opens.
        /// </summary>
        private void RegisterEvent()
        {
            mCloseBtn.onClick.AddListener(OnClickCloseBtn);
            mMusicToggleBtn.onClick.AddListener(OnClickMusicToggle);
            mUISoundToggleBtn.onClick.AddListener(OnClickUISoundToggle);
        }

        private void UnRegisterEvent()
        {
            mCloseBtn.onClick.RemoveListener(OnClickCloseBtn);
            mMusicToggleBtn.onClick.RemoveListener(OnClickMusicToggle);
            mUISoundToggleBtn.onClick.RemoveListener(OnClickUISoundToggle);
        }

        private void OnClickCloseBtn()
        {
            GameEntry.UI.CloseUIForm(this);
        }

        private void OnClickMusicToggle()
        {
            // isMuted is the new state, the inverse of the group's current one. It drives both the
            // mute call and the knob position.
            bool isMuted = !GameEntry.Sound.IsMuted(MusicGroupName);
            GameEntry.Sound.Mute(MusicGroupName, isMuted);
            SetBlockPos(mMusicToggleBlock, isMuted);
        }

        private void OnClickUISoundToggle()
        {
            bool isMuted = !GameEntry.Sound.IsMuted(UISoundGroupName);
            GameEntry.Sound.Mute(UISoundGroupName, isMuted);
            SetBlockPos(mUISoundToggleBlock, isMuted);
        }

        private void SetBlockPos(Transform blockTransform, bool isMuted)
        {
            blockTransform.localPosition = isMuted ? -OnBlockPos : OnBlockPos;
        }
    }
}
