// Stand-in for PlayMaker (HutongGames.PlayMaker), which is not available here: a plain FSM host that enters one
// action as a state would (Init, OnEnter; Finish marks it done; Exit calls OnExit) and runs its coroutines on the owner;
// with PlayMaker's own StartCoroutine action (starts a behaviour's coroutine by name).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; private set; }
        public GameObject Owner { get { return Fsm == null ? null : Fsm.GameObject; } }
        public bool Finished { get; private set; }

        public virtual void OnEnter() { }
        public virtual void OnExit() { }

        public void Init(Fsm fsm)
        {
            Fsm = fsm;
            Finished = false;
        }

        /// <summary>
        /// Only sets Finished: no FINISHED event is sent and the FSM stays on this action, whereas
        /// PlayMaker moves to the next state once the state's actions are all finished.
        /// </summary>
        public void Finish() { Finished = true; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Fsm.Owner.StartCoroutine(routine); }

        public void StopCoroutine(Coroutine routine) { Fsm.Owner.StopCoroutine(routine); }
    }

    public class Fsm
    {
        public Fsm(MonoBehaviour owner) { Owner = owner; }

        public MonoBehaviour Owner { get; }
        public GameObject GameObject { get { return Owner.gameObject; } }
        public FsmVariables Variables { get; } = new FsmVariables();
        public FsmStateAction ActiveAction { get; private set; }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.GameObject != null ? ownerDefault.GameObject : GameObject;
        }

        public void Enter(FsmStateAction action)
        {
            Exit();
            ActiveAction = action;
            action.Init(this);
            action.OnEnter();
        }

        public void Exit()
        {
            var action = ActiveAction;
            ActiveAction = null;
            if (action != null) action.OnExit();
        }
    }

    public class FsmVariables
    {
        readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

        public T Add<T>(T variable) where T : NamedVariable
        {
            variables[variable.Name] = variable;
            return variable;
        }

        public FsmString GetFsmString(string name)
        {
            NamedVariable v;
            return variables.TryGetValue(name, out v) ? v as FsmString : null;
        }
    }

    public abstract class NamedVariable
    {
        public string Name { get; set; } = "";
        public bool IsNone { get; set; }
    }

    public class FsmString : NamedVariable
    {
        public FsmString() { }
        public FsmString(string name) { Name = name; }
        public string Value { get; set; } = "";
    }

    public class FsmInt : NamedVariable
    {
        public FsmInt() { }
        public FsmInt(string name) { Name = name; }
        public int Value { get; set; }
    }

    public class FsmFloat : NamedVariable
    {
        public FsmFloat() { }
        public FsmFloat(string name) { Name = name; }
        public float Value { get; set; }
    }

    public class FsmBool : NamedVariable
    {
        public FsmBool() { }
        public FsmBool(string name) { Name = name; }
        public bool Value { get; set; }
    }

    // GameObject null means the FSM's owner (PlayMaker's "Use Owner").
    public class FsmOwnerDefault
    {
        public GameObject GameObject { get; set; }
    }

    public enum UIHint { Variable }

    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { Text = text; }
        public string Text { get; }
    }

    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { Hint = hint; }
        public UIHint Hint { get; }
    }

    public sealed class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }
}

namespace HutongGames.PlayMaker.Actions
{
    // PlayMaker's "Start Coroutine" action: starts the named coroutine of a behaviour on the target, then finishes.
    public class StartCoroutine : FsmStateAction
    {
        public FsmOwnerDefault gameObject = new FsmOwnerDefault();
        public FsmString behaviour;
        public FsmString functionName;

        /// <summary>
        /// The coroutine gets no parameter and is never stopped on exit, where PlayMaker's action
        /// can pass one and has a stop-on-exit option.
        /// </summary>
        public override void OnEnter()
        {
            var target = Fsm.GetOwnerDefaultTarget(gameObject);
            var component = target == null ? null : target.GetComponent(behaviour.Value) as MonoBehaviour;
            if (component != null) component.StartCoroutine(functionName.Value);
            Finish();
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    HutongGames.PlayMaker.Fsm fsm;

    /// <summary>
    /// The FSM is created empty on first access, with no states or events, and runs nothing until
    /// Fsm.Enter is called.
    /// </summary>
    public HutongGames.PlayMaker.Fsm Fsm { get { return fsm ?? (fsm = new HutongGames.PlayMaker.Fsm(this)); } }
}
