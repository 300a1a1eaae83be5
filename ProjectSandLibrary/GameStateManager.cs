using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectSandLibrary
{
    /// <summary>
    /// A stack of game states, registered as a service. Only states on the stack update and draw,
    /// each above those below it; after every change each state still on the stack hears of it
    /// through StateChanged.
    /// </summary>
    public class GameStateManager : GameComponent
    {
        private readonly List<GameState> states = new List<GameState>();

        /// <summary>
        /// The top state, or null when the stack is empty.
        /// </summary>
        public GameState State
        {
            get { return states.Count > 0 ? states[states.Count - 1] : null; }
        }

        /// <summary>
        /// Creates the manager and registers it as the GameStateManager service.
        /// </summary>
        public GameStateManager(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(GameStateManager), this);
        }

        /// <summary>
        /// Empties the stack, then pushes state.
        /// </summary>
        public void ChangeState(GameState state)
        {
            while (states.Count > 0)
                RemoveTop();
            Add(state);
            Notify(TransitionType.CHANGED);
        }

        /// <summary>
        /// Pushes state on top; it fades in again from 0.
        /// </summary>
        public void PushState(GameState state)
        {
            Add(state);
            Notify(TransitionType.PUSHED);
        }

        /// <summary>
        /// Pops the top state, if any; it stops updating, drawing and reacting.
        /// </summary>
        public void PopState()
        {
            if (states.Count == 0)
                return;
            RemoveTop();
            Notify(TransitionType.POPPED);
        }

        private void Add(GameState state)
        {
            states.Add(state);
            state.OnPushed(states.Count);
        }

        private void RemoveTop()
        {
            GameState top = State;
            states.RemoveAt(states.Count - 1);
            top.OnPopped();
        }

        /// <summary>
        /// Tells the states on the stack, bottom first; a state that a handler pops meanwhile is
        /// skipped.
        /// </summary>
        private void Notify(TransitionType type)
        {
            foreach (GameState state in states.ToArray())
                if (states.Contains(state))
                    state.NotifyStateChanged(type);
        }
    }
}
