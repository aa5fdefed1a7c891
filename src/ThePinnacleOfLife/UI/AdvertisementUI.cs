using UnityEngine;

namespace ThePinnacleOfLife.UI
{
    // 广告界面
    public class AdvertisementUI : UGuiForm
    {
    }
}
