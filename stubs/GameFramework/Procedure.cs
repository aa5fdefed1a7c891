// Stand-in for GameFramework's procedures and their state machine: the scene names the procedure
// types and the entrance one; the entrance procedure starts once every Start of the first frame
// has run, and the current one is updated each frame.
using System;
using System.Collections.Generic;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;

namespace GameFramework.Fsm
{
    /// <summary>
    /// Only the current state is exposed here; the framework's IFsm&lt;T&gt; also gives the owner,
    /// the states and named data through GetData and SetData.
    /// </summary>
    public interface IFsm<T> where T : class
    {
        FsmState<T> CurrentState { get; }
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnInit(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnEnter(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ((Fsm<T>)fsm).ChangeState(typeof(TState));
        }
    }

    internal sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> states = new Dictionary<Type, FsmState<T>>();

        public Fsm(IEnumerable<FsmState<T>> states)
        {
            foreach (FsmState<T> state in states)
            {
                this.states[state.GetType()] = state;
                state.OnInit(this);
            }
        }

        public FsmState<T> CurrentState { get; private set; }

        public void Start(Type stateType)
        {
            CurrentState = states[stateType];
            CurrentState.OnEnter(this);
        }

        public void ChangeState(Type stateType)
        {
            CurrentState.OnLeave(this, false);
            Start(stateType);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            CurrentState?.OnUpdate(this, elapseSeconds, realElapseSeconds);
        }
    }
}

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ProcedureComponent : GameFrameworkComponent, IProcedureManager
    {
        [SerializeField]
        private string[] m_AvailableProcedureTypeNames = new string[0];

        [SerializeField]
        private string m_EntranceProcedureTypeName;

        private Fsm<IProcedureManager> fsm;

        public string[] AvailableProcedureTypeNames { get => m_AvailableProcedureTypeNames; set => m_AvailableProcedureTypeNames = value; }

        public string EntranceProcedureTypeName { get => m_EntranceProcedureTypeName; set => m_EntranceProcedureTypeName = value; }

        public ProcedureBase CurrentProcedure => fsm?.CurrentState as ProcedureBase;

        private void Update()
        {
            if (fsm == null)
            {
                List<ProcedureBase> procedures = new List<ProcedureBase>();
                foreach (string typeName in m_AvailableProcedureTypeNames)
                    procedures.Add((ProcedureBase)Activator.CreateInstance(FindType(typeName)));
                fsm = new Fsm<IProcedureManager>(procedures);
                fsm.Start(FindType(m_EntranceProcedureTypeName));
                return;
            }
            fsm.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        private static Type FindType(string typeName)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(typeName);
                if (t != null) return t;
            }
            // An unknown name throws here, from Update, and because fsm stays null the same throw
            // repeats every frame; the framework's component logs an error and stops starting the
            // procedures instead.
            throw new Exception("no procedure type " + typeName);
        }
    }
}
