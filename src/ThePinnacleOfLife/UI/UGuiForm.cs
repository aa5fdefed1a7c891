using UnityGameFramework.Runtime;

namespace ThePinnacleOfLife.UI
{
    /// <summary>
    /// Base of the game's forms; the forms close themselves through GameEntry.UI.
    /// </summary>
    public abstract class UGuiForm : UIFormLogic
    {
    }
}
