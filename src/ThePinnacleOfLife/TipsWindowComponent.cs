/*
 * Keeps one tips window form and exposes calls to show hint or confirm tips and to hide it.
 * InitializeTipsWindow subscribes to the form-open events, then requests the TipsWindow form. The
 * form reference is stored only when the open-success event arrives with TipsWindowUI logic.
 * Before that, and after OnDestroy, every show and hide call does nothing because the calls are
 * null-conditional.
 */
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife
{
    // 小窗口组件
    public class TipsWindowComponent : GameFrameworkComponent
    {
        private ThePinnacleOfLife.UI.TipsWindowUI mTipsWindowUI;

        // 默认标题
        private const string DefaultTitleStr = "提示";

        public void InitializeTipsWindow()
        {
            // Subscribing before the open request ensures the success event that carries the form
            // is handled.
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccees);
            GameEntry.Event.Subscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);

            // 打开界面
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("TipsWindow"), "TipsWindow");
        }

        private void OnDestroy()
        {
            GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccees);
            GameEntry.Event.Unsubscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);

            if (mTipsWindowUI != null)
            {
                GameEntry.UI.CloseUIForm(mTipsWindowUI);
                mTipsWindowUI = null;
            }
        }

        /// <summary>
        /// The public overloads take the content first and an optional title that defaults to
        /// DefaultTitleStr. They forward the title first to the form.
        /// </summary>
        public void ShowHintTips(string msgContent, string msgTitle = DefaultTitleStr)
        {
            mTipsWindowUI?.ShowHintTips(msgTitle, msgContent);
        }

        public void ShowHintTips(string msgContent, Vector3 rootPosition, bool isLocalPosition = true, string msgTitle = DefaultTitleStr)
        {
            mTipsWindowUI?.ShowHintTips(msgTitle, msgContent, rootPosition, isLocalPosition);
        }

        public void ShowConfirmTips(string msgContent, System.Action confirmCallback, System.Action cancleCallback, string msgTitle = DefaultTitleStr)
        {
            mTipsWindowUI?.ShowConfirmTips(msgTitle, msgContent, confirmCallback, cancleCallback);
        }

        public void ShowConfirmTips(string msgContent, System.Action confirmCallback, System.Action cancleCallback, Vector3 rootPosition, bool isLocalPosition = true, string msgTitle = DefaultTitleStr)
        {
            mTipsWindowUI?.ShowConfirmTips(msgTitle, msgContent, confirmCallback, cancleCallback, rootPosition, isLocalPosition);
        }

        public void HideTipsWindow()
        {
            mTipsWindowUI?.HideTipsWindow();
        }

        private void OnOpenUIFormSuccees(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs args = e as OpenUIFormSuccessEventArgs;
            if (args == null) return;

            // The success event fires for every form that opens, so only a form whose logic is a
            // TipsWindowUI is kept. A later form of that type replaces the stored one.
            if (args.UIForm.Logic is ThePinnacleOfLife.UI.TipsWindowUI)
            {
                mTipsWindowUI = args.UIForm.Logic as ThePinnacleOfLife.UI.TipsWindowUI;
            }
        }

        // 打开失败
        private void OnOpenUIFormFailure(object sender, GameEventArgs e)
        {
        }
    }
}
