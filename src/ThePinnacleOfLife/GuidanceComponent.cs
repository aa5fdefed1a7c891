/*
 * Runs a step-by-step tutorial driven by a guide config table. InitializeGuide subscribes to
 * UI-open events, loads the guide CSV and asks the UI system to open the guide panel, whose
 * instance only arrives later through OnOpenUIFormSuccess. StartGuidance records the logic object
 * and the start step. If the panel is not there yet, it sets mShowGuideFlag so that the open
 * handler runs the step once the panel appears. Each shown step goes to the panel and to the
 * logic's DoOnStepStart. Callers advance with FinishGuideStep, which follows NextStepId until a -1
 * entry ends the guide through StopGuidance.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife
{
    public class GuidanceComponent : GameFrameworkComponent
    {
        // 引导UI界面
        private GuidePanel mGuidePanel;
        // 当前进行中的引导逻辑
        private IGuidanceLogic mGuidanceLogic;
        // 当前引导步骤
        private int mCurGuideStep;
        // 是否正在进行引导
        private bool mIsDoGuideNow;
        // 是否已经初始化过新手引导了
        private bool HasInitGuide;
        // 是否显示引导UI
        private bool mShowGuideFlag;
        /// <summary>
        /// 是否需要新手引导了
        /// </summary>
        public bool NeedDoGuide { get { return !GameEntry.Setting.GetBool("Setting.HasFinishGuide", false); } }
        /// <summary>
        /// 当前新手引导id
        /// </summary>
        public int CurGuideStep { get { return mCurGuideStep; } }
        /// <summary>
        /// 是否正在进行引导
        /// </summary>
        public bool IsDoGuideNow { get { return mIsDoGuideNow; } }

        /// <summary>
        /// 初始化引导管理类
        /// </summary>
        public void InitializeGuide()
        {
            // Repeated calls return here, so the handler is not subscribed twice and a second
            // guide panel is not opened.
            if (HasInitGuide)
                return;

            // The subscription must come before OpenUIForm, because mGuidePanel is only captured
            // in OnOpenUIFormSuccess when the panel finishes opening.
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);

            mShowGuideFlag = false;
            mIsDoGuideNow = false;
            // Fills the guide table that GetData and StartStepId read later, so this must run
            // before any StartGuidance call.
            ConfigGuides.LoadConfig(GameEntry.GameConfig.LoadTextAsset("CSV/Guide", false), 0, "Guide");

            // 创建引导界面
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("GuidePanel"), "Guide");
            HasInitGuide = true;
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// 开始引导
        /// </summary>
        /// <param name="startStepId"> 开始引导步骤 </param>
        public void StartGuidance(IGuidanceLogic guidanceLogic, int startStepId)
        {
            mGuidanceLogic = guidanceLogic;
            mIsDoGuideNow = true;
            mCurGuideStep = startStepId;

            // The panel has not arrived yet, so the request is parked and OnOpenUIFormSuccess runs
            // the current step when the panel shows up.
            if (mGuidePanel == null)
            {
                mShowGuideFlag = true;
                return;
            }

            mGuidePanel.SetActive(true);
            DoGuideStep(mCurGuideStep);
        }

        public void StartGuidance(IGuidanceLogic guidanceLogic)
        {
            // Takes the start step from the loaded guide table, so it depends on InitializeGuide
            // having run.
            int startStepId = ConfigGuides.StartStepId;
            StartGuidance(guidanceLogic, startStepId);
        }

        /// <summary>
        /// 停止引导
        /// </summary>
        public void StopGuidance()
        {
            // Clearing mShowGuideFlag too keeps a panel that arrives later from restarting a guide
            // that was already stopped.
            mIsDoGuideNow = false;
            mShowGuideFlag = false;

            if (mGuidePanel != null)
            {
                mGuidePanel.SetActive(false);
            }

            if (mGuidanceLogic != null)
            {
                mGuidanceLogic.DoOnGuideStop();
                // Dropping the logic after notifying it means a second StopGuidance call does not
                // call DoOnGuideStop again.
                mGuidanceLogic = null;
            }
        }

        /// <summary>
        /// 执行引导步骤
        /// </summary>
        /// <param name="guideStep"> 引导步骤ID </param>
        private void DoGuideStep(int guideStep)
        {
            // The step id is stored before the lookup, so a missing config row leaves the guide
            // parked on that id and nothing is shown.
            mCurGuideStep = guideStep;
            // 首先根据引导ID取得引导的配置信息
            ConfigGuideData data = ConfigGuides.GetData(guideStep);
            if (data == null)
                return;

            // 下一步骤是-1表示引导结束
            if (data.NextStepId == -1)
            {
                StopGuidance();
                return;
            }

            mGuidePanel.SetGuideStepShow(data, mGuidanceLogic);
            if (mGuidanceLogic != null)
            {
                mGuidanceLogic.DoOnStepStart(data);
            }
        }

        /// <summary>
        /// 完成一步引导
        /// </summary>
        /// <param name="guideStep"></param>
        public void FinishGuideStep(int guideStep)
        {
            // Stale or out-of-order reports are ignored: FinishGuideStep(3) while step 5 is
            // current does nothing.
            if (!mIsDoGuideNow || guideStep != mCurGuideStep)
                return;

            ConfigGuideData data = ConfigGuides.GetData(guideStep);
            if (data == null)
                return;

            // 下一步骤是-1表示引导结束
            if (data.NextStepId == -1)
            {
                StopGuidance();
                return;
            }

            DoGuideStep(data.NextStepId);
        }

        /// <summary>
        /// 界面打开成功事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = e as OpenUIFormSuccessEventArgs;
            if (ne == null)
                return;

            // Other forms opening pass through untouched; only the guide panel instance is
            // captured.
            if (ne.UIForm.Logic is GuidePanel)
            {
                mGuidePanel = ne.UIForm.Logic as GuidePanel;
                // Starts a guide that was requested before the panel existed, or hides the panel
                // until StartGuidance needs it.
                if (mShowGuideFlag)
                {
                    mGuidePanel.SetActive(true);
                    DoGuideStep(mCurGuideStep);
                }
                else
                {
                    //  创建完后先关掉
                    mGuidePanel.SetActive(false);
                }
            }
        }
    }
}
