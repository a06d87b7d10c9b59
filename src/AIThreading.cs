using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs path searches off the main thread, at most MaxThreads at once; more wait in a queue and
/// start when a place frees. A worker frees its place with UnregisterThread (calls from any other
/// thread do nothing), or when its work ends.
/// </summary>
public class AIThreading : MonoBehaviour
{
    public static AIThreading instance;
    public int MaxThreads = 4;
    int Running;
    Queue<ThreadStart> Waiting = new Queue<ThreadStart>();
    [ThreadStatic]
    static bool Worker;

    void Awake()
    {
        instance = this;
    }

    public void RegisterThread(ThreadStart work)
    {
        lock (Waiting)
        {
            if (Running >= MaxThreads)
            {
                Waiting.Enqueue(work);
                return;
            }
            Running++;
        }
        Run(work);
    }

    public void UnregisterThread()
    {
        if (!Worker)
            return;
        ThreadStart next = null;
        lock (Waiting)
        {
            if (Waiting.Count > 0)
                next = Waiting.Dequeue();
            else
                Running--;
        }
        Worker = false;
        if (next != null)
            Run(next);
    }

    void Run(ThreadStart work)
    {
        new Thread(() =>
        {
            Worker = true;
            try { work(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { UnregisterThread(); }
        }) { IsBackground = true }.Start();
    }
}
