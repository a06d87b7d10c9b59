/*
 * Raises an event handler by handler without waiting for any of them. For each EventHandler in the
 * invocation list, it marshals the call through ISynchronizeInvoke when the handler's target
 * offers it, and otherwise starts the delegate asynchronously.
 */
using System;
using System.ComponentModel;

public static class EventExtensions
    {
/// <summary>Raises the specified event on a separate thread.
/// </summary>
     public static void Raise(this MulticastDelegate thisEvent, object sender, EventArgs e)
    {
        // Entries that are not EventHandler delegates are skipped.
        foreach (Delegate d in thisEvent.GetInvocationList())
        {
            EventHandler handler = d as EventHandler;
            if (handler != null)
            {
                ISynchronizeInvoke target = d.Target as ISynchronizeInvoke;
                if (target != null)
                {
                    target.BeginInvoke(d, new[] { sender, e });
                }
                else
                {
                    // The handler is passed as state so the callback can call EndInvoke on the
                    // same delegate, which completes the call and rethrows any exception the
                    // handler raised.
                    handler.BeginInvoke(sender, e, EndAsynchronousEvent, handler);
                }
            }
        }
    }
 
     private static void EndAsynchronousEvent(IAsyncResult result)
     {
         EventHandler handler = ((EventHandler)result.AsyncState);
         handler.EndInvoke(result);
     }
    }
