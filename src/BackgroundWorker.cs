/*
 * Runs task, which must be set before Start, on a new thread. Update polls the thread, raises
 * Finished on the main thread once it ends, then removes the component.
 */
using System;
using System.Threading;
using UnityEngine;

public class BackgroundWorker : MonoBehaviour
{
    public event Action Finished;
    public ThreadStart task;

    private Thread thread;

    protected void Start()
    {
        thread = new Thread(task);
        thread.Start();
    }

    protected void Update()
    {
        if(!thread.IsAlive)
        {
            if (Finished != null)
                Finished();
            Destroy(this);
        }
    }
}
