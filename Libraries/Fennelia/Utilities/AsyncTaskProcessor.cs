/*
 * Hands out Asyncs that complete after a given number of engine frames. Pending waits are kept in
 * one list, which HandleUpdate drains as their frames come due.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fennelia.Utilities
{
    public interface IAsyncTaskProcessor
    {
        Async WaitForNextFrame(int frames);
    }

    /// <summary>
    /// Completes frame waits on the engine loop's Update, listening to it only while a wait is
    /// pending.
    /// </summary>
    public class AsyncTaskProcessor : IAsyncTaskProcessor
    {
        private readonly List<(int frame, Async async)> _waits = new List<(int frame, Async async)>();

        public Async WaitForNextFrame(int frames)
        {
            if (_waits.Count == 0)
            {
                // The handler is subscribed only when the list goes from empty to non-empty, so it
                // is added once however many waits are pending.
                EngineLoop.Update += HandleUpdate;
            }

            var async = new Async();
            // A wait is due at the current frame plus frames. At frame 100, frames 2 is due at
            // 102, and frames 0 or less is due on the next Update.
            _waits.Add((Time.frameCount + frames, async));
            return async;
        }

        private void HandleUpdate()
        {
            var due = _waits.FindAll(x => x.frame <= Time.frameCount);
            _waits.RemoveAll(x => x.frame <= Time.frameCount);
            if (_waits.Count == 0)
            {
                EngineLoop.Update -= HandleUpdate;
            }

            // Waits are completed after the list and the subscription are updated. A callback that
            // asks for a new wait therefore subscribes the handler again correctly.
            foreach (var wait in due)
            {
                wait.async.Complete();
            }
        }
    }
}
