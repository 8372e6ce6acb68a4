/*
 * An Agent is a Character that keeps a stack of AI states, whose top is its current state. When
 * constructed with a game that offers an AIManager service, it adds itself to that manager's agent
 * list. Setting CurrentState pushes the new state instead of replacing the top one, so earlier
 * states stay underneath it. Reading CurrentState falls back to State.Idle when the stack is
 * empty. StateStackCollection extends Stack<State> with an indexer that reads the state a given
 * depth below the top, and with an Add method that pushes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Callavio.AI.Entities;
using Callavio.AI.States;
using Callavio.Scripting;

namespace Callavio.AI
{
    /// <summary>
    /// An agent represents a higher level character model than the side of agent.
    /// </summary>
    public class Agent : Character
    {
        /// <summary>
        /// NonSerialized keeps the state stack out of binary serialization of the agent.
        /// </summary>
        [NonSerialized]
        StateStackCollection states = new StateStackCollection();

        public StateStackCollection States
        {
            [DebuggerStepThrough]
            get { return states; }
        }

        public State CurrentState
        {
            [DebuggerStepThrough]
            get
            {
                return states.Count >= 1 ? states.Peek() : State.Idle;
            }

            [DebuggerStepThrough]
            set
            {
                // Each assignment adds another entry, so setting the state twice leaves both
                // states on the stack.
                states.Push(value);
            }
        }

        /// <summary>
        /// With a null game, the constructor below skips the AIManager lookup, so an agent built
        /// this way is not registered anywhere.
        /// </summary>
        public Agent() : this("", "", null)
        { }

        private string typeName;
        private Script script;
        private Type scriptType;

        public Agent(string name, string typeName, Game game)
            : base(name, game)
        {
            AIManager aiManager = null;
            if (game != null)
                aiManager = game.Services.GetService(typeof(AIManager)) as AIManager;

            if (aiManager != null)
            {
                // The agent registers itself with the AIManager service when one is present.
                aiManager.Agents.Add(this);
            }

            this.typeName = typeName;
        }


        public Script Script { [DebuggerStepThrough] get { return script; } [DebuggerStepThrough] set { script = value; } }

        public override void Update(GameTime gameTime)
        {
        }
    }

    public class StateStackCollection : Stack<State>
    {
        public State this[int i]
        {
            get
            {
                // Idle is returned for any index when the stack is empty.
                State result = State.Idle;
                List<State> tempStates = new List<State>();

                if (this.Count >= 1)
                {
                    // Index 0 is the top and must be below Count. For a stack A (top), B, C and i
                    // = 2, A and B are popped into tempStates as [A, B], and Peek returns C.
                    for (int j = 0; j < i; j++)
                    {
                        tempStates.Add(Pop());
                    }
                    result = Peek();

                    for (int j = 0; j < i; j++)
                    {
                        // Items are pushed back in reverse pop order, tempStates[1] and then
                        // tempStates[0] in the example, which restores A to the top.
                        Push(tempStates[i - 1 - j]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The Add method lets C# collection initializers fill the stack; each item is pushed, so
        /// the last listed item ends up on top.
        /// </summary>
        public void Add(State item)
        {
            base.Push(item);
        }
    }
}
