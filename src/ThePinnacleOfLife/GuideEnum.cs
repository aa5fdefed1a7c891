/*
 * Declares mask shapes and the callbacks a guide uses for each step: finding the target
 * RectTransform from step config, handling step start, and handling guide stop.
 */
using UnityEngine;



namespace ThePinnacleOfLife {
    public enum MaskType {
        None,
        Rect,
        Circle,
    }

    public interface IGuidanceLogic {
        /// <summary>
        /// 根据配置找对应的转换
        /// </summary>
        RectTransform FindGuideTargetTrans(ConfigGuideData guideStepData);

        /// <summary>
        /// 在引导步骤开始时，可以通过这个回调处理一些逻辑
        /// </summary>
        void DoOnStepStart(ConfigGuideData guideStepData);

        /// <summary>
        /// 引导停止时
        /// </summary>
        void DoOnGuideStop();
    }
}
