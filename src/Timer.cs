/*
 * Runs a callback once after a delay in seconds by starting a coroutine on the given MonoBehaviour
 * that waits and then invokes the task.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Timer
{
    static MonoBehaviour behaviour;
    public delegate void Task();

    public Timer()
    {
    }

    //delay: seconds
    public static void Schedule(MonoBehaviour _behaviour, float delay, Task task)
    {
        behaviour = _behaviour;
        // The coroutine runs on the passed behaviour, so destroying or deactivating that object
        // stops it before the task is invoked.
        behaviour.StartCoroutine(DoTask(task, delay));
    }

    static IEnumerator DoTask(Task task, float delay)
    {
        yield return new WaitForSeconds(delay);
        task.Invoke();
    }
}
