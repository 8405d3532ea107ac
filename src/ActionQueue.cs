/*
 * Runs queued callbacks one at a time in the order they were added, each with an optional wait
 * before and after it. Add appends an entry and calls RunQueue, which starts ExecuteAction only
 * when the queue is idle. ExecuteAction removes the head entry, runs it after its preDelay, then
 * waits its postDelay and calls itself for the next entry. When the list is empty it clears the
 * busy flag. Zero delays run synchronously, and other delays use coroutines on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionQueue : MonoBehaviour
{
    public class DelayedAction
    {
        public Action action;
        public float preDelay;
        public float postDelay;
        
        public DelayedAction(Action action, float preDelay = 0f, float postDelay = 0f) {
            this.action = action;
            this.preDelay = preDelay;
            this.postDelay = postDelay;
        }
    }
    
    /// <summary>
    /// Pending entries; index 0 is the next one to run.
    /// </summary>
    List<DelayedAction> actions = new List<DelayedAction>();
    /// <summary>
    /// True from the first dequeue until ExecuteAction finds the list empty, so an Add during a run
    /// only appends.
    /// </summary>
    bool isExecutingQueue;
    
    public int Count { get { return actions.Count; } }
    
    public void Add(Action action, float preDelay = 0f, float postDelay = 0f) {
        actions.Add(new DelayedAction(action, preDelay, postDelay));
        RunQueue();
    }
    
    /// <summary>
    /// Drops pending entries and any waiting coroutine; an action that is already running is not
    /// interrupted.
    /// </summary>
    public void Stop() {
        isExecutingQueue = false;
        StopAllCoroutines();
        actions.Clear();
    }
    
    void RunQueue() {
        if (isExecutingQueue)
            return;

        isExecutingQueue = true;
        ExecuteAction();
    }
    
    void ExecuteAction() {
        if (actions.Count == 0) {
            isExecutingQueue = false;
            return;
        }

        DelayedAction delayedAction = actions[0];
        actions.RemoveAt(0);

        // Example: preDelay 0.5 and postDelay 1 run the action 0.5 s after it is dequeued and the
        // next entry 1 s after that.
        DelayFunction(delayedAction.action, delayedAction.preDelay, () =>
        {
            DelayFunction(ExecuteAction, delayedAction.postDelay);
        });
    }
    
    void DelayFunction(Action function, float delay, Action callback = null) {
        // Only an exact zero skips the coroutine, so the function and the callback both run before
        // this method returns.
        if (delay == 0f) {
            function();
            if (callback != null)
                callback();
        }
        else
            StartCoroutine(DelayFunctionCoroutine(function, delay, callback));
    }
    
    IEnumerator DelayFunctionCoroutine(Action function, float delay, Action callback) {
        yield return new WaitForSeconds(delay);
        function();
        if (callback != null)
            callback();
    }
}
