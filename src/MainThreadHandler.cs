/*
 * Lets any thread hand work to Unity's main thread: Enqueue adds an action under a lock, and
 * Update drains the queue and runs the actions in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from other threads on the main thread, in the next Update.
/// </summary>
public class MainThreadHandler : MonoBehaviour
{
    private static MainThreadHandler sInstance;
    private readonly Queue<Action> mActions = new Queue<Action>();

    public static MainThreadHandler Instance
    {
        get
        {
            // Created on first access and kept across scene loads; because it creates a
            // GameObject, that first access has to happen on the main thread.
            if (sInstance == null)
            {
                GameObject go = new GameObject("MainThreadHandler");
                sInstance = go.AddComponent<MainThreadHandler>();
                DontDestroyOnLoad(go);
            }
            return sInstance;
        }
    }

    public void Enqueue(Action action)
    {
        lock (mActions)
        {
            mActions.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            // The lock is released before the action runs, so other threads are not blocked
            // meanwhile; actions queued during the drain run in this same Update.
            lock (mActions)
            {
                if (mActions.Count == 0)
                {
                    return;
                }
                action = mActions.Dequeue();
            }
            action();
        }
    }
}
