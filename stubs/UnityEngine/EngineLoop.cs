// Stand-in for the engine's player loop (UnityEngine).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A frame runs the posts so far, raises Update, then waits up to 16 ms for posts.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly object _lock = new object();
        private static List<Action> _posted = new List<Action>();
        private static int _startedFrames;
        private static int _lastIdleFrame;

        static EngineLoop()
        {
            // Unity runs frames on its main thread, but here they run on a background thread that
            // starts when EngineLoop is first used. Posts, Update handlers and continuations
            // captured through LoopContext all run on that thread.
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public static event Action Update;

        public static void Post(Action action)
        {
            lock (_lock)
            {
                _posted.Add(action);
                Monitor.PulseAll(_lock);
            }
        }

        public static Task Run(Func<Task> work) => Run(async () =>
        {
            await work();
            return true;
        });

        public static Task<T> Run<T>(Func<Task<T>> work)
        {
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    result.SetResult(await work());
                }
                catch (Exception exception)
                {
                    result.SetException(exception);
                }
            });
            return result.Task;
        }

        /// <summary>
        /// Waits for a frame, started after the call, that ran no posts and had no Update.
        /// </summary>
        public static void WaitUntilIdle()
        {
            lock (_lock)
            {
                var calledDuring = _startedFrames;
                while (_lastIdleFrame <= calledDuring)
                {
                    Monitor.Wait(_lock);
                }
            }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            while (true)
            {
                List<Action> work;
                int frame;
                lock (_lock)
                {
                    work = _posted;
                    _posted = new List<Action>();
                    frame = ++_startedFrames;
                }

                foreach (var action in work)
                {
                    Invoke(action);
                }
                Invoke(Update);
                Time.frameCount++;

                lock (_lock)
                {
                    if (work.Count == 0 && Update == null)
                    {
                        _lastIdleFrame = frame;
                        Monitor.PulseAll(_lock);
                    }
                    if (_posted.Count == 0)
                    {
                        Monitor.Wait(_lock, 16);
                    }
                }
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            /// <summary>
            /// Only Post is overridden, so Send keeps the base behaviour and runs the callback at
            /// once on the caller's thread. Unity's context instead runs a Send from another thread
            /// on the main thread and blocks until it finishes.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) => EngineLoop.Post(() => callback(state));
        }
    }
}
