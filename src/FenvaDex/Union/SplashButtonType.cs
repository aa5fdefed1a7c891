/*
 * Defines splash ad button styles numbered from one, so the default value zero matches no named
 * member.
 */
using UnityEngine;
using FenvaDex.Union;


namespace FenvaDex.Union
{
    /// <summary>
    /// 开屏广告按钮样式类型
    /// </summary>
    public enum SplashButtonType
    {
        FullScreen      =  1, //该样式开屏底部图片区需要开发者带上点击事件，开屏可点击区域跳转内容开发者决定
        DownloadBar     =  2  //底部热区指引提示条
    }
}
