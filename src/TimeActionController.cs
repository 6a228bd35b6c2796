/*
 * Plays a list of timed steps in order: each step executes, then the coroutine waits that step's
 * TimeSec before the next. After the last wait it resets every step and raises FinishedEvent. Stop
 * aborts early and resets every step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TimeActionController : MonoBehaviour {
    [Serializable]
    public class Action {
        [SerializeField]
        public float TimeSec;
        [SerializeField]
        public ATimeAction TimeAction;
    }

    public System.Action FinishedEvent;

    [SerializeField]
    List<Action> _actions;

    public void Play() {
        StartCoroutine(RunActionsCoroutine());
    }

    public void Stop() {
        StopAllCoroutines();
        foreach (var action in _actions) {
            action.TimeAction.Reset();
        }
    }

    IEnumerator RunActionsCoroutine() {
        foreach (var action in _actions) {
                action.TimeAction.Execute();
            // TimeSec is the delay after this step, not a start time.
            yield return new WaitForSeconds(action.TimeSec);
        }
        Stop();
        if (FinishedEvent != null) {
            FinishedEvent();
        }
    }
}
