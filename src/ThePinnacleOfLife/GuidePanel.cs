/*
 * Shows one guide step over the screen. OnInit must run first: it finds the children Mask (with
 * GuidanceEventPenetrate, Rect and Circle), CloneRoot, Finger and Dialog/Text by name. Each
 * SetGuideStepShow call rebuilds everything from the step's data: mask visibility, the target that
 * clicks pass to, one hole, the clone, the finger and the dialog. Nothing carries over from the
 * previous step except the dialog's size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// The guide's form: a mask that lets clicks through to the step's target only, the finger,
    /// the dialog beside the target and, for ShowType.Clone, a copy of the target above the mask.
    /// </summary>
    public class GuidePanel : UI.UGuiForm
    {
        private GameObject mMaskObj;
        private GuidanceEventPenetrate mPenetrate;
        private RectTransform mRectHole;
        private RectTransform mCircleHole;
        private Transform mCloneRoot;
        private Transform mFinger;
        private RectTransform mDialog;
        private Text mDialogText;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            mMaskObj = transform.Find("Mask").gameObject;
            mPenetrate = mMaskObj.GetComponent<GuidanceEventPenetrate>();
            mRectHole = mMaskObj.transform.Find("Rect") as RectTransform;
            mCircleHole = mMaskObj.transform.Find("Circle") as RectTransform;
            mCloneRoot = transform.Find("CloneRoot");
            mFinger = transform.Find("Finger");
            mDialog = transform.Find("Dialog") as RectTransform;
            mDialogText = mDialog.Find("Text").GetComponent<Text>();
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Shows one step of the guide around the target that the logic finds for it.
        /// </summary>
        public void SetGuideStepShow(ConfigGuideData data, IGuidanceLogic logic)
        {
            // With no logic or no target, the holes, clone and finger are hidden and the dialog is
            // centred on the panel. The mask still shows unless the ShowType is None.
            RectTransform target = logic != null ? logic.FindGuideTargetTrans(data) : null;
            ShowType showType = (ShowType)data.ShowType;
            MaskType maskType = (MaskType)data.MaskType;

            mMaskObj.SetActive(showType != ShowType.None);
            mPenetrate.SetTarget(target != null ? target.gameObject : null);
            // At most one hole shows, chosen by MaskType, and only for ShowType.Mask with a
            // target.
            ShowHole(mRectHole, target, showType == ShowType.Mask && maskType == MaskType.Rect);
            ShowHole(mCircleHole, target, showType == ShowType.Mask && maskType == MaskType.Circle);

            // The previous step's copy is removed before this step may add a new one.
            for (int i = mCloneRoot.childCount - 1; i >= 0; i--)
                Destroy(mCloneRoot.GetChild(i).gameObject);
            if (showType == ShowType.Clone && target != null)
            {
                // The copy is placed under CloneRoot at the target's world position.
                Transform clone = Instantiate(target.gameObject).transform;
                clone.SetParent(mCloneRoot);
                clone.position = target.position;
            }

            for (int i = 0; i < mFinger.childCount; i++)
                mFinger.GetChild(i).gameObject.SetActive(target != null && mFinger.GetChild(i).name == data.FingerType);
            if (target != null)
                mFinger.position = target.position;

            mDialogText.text = data.DialogText;
            // An empty or null dialog text hides the dialog, but its position is still updated.
            mDialog.gameObject.SetActive(!string.IsNullOrEmpty(data.DialogText));
            mDialog.position = DialogPosition(target, (DialogDir)data.DialogDir);
        }

        private static void ShowHole(RectTransform hole, RectTransform target, bool show)
        {
            hole.gameObject.SetActive(show && target != null);
            if (show && target != null)
            {
                hole.position = target.position;
                // The hole takes the target's sizeDelta as its size.
                hole.sizeDelta = target.sizeDelta;
            }
        }

        private Vector3 DialogPosition(RectTransform target, DialogDir dir)
        {
            if (target == null)
                return transform.position;
            // The offset is half the sum of both sizes. A 200x100 target and a 300x80 dialog give
            // (250, 90), so Right moves the dialog's centre 250 to the right. With centred pivots,
            // their edges then meet.
            Vector2 offset = (target.sizeDelta + mDialog.sizeDelta) * 0.5f;
            switch (dir)
            {
                case DialogDir.Left: return target.position - new Vector3(offset.x, 0);
                case DialogDir.Right: return target.position + new Vector3(offset.x, 0);
                case DialogDir.Top: return target.position + new Vector3(0, offset.y);
                case DialogDir.Bottom: return target.position - new Vector3(0, offset.y);
                default: return target.position;
            }
        }
    }
}
