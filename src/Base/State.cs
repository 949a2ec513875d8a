/*
 * Implements a simple state machine. State is a base class whose virtual hooks do nothing, and
 * StateMachine keeps registered states by Id, switches between them and forwards calls to them.
 * ChangeState runs Exit on the old state before Enter on the new one. Update, FixedUpdate,
 * OnDrawGizmos and OnGUI reach only the current state, while the three refresh calls reach every
 * registered state.
 */
using System.Collections.Generic;

namespace Base
{
    //状态
    public class State
    {
        /// <summary>
        /// Key under which StateMachine files this state; it is read when RegisterState runs.
        /// </summary>
        protected int _id;

        public State(int id)
        {
            _id = id;
        }

        //状态ID
        virtual public int Id
        {
            get
            {
                return _id;
            }
        }

        //进入此状态
        virtual public void Enter()
        {

        }

        //退出此状态
        virtual public void Exit()
        {

        }

        //状态Update
        virtual public void Update()
        {

        }

        //状态FixedUpdate
        virtual public void FixedUpdate()
        {

        }

        //状态OnDrawGizmos
        virtual public void OnDrawGizmos()
        {

        }

        //状态OnGUI
        virtual public void OnGUI()
        {
        }

        //语言发生改变
        virtual public void OnRefreshLanguage()
        {
        }

        //Audio发生改变
        virtual public void OnRefreshAudio()
        {
        }

        //Graphic发生改变
        virtual public void OnRefreshGraphic()
        {
        }
    }

    //状态机
    public class StateMachine
    {
        /// <summary>
        /// States keyed by Id. _statesKeys is a snapshot of these keys, rebuilt on every register
        /// and unregister, and the refresh broadcasts iterate over it.
        /// </summary>
        private IDictionary<int, State> _states = new Dictionary<int, State>();
        private List<int> _statesKeys;

        /// <summary>
        /// These stay at 0 and null until the first ChangeState that finds its id.
        /// </summary>
        public int CurStateId;
        public State CurState;

        public StateMachine()
        {
        }

        public void RegisterState(State state)
        {
            // A null state or an Id already present is ignored, so the first state registered
            // under an id wins.
            if (null == state || _states.ContainsKey(state.Id))
            {
                return;
            }

            _states[state.Id] = state;
            _statesKeys = new List<int>(_states.Keys);
        }

        public void UnregisterState(int stateId)
        {
            // Only the dictionary and key list change. CurState is left as is, so removing the
            // current state does not call its Exit.
            if (_states.ContainsKey(stateId))
            {
                _states.Remove(stateId);
                _statesKeys = new List<int>(_states.Keys);
            }
        }

        public void ChangeState(int stateId)
        {
            // An unknown id, or one mapped to null, leaves the current state untouched. Changing
            // to the id that is already current still runs Exit and then Enter on the same object.
            if (_states.ContainsKey(stateId) && _states[stateId] != null)
            {
                if (null != CurState)
                {
                    CurState.Exit();
                }

                CurState = _states[stateId];
                CurStateId = stateId;

                if(null != CurState)
                {
                    CurState.Enter();
                }
            }
        }

        public State GetState(int stateId)
        {
            if (_states.ContainsKey(stateId))
            {
                return _states[stateId];
            }

            return null;
        }

        virtual public void Update()
        {
            if(null != CurState)
            {
                CurState.Update();
            }
        }

        virtual public void FixedUpdate()
        {
            if (null != CurState)
            {
                CurState.FixedUpdate();
            }
        }

        virtual public void OnDrawGizmos()
        {
            if (null != CurState)
            {
                CurState.OnDrawGizmos();
            }
        }

        virtual public void OnGUI()
        {
            if (null != CurState)
            {
                CurState.OnGUI();
            }
        }

        virtual public void OnRefreshLanguage()
        {
            // Walks the key snapshot rather than the dictionary, so every registered state is
            // notified, current or not.
            for (int i = 0; i < _statesKeys.Count; i++)
            {
                _states[_statesKeys[i]].OnRefreshLanguage();
            }
        }

        virtual public void OnRefreshAudio()
        {
            for (int i = 0; i < _statesKeys.Count; i++)
            {
                _states[_statesKeys[i]].OnRefreshAudio();
            }
        }

        virtual public void OnRefreshGraphic()
        {
            for (int i = 0; i < _statesKeys.Count; i++)
            {
                _states[_statesKeys[i]].OnRefreshGraphic();
            }
        }
    }
}
