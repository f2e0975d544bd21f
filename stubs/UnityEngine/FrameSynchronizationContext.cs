// Stand-in for Unity's main-thread synchronization context: work posted to it (a BackgroundWorker's completion,
// an await's continuation) runs on the thread that runs frames, once a frame.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    sealed class FrameSynchronizationContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback callback, object state)> posted = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }

        /// <summary>The work posted before this call, taken off the queue; work it posts waits for the next frame.</summary>
        internal (SendOrPostCallback callback, object state)[] Take()
        {
            lock (posted) { var work = posted.ToArray(); posted.Clear(); return work; }
        }
    }
}
