/*
 * A generic state machine holding one state instance per type in a dictionary and forwarding Tick
 * to the current state. A change of state calls Exit on the old state, then Enter on the new one.
 * The constructor registers the default state and enters it at once.
 */
using System;
using System.Collections.Generic;

namespace Game.Infrastructure.Core.StateMachine
{
    public class StateMachine<T> where T : IState
    {
        private T _currentState;
        public T CurrentState => _currentState;

        private readonly Dictionary<Type, T> _states = new();
        
        public StateMachine(T defaultState)
        {
            // The default state is keyed by its runtime type, while the other methods key by TK,
            // so SetState finds it only when TK is its exact class.
            _states.Add(defaultState.GetType(), defaultState);
            
            _currentState = defaultState;
            defaultState.Enter();
        }
        
        public void Tick()
        {
            _currentState?.Tick();
        }
        
        public void AddState<TK>(TK state) where TK: T
        {
            if (_states.ContainsKey(typeof(TK)))
            {
                // Duplicates throw instead of replacing the stored instance.
                throw new ArgumentException("State already exists");
            }
            
            _states.Add(typeof(TK), state);
        }
        
        public void RemoveState<TK>() where TK: T
        {
            if (!_states.ContainsKey(typeof(TK)))
            {
                throw new ArgumentException("State does not exist");
            }
            
            _states.Remove(typeof(TK));
        }
        
        public void SetState<TK>() where TK: T
        {
            if (!_states.ContainsKey(typeof(TK)))
            {
                throw new ArgumentException("State does not exist");
            }
            
            // The check is true for TK and its subclasses, so repeating a request for the current
            // state runs neither Exit nor Enter.
            if (_currentState is TK)
            {
                return;
            }
            
            _currentState?.Exit();
            _currentState = _states[typeof(TK)];
            _currentState.Enter();
        }

        public TK GetState<TK>() where TK : T
        {
            if (!_states.ContainsKey(typeof(TK)))
            {
                throw new ArgumentException("State does not exist");
            }
            
            // The cast succeeds because AddState stored a TK under typeof(TK).
            return (TK)_states[typeof(TK)];
        }
    }
}
