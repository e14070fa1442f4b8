using System;
using System.Collections;
using UnityEngine;

public class TaskUtil
{
    /// <summary>
    /// Runs the action on the behaviour after the given seconds of game time.
    /// </summary>
    public static void Delay(MonoBehaviour behaviour, Action action, float seconds)
    {
        behaviour.StartCoroutine(DelayAction(action, seconds));
    }

    private static IEnumerator DelayAction(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
