using GameFramework.Procedure;
using ProcedureOwner = GameFramework.Fsm.IFsm<GameFramework.Procedure.IProcedureManager>;

namespace ThePinnacleOfLife
{
    /// <summary>
    /// Runs one GameLogic: starts it once its form is ready, updates it until the game is over.
    /// </summary>
    public class ProcedureMainGame : ProcedureBase
    {
        private GameLogic mGameLogic;

        protected override void OnEnter(ProcedureOwner procedureOwner)
        {
            base.OnEnter(procedureOwner);
            mGameLogic = new GameLogic();
            mGameLogic.Initialize();
        }

        protected override void OnUpdate(ProcedureOwner procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (!mGameLogic.b_GameStartFlag)
                mGameLogic.CheckGameStart();
            else if (!mGameLogic.b_GameEndFlag)
                mGameLogic.OnGameUpdate(elapseSeconds, realElapseSeconds);
        }

        protected override void OnLeave(ProcedureOwner procedureOwner, bool isShutdown)
        {
            mGameLogic.ShutDown();
            base.OnLeave(procedureOwner, isShutdown);
        }

        /// <summary>
        /// Drops the current game and starts a new one.
        /// </summary>
        public void ResetGame()
        {
            mGameLogic.ShutDown();
            mGameLogic = new GameLogic();
            mGameLogic.Initialize();
        }
    }
}
