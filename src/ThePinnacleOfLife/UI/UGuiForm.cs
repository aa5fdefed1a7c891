using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife.UI
{
    /// <summary>
    /// Base of the game's forms: a UIFormLogic whose form can close itself.
    /// </summary>
    public abstract class UGuiForm : UIFormLogic
    {
        public void Close()
        {
            GameEntry.UI.CloseUIForm(this);
        }
    }
}
