// Stand-in for PlayMaker (HutongGames.PlayMaker and PlayMakerFSM): a plain state machine whose
// states, actions and event transitions are set in code. An event moves it to the next state, whose
// actions get OnEnter and then OnUpdate each frame until they finish; when all have finished the
// machine sends itself "FINISHED". Of PlayMaker's own actions, only "Call Method" that the levels' machines use.
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.All)]
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }

    public enum UIHint { Variable }

    [AttributeUsage(AttributeTargets.All)]
    public class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { }
    }

    public abstract class NamedVariable { }

    public class FsmFloat : NamedVariable { public float Value { get; set; } }

    public class FsmString : NamedVariable { public string Value { get; set; } }

    public class FsmVector3 : NamedVariable { public Vector3 Value { get; set; } }

    public class FsmGameObject : NamedVariable { public GameObject Value { get; set; } }

    public class FsmObject : NamedVariable { public UnityEngine.Object Value { get; set; } }

    public abstract class FsmStateAction
    {
        internal bool finished;

        public GameObject Owner { get; internal set; }

        public virtual void Awake() { }

        public virtual void Reset() { }

        public virtual void OnEnter() { }

        public virtual void OnUpdate() { }

        public void Finish() { finished = true; }
    }
}

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>PlayMaker's own "Call Method": calls a public method without arguments of a component in the scene.</summary>
    public class CallMethod : FsmStateAction
    {
        public FsmObject behaviour = new FsmObject();
        public FsmString methodName = new FsmString();

        public override void OnEnter()
        {
            behaviour.Value.GetType().GetMethod(methodName.Value, Type.EmptyTypes).Invoke(behaviour.Value, null);
            Finish();
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    class State
    {
        public string name;
        public FsmStateAction[] actions;
        public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
    }

    readonly List<State> states = new List<State>();
    readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
    State active;

    public string ActiveStateName { get { return active != null ? active.name : null; } }

    /// <summary>Adds a state with its actions; the first state added is where the machine starts.</summary>
    public void AddState(string name, params FsmStateAction[] actions)
    {
        states.Add(new State { name = name, actions = actions });
    }

    /// <summary>An event that moves the machine from a state (or from any state, when fromState is null) to another.</summary>
    public void AddTransition(string fromState, string eventName, string toState)
    {
        (fromState == null ? globalTransitions : states.First(s => s.name == fromState).transitions)[eventName] = toState;
    }

    void Awake()
    {
        foreach (var action in states.SelectMany(s => s.actions))
        {
            action.Owner = gameObject;
            action.Awake();
        }
    }

    void Start()
    {
        if (active == null && states.Count > 0) Enter(states[0]);
    }

    public void SendEvent(string eventName)
    {
        string next = null;
        if (active != null && active.transitions.TryGetValue(eventName, out next) || globalTransitions.TryGetValue(eventName, out next))
        {
            Enter(states.First(s => s.name == next));
        }
    }

    public static void BroadcastEvent(string fsmEventName)
    {
        foreach (var fsm in FindObjectsOfType<PlayMakerFSM>()) fsm.SendEvent(fsmEventName);
    }

    void Enter(State state)
    {
        active = state;
        foreach (var action in state.actions)
        {
            action.Owner = gameObject;
            action.finished = false;
        }
        foreach (var action in state.actions)
        {
            if (active != state) return;
            action.OnEnter();
        }
        CheckFinished(state);
    }

    void Update()
    {
        var state = active;
        if (state == null) return;
        foreach (var action in state.actions.Where(a => !a.finished))
        {
            if (active != state) return;
            action.OnUpdate();
        }
        CheckFinished(state);
    }

    void CheckFinished(State state)
    {
        if (active == state && state.actions.All(a => a.finished) && state.actions.Length > 0) SendEvent("FINISHED");
    }
}
