/*
 * Drives the startup sequence. OnEnter loads the config and CSV tables, sets up the tips window
 * and the guide, listens for opened forms and opens Login. When the Login form opens, its start
 * callback is set to close the form and raise mStartGame. The next OnUpdate then switches to
 * ProcedureMainGame, and OnLeave removes the listener.
 */
using GameFramework.Event;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// Loads the config and the tables, opens the tips window, the guide and the login form, and
    /// goes on to the game once the player has logged in.
    /// </summary>
    public class ProcedureLaunch : ProcedureBase
    {
        private bool mStartGame;

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);
            // This is cleared on each entry, so a re-entry does not switch at once.
            mStartGame = false;
            GameEntry.Config.ReadData(AssetUtility.GetConfigAsset("DefaultConfig", false));
            GameEntry.GameConfig.LoadCSVData();
            GameEntry.TipsWindow.InitializeTipsWindow();
            GameEntry.Guidance.InitializeGuide();
            // Subscribing before OpenUIForm means the success event for Login is received.
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("Login"), "Login");
        }

        protected override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (mStartGame)
                ChangeState<ProcedureMainGame>(procedureOwner);
        }

        protected override void OnLeave(ProcedureOwner procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            base.OnLeave(procedureOwner, isShutdown);
        }

        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = e as OpenUIFormSuccessEventArgs;
            // Other forms that open are ignored.
            if (ne != null && ne.UIForm.Logic is LoginUI loginUI)
            {
                loginUI.StartGameCallBack = () =>
                {
                    GameEntry.UI.CloseUIForm(loginUI);
                    mStartGame = true;
                };
            }
        }
    }
}
