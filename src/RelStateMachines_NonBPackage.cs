/*
 * Provides two observable state holders built on UniRx subjects. ReactiveStateMachine keeps a
 * current and previous state and accepts only transitions registered as exact previous-next pairs.
 * It publishes an exit notification and then an enter notification, which subscribers filter per
 * state. ReactiveBinaryState holds one flag and publishes only real changes, with a filtered
 * stream for each direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class ReactiveStateMachine<T> where T : struct, System.IConvertible
    {
    
    public struct StateTransition
        {
        public T previous;
        public T next;
        }

    private T mCurState;  
    private T mPreviousState;  
    private bool mLocked;
    private List<StateTransition> mAllowedTransitions = new List<StateTransition>();
    private Subject<T> mOnStateEnter = new Subject<T>();  
    private Subject<T> mOnStateExit = new Subject<T>();  

    public ReactiveStateMachine(T initialState)
        {
        mCurState = initialState;
        mPreviousState = initialState;
        }

    public T CurrentState { get { return mCurState; }  }
    public T PreviousState { get { return mPreviousState; }  }

    public IObservable<T> OnStateEnter(T state)
        {
        // Each call wraps the shared enter subject in a new filter, so a subscriber sees only
        // entries into the given state.
        return mOnStateEnter.Where(nextState => EqualityComparer<T>.Default.Equals(nextState, state));
        }

    public IObservable<T> OnStateExit(T state)
        {
        return mOnStateExit.Where(nextState => EqualityComparer<T>.Default.Equals(nextState, state));
        }

    public void AllowTransition(T previous, T next)
        {
        // A duplicate pair is stored again but does not change what IsTransitionAllowed returns.
        mAllowedTransitions.Add(new StateTransition{ previous = previous, next = next });
        }

    public bool IsTransitionAllowed(T previous, T next)
        {
        if (mAllowedTransitions == null) return true;
        // Linear scan over the registered pairs; with none registered, every transition is
        // rejected, including one to the current state.
        for(int index = 0; index < mAllowedTransitions.Count; ++index)
            {
            StateTransition transition = mAllowedTransitions[index];
            if (EqualityComparer<T>.Default.Equals(transition.previous, previous) && EqualityComparer<T>.Default.Equals(transition.next, next)) return true;
            }
        return false;
        }

    public void ChangeState(T nextState)
        {
        if (mLocked)
            {
            throw new InvalidOperationException("State cannot be changed inside state changed callback!");
            }
        if (!IsTransitionAllowed(mCurState, nextState))
            {
            throw new InvalidOperationException("State transition not allowed!");
            }

        // Exit handlers run while locked and still see the old CurrentState. If one throws, the
        // finally clears the lock and the state stays unchanged. Only after the handlers finish
        // are the previous and current states updated and enter handlers notified.
        try
            {
            mLocked = true;
            mOnStateExit.OnNext(mCurState);
            }
        finally
            {
            mLocked = false;
            }

        mPreviousState = mCurState;
        mCurState = nextState;
        mOnStateEnter.OnNext(mCurState);
        }
    }

public class ReactiveBinaryState : IBinaryStateObservable
    {
    
    private bool mCurState;
    private Subject<bool> mOnStateChange = new Subject<bool>();  

    public ReactiveBinaryState(bool initialState = false)
        {
        mCurState = initialState;
        }

    public bool Enabled
        {
        set { ChangeState(value); }
        get { return mCurState; }  
        }

    public IObservable<bool> Changed { get { return mOnStateChange;} }
    public IObservable<bool> OnEnable { get { return mOnStateChange.Where(nextState => nextState == true);} }
    public IObservable<bool> OnDisable { get { return mOnStateChange.Where(nextState => nextState == false);} }

    public void ChangeState(bool nextState)
        {
        // Assigning the current value does nothing, so the streams never emit repeats; calling
        // Enable twice from false emits true once.
        if (nextState == mCurState)
            return;

        mCurState = nextState;
        mOnStateChange.OnNext(mCurState);
        }
    
    public void Enable() { ChangeState(true); } 
    public void Disable() { ChangeState(false); } 
    }
