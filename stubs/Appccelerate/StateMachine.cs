// Stand-in for Appccelerate.StateMachine: a small passive state machine (states, events, transitions, entry and
// exit actions, extensions, save and load of the current state), with the members the game calls.
using System;
using System.Collections.Generic;
using Appccelerate.StateMachine.Extensions;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Persistence;
using Appccelerate.StateMachine.Syntax;

namespace Appccelerate.StateMachine.Infrastructure
{
    public class EventInformation<TEvent>
    {
        internal EventInformation(TEvent eventId) { EventId = eventId; }
        internal TEvent EventId { get; }
    }

    public interface IInitializable<T>
    {
        bool IsInitialized { get; }
        T ExtractOrThrow();
    }

    public class Initializable<T> : IInitializable<T>
    {
        readonly T value;

        Initializable(bool initialized, T value) { IsInitialized = initialized; this.value = value; }

        public static Initializable<T> Initialized(T value) { return new Initializable<T>(true, value); }

        internal static Initializable<T> UnInitialized() { return new Initializable<T>(false, default(T)); }

        public bool IsInitialized { get; }

        public T ExtractOrThrow()
        {
            if (!IsInitialized) throw new InvalidOperationException("Value is not initialized.");
            return value;
        }
    }
}

namespace Appccelerate.StateMachine.Persistence
{
    public interface IStateMachineSaver<TState, TEvent>
    {
        void SaveCurrentState(IInitializable<TState> currentStateId);
        void SaveHistoryStates(IReadOnlyDictionary<TState, TState> historyStates);
        void SaveEvents(IReadOnlyCollection<EventInformation<TEvent>> events);
    }

    public interface IStateMachineLoader<TState, TEvent>
    {
        IInitializable<TState> LoadCurrentState();
        IReadOnlyDictionary<TState, TState> LoadHistoryStates();
        IReadOnlyCollection<EventInformation<TEvent>> LoadEvents();
    }
}

namespace Appccelerate.StateMachine.Machine
{
    public interface IStateMachineInformation<TState, TEvent> { }

    public interface ITransitionContext<TState, TEvent> { }

    public class StateMachineDefinition<TState, TEvent>
    {
        internal readonly Dictionary<TState, StateDefinition<TState, TEvent>> States;
        internal readonly TState InitialState;

        internal StateMachineDefinition(Dictionary<TState, StateDefinition<TState, TEvent>> states, TState initialState)
        {
            States = states;
            InitialState = initialState;
        }

        public PassiveStateMachine<TState, TEvent> CreatePassiveStateMachine()
        {
            return new PassiveStateMachine<TState, TEvent>(this);
        }
    }
}

namespace Appccelerate.StateMachine.Machine.States
{
    public interface IStateDefinition<TState, TEvent>
    {
        TState Id { get; }
    }

    public class StateDefinition<TState, TEvent> : IStateDefinition<TState, TEvent>
    {
        internal readonly List<Action> EntryActions = new List<Action>();
        internal readonly List<Action> ExitActions = new List<Action>();
        internal readonly Dictionary<TEvent, TState> Transitions = new Dictionary<TEvent, TState>();

        internal StateDefinition(TState id) { Id = id; }

        public TState Id { get; }
    }
}

namespace Appccelerate.StateMachine.Syntax
{
    /// <summary>What follows <c>In(state)</c>: the state's entry and exit actions and its transitions.</summary>
    public class StateSyntax<TState, TEvent>
    {
        readonly StateDefinition<TState, TEvent> state;

        internal StateSyntax(StateDefinition<TState, TEvent> state) { this.state = state; }

        public StateSyntax<TState, TEvent> ExecuteOnEntry(Action action) { state.EntryActions.Add(action); return this; }

        public StateSyntax<TState, TEvent> ExecuteOnExit(Action action) { state.ExitActions.Add(action); return this; }

        public TransitionSyntax<TState, TEvent> On(TEvent eventId) { return new TransitionSyntax<TState, TEvent>(state, eventId); }
    }

    public class TransitionSyntax<TState, TEvent>
    {
        readonly StateDefinition<TState, TEvent> state;
        readonly TEvent eventId;

        internal TransitionSyntax(StateDefinition<TState, TEvent> state, TEvent eventId) { this.state = state; this.eventId = eventId; }

        public StateSyntax<TState, TEvent> Goto(TState target)
        {
            // Each On(event).Goto overwrites the target stored for that event, so a state keeps
            // only one transition per event; Appccelerate can hold several transitions for one
            // event and picks one by their guards.
            state.Transitions[eventId] = target;
            return new StateSyntax<TState, TEvent>(state);
        }
    }
}

namespace Appccelerate.StateMachine.Extensions
{
    public abstract class ExtensionBase<TState, TEvent>
    {
        public virtual void SwitchedState(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> oldState, IStateDefinition<TState, TEvent> newState) { }

        public virtual void Loaded(IStateMachineInformation<TState, TEvent> stateMachineInformation, IInitializable<TState> loadedCurrentState, IReadOnlyDictionary<TState, TState> loadedHistoryStates, IReadOnlyCollection<EventInformation<TEvent>> events) { }

        public virtual void EnteredInitialState(IStateMachineInformation<TState, TEvent> stateMachine, TState state, ITransitionContext<TState, TEvent> context) { }
    }
}

namespace Appccelerate.StateMachine
{
    public class StateMachineDefinitionBuilder<TState, TEvent>
    {
        readonly Dictionary<TState, StateDefinition<TState, TEvent>> states = new Dictionary<TState, StateDefinition<TState, TEvent>>();
        TState initialState;
        bool hasInitialState;

        public StateMachineDefinitionBuilder<TState, TEvent> WithInitialState(TState state)
        {
            initialState = state;
            hasInitialState = true;
            return this;
        }

        public StateSyntax<TState, TEvent> In(TState state)
        {
            return new StateSyntax<TState, TEvent>(Get(states, state));
        }

        internal static StateDefinition<TState, TEvent> Get(Dictionary<TState, StateDefinition<TState, TEvent>> all, TState id)
        {
            StateDefinition<TState, TEvent> state;
            if (!all.TryGetValue(id, out state)) all[id] = state = new StateDefinition<TState, TEvent>(id);
            return state;
        }

        public StateMachineDefinition<TState, TEvent> Build()
        {
            if (!hasInitialState) throw new InvalidOperationException("No initial state set.");
            Get(states, initialState);
            return new StateMachineDefinition<TState, TEvent>(new Dictionary<TState, StateDefinition<TState, TEvent>>(states), initialState);
        }
    }

    /// <summary>
    /// Runs fired events on the caller's thread, one after another: an event fired while another is running waits
    /// in the queue, and events fired before <see cref="Start"/> wait until it.
    /// </summary>
    public class PassiveStateMachine<TState, TEvent> : IStateMachineInformation<TState, TEvent>
    {
        readonly StateMachineDefinition<TState, TEvent> definition;
        readonly List<ExtensionBase<TState, TEvent>> extensions = new List<ExtensionBase<TState, TEvent>>();
        readonly LinkedList<TEvent> queue = new LinkedList<TEvent>();
        StateDefinition<TState, TEvent> current;
        bool started;
        bool executing;

        internal PassiveStateMachine(StateMachineDefinition<TState, TEvent> definition) { this.definition = definition; }

        public void AddExtension(ExtensionBase<TState, TEvent> extension) { extensions.Add(extension); }

        public void Start()
        {
            started = true;
            Execute();
        }

        public void Fire(TEvent eventId)
        {
            queue.AddLast(eventId);
            Execute();
        }

        void Execute()
        {
            if (!started || executing) return;
            executing = true;
            try
            {
                if (current == null)
                {
                    current = definition.States[definition.InitialState];
                    Run(current.EntryActions);
                    // No transition led here, so there is no transition context to pass on.
                    foreach (ExtensionBase<TState, TEvent> e in extensions) e.EnteredInitialState(this, current.Id, null);
                }
                while (queue.Count > 0)
                {
                    TEvent eventId = queue.First.Value;
                    queue.RemoveFirst();
                    TState targetId;
                    if (!current.Transitions.TryGetValue(eventId, out targetId))
                    {
                        // A declined event is written to the console and dropped; Appccelerate
                        // reports it through its TransitionDeclined event instead.
                        Console.WriteLine("StateMachine: event " + eventId + " declined in state " + current.Id);
                        continue;
                    }
                    StateDefinition<TState, TEvent> old = current;
                    Run(old.ExitActions);
                    current = StateMachineDefinitionBuilder<TState, TEvent>.Get(definition.States, targetId);
                    Run(current.EntryActions);
                    foreach (ExtensionBase<TState, TEvent> e in extensions) e.SwitchedState(this, old, current);
                }
            }
            finally
            {
                executing = false;
            }
        }

        static void Run(List<Action> actions)
        {
            foreach (Action action in actions)
            {
                // An action that throws is written to the console and the next action still runs;
                // Appccelerate reports such exceptions through its TransitionExceptionThrown
                // event.
                try { action(); }
                catch (Exception ex) { Console.WriteLine("StateMachine: action threw " + ex); }
            }
        }

        public void Save(IStateMachineSaver<TState, TEvent> saver)
        {
            saver.SaveCurrentState(current == null ? Initializable<TState>.UnInitialized() : Initializable<TState>.Initialized(current.Id));
            // The history saved is always empty, because this stub's states have no super states;
            // Appccelerate saves here the last active substate of each super state.
            saver.SaveHistoryStates(new Dictionary<TState, TState>());
            List<EventInformation<TEvent>> events = new List<EventInformation<TEvent>>();
            foreach (TEvent e in queue) events.Add(new EventInformation<TEvent>(e));
            saver.SaveEvents(events);
        }

        /// <summary>Sets the current state (without running its entry actions) and the waiting events from the loader.</summary>
        public void Load(IStateMachineLoader<TState, TEvent> loader)
        {
            IInitializable<TState> loadedState = loader.LoadCurrentState();
            IReadOnlyDictionary<TState, TState> history = loader.LoadHistoryStates();
            IReadOnlyCollection<EventInformation<TEvent>> events = loader.LoadEvents();
            // The loaded state replaces the current one even if the machine has already entered a
            // state; Appccelerate throws when Load is called on a machine that is already
            // initialized.
            if (loadedState != null && loadedState.IsInitialized)
                current = StateMachineDefinitionBuilder<TState, TEvent>.Get(definition.States, loadedState.ExtractOrThrow());
            if (events != null)
                foreach (EventInformation<TEvent> e in events) queue.AddLast(e.EventId);
            foreach (ExtensionBase<TState, TEvent> e in extensions) e.Loaded(this, loadedState, history, events);
            // If Start has already run, the loaded events run here at once, so the machine can
            // leave the loaded state before Load returns.
            Execute();
        }
    }
}
