// Stand-in for the Unity engine API (UnityEngine): Animator, a controller built in code by the host, StateMachineBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Keeps parameters; with a controller, runs its states once per frame (see Tick).</summary>
    public class Animator : Behaviour
    {
        private RuntimeAnimatorController _controller;
        [NonSerialized] private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        [NonSerialized] private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] private readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] private AnimatorState _state;
        [NonSerialized] private float _time;
        [NonSerialized] private bool _fresh;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set { _controller = value; _state = null; }
        }

        public void SetTrigger(string name) { _triggers.Add(name); }
        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var v) && v; }
        public void SetInteger(string name, int value) { _ints[name] = value; }
        public int GetInteger(string name) { return _ints.TryGetValue(name, out var v) ? v : 0; }

        /// <summary>Host API, not the engine's: the current state's name, or null before the first update.</summary>
        public string CurrentStateName { get { return _state == null ? null : _state.Name; } }

        /// <summary>Host API, not the engine's: whether a trigger is set and not yet consumed.</summary>
        public bool IsTriggerSet(string name) { return _triggers.Contains(name); }

        internal override void OnEngineEnable() { _state = null; }

        /// <summary>First update (or after being enabled): enter the default state. Later updates:
        /// advance the state's time, send the events it passed, then take at most one transition
        /// (any-state ones first, then the state's, in the order added).</summary>
        internal void Tick(float deltaTime)
        {
            if (_controller == null || _controller.States.Count == 0) return;
            if (_state == null) { Enter(_controller.Find(_controller.DefaultState) ?? _controller.States[0]); return; }
            var state = _state;
            float prev = _time;
            _time += deltaTime;
            foreach (var e in state.Events.ToArray())
                if ((e.Time > prev || (_fresh && e.Time >= prev)) && e.Time <= _time && _state == state)
                    gameObject.SendMessage(e.Function, e.Argument);
            _fresh = false;
            if (_state != state || !isActiveAndEnabled) return;
            var t = FindTransition();
            if (t == null) return;
            if (t.Trigger != null) _triggers.Remove(t.Trigger);
            Info("exit");
            Enter(_controller.Find(t.To));
        }

        private AnimatorTransition FindTransition()
        {
            foreach (var t in _controller.Transitions)
            {
                if (t.From != _state.Name) continue;
                if (t.Trigger != null && !_triggers.Contains(t.Trigger)) continue;
                if (t.IntParam != null && GetInteger(t.IntParam) != t.IntValue) continue;
                if (t.BoolParam != null && GetBool(t.BoolParam) != t.BoolValue) continue;
                if (t.AtEnd && _time < _state.Length) continue;
                return t;
            }
            return null;
        }

        private void Enter(AnimatorState state)
        {
            if (state == null) throw new InvalidOperationException("Animator: no such state");
            _state = state;
            _time = 0;
            _fresh = true;
            Info("enter");
        }

        private void Info(string what)
        {
            var state = _state;
            var info = new AnimatorStateInfo();
            foreach (var b in state.Behaviours.ToArray())
                EngineHost.Safe(() =>
                {
                    if (what == "enter") b.OnStateEnter(this, info, 0);
                    else b.OnStateExit(this, info, 0);
                });
        }
    }

    /// <summary>Built by the host in code. The first state added is the default one. Its
    /// behaviours are shared by every Animator that uses this controller.</summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorState> States = new List<AnimatorState>();
        public readonly List<AnimatorTransition> Transitions = new List<AnimatorTransition>();
        public string DefaultState;

        public AnimatorState AddState(string name, float length = 0f, params StateMachineBehaviour[] behaviours)
        {
            var s = new AnimatorState { Name = name, Length = length };
            s.Behaviours.AddRange(behaviours);
            States.Add(s);
            if (DefaultState == null) DefaultState = name;
            return s;
        }

        /// <summary>All the given conditions must hold: the trigger is set (it is consumed), the int
        /// parameter equals intValue, the bool parameter equals boolValue, the state's time reached its length.</summary>
        public AnimatorTransition AddTransition(string from, string to, string trigger = null, string intParam = null, int intValue = 0,
            string boolParam = null, bool boolValue = true, bool atEnd = false)
        {
            var t = new AnimatorTransition
            {
                From = from, To = to, Trigger = trigger, IntParam = intParam, IntValue = intValue,
                BoolParam = boolParam, BoolValue = boolValue, AtEnd = atEnd
            };
            Transitions.Add(t);
            return t;
        }

        internal AnimatorState Find(string name) { return States.FirstOrDefault(s => s.Name == name); }
    }

    /// <summary>Host API (controller building): a state with a length in seconds, behaviours and events.
    /// It converts to its name, so transitions can be given states or names.</summary>
    public class AnimatorState
    {
        public static implicit operator string(AnimatorState state) { return state == null ? null : state.Name; }

        public string Name;
        public float Length;
        public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        public readonly List<AnimatorStateEvent> Events = new List<AnimatorStateEvent>();

        /// <summary>When the state's time passes time, SendMessage(function, argument) to the animator's object.</summary>
        public AnimatorState AddEvent(float time, string function, object argument = null)
        {
            Events.Add(new AnimatorStateEvent { Time = time, Function = function, Argument = argument });
            return this;
        }
    }

    public class AnimatorStateEvent
    {
        public float Time;
        public string Function;
        public object Argument;
    }

    /// <summary>Host API (controller building).</summary>
    public class AnimatorTransition
    {
        public string From, To, Trigger, IntParam, BoolParam;
        public int IntValue;
        public bool BoolValue, AtEnd;
    }

    /// <summary>Handed to the behaviours; the game's code reads nothing of it.</summary>
    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
