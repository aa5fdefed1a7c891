/*
 * Drives one reusable tips window. OnInit caches the window's children and attaches both button
 * listeners once, and OnOpen hides the window. Every show overload goes through Show, which sets
 * the texts and callbacks and toggles Cancel, then places the window at its default or a given
 * position. Hint overloads store null callbacks and hide Cancel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife.UI
{
    /// <summary>
    /// One window with a title, a content text, a confirm and a cancel button. A button hides the
    /// window, then calls its callback if any.
    /// </summary>
    public class TipsWindowUI : UGuiForm
    {
        private Transform mWindow;
        private Text mTitleText;
        private Text mContentText;
        private Button mConfirmBtn;
        private Button mCancelBtn;
        private Vector3 mDefaultPosition;
        private System.Action mConfirmCallback;
        private System.Action mCancelCallback;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            mWindow = transform.Find("Window");
            mTitleText = mWindow.Find("Title").GetComponent<Text>();
            mContentText = mWindow.Find("Content").GetComponent<Text>();
            mConfirmBtn = mWindow.Find("ConfirmButton").GetComponent<Button>();
            mCancelBtn = mWindow.Find("CancelButton").GetComponent<Button>();
            // The starting local position is saved so the overloads without a position can put the
            // window back after a positioned call.
            mDefaultPosition = mWindow.localPosition;
            // The listeners read the callback fields at click time, so a click runs whatever the
            // latest Show stored.
            mConfirmBtn.onClick.AddListener(() => OnClickButton(mConfirmCallback));
            mCancelBtn.onClick.AddListener(() => OnClickButton(mCancelCallback));
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            HideTipsWindow();
        }

        public void ShowHintTips(string title, string content)
        {
            // With no callbacks, Confirm only hides the window.
            Show(title, content, null, null, false);
            mWindow.localPosition = mDefaultPosition;
        }

        public void ShowHintTips(string title, string content, Vector3 rootPosition, bool isLocalPosition)
        {
            Show(title, content, null, null, false);
            MoveTo(rootPosition, isLocalPosition);
        }

        public void ShowConfirmTips(string title, string content, System.Action confirmCallback, System.Action cancelCallback)
        {
            Show(title, content, confirmCallback, cancelCallback, true);
            mWindow.localPosition = mDefaultPosition;
        }

        public void ShowConfirmTips(string title, string content, System.Action confirmCallback, System.Action cancelCallback, Vector3 rootPosition, bool isLocalPosition)
        {
            Show(title, content, confirmCallback, cancelCallback, true);
            MoveTo(rootPosition, isLocalPosition);
        }

        public void HideTipsWindow()
        {
            mWindow.gameObject.SetActive(false);
        }

        private void Show(string title, string content, System.Action confirmCallback, System.Action cancelCallback, bool showCancel)
        {
            mTitleText.text = title;
            mContentText.text = content;
            mConfirmCallback = confirmCallback;
            mCancelCallback = cancelCallback;
            mCancelBtn.gameObject.SetActive(showCancel);
            mWindow.gameObject.SetActive(true);
        }

        private void MoveTo(Vector3 rootPosition, bool isLocalPosition)
        {
            // A local position is set relative to the parent, and anything else is treated as a
            // world position.
            if (isLocalPosition)
                mWindow.localPosition = rootPosition;
            else
                mWindow.position = rootPosition;
        }

        private void OnClickButton(System.Action callback)
        {
            // The window is hidden before the callback runs, so a callback that calls Show again
            // leaves the new window visible.
            HideTipsWindow();
            callback?.Invoke();
        }
    }
}
