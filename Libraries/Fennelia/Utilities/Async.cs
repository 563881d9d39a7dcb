/*
 * Offers Async, a completion object driven by callbacks, and bridges it to and from UniTask. An
 * Async settles through Complete or Fail. Callbacks queued before that run in order at settling,
 * and callbacks added afterwards run at once. Then chains steps so that a failure skips every
 * later step and reaches the end. ToUniTask turns the settled state back into a task that
 * completes or throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Fennelia.Utilities
{
    /// <summary>
    /// Work that completes once. Wait callbacks run in the order they were added, at once when
    /// the work is already complete, and never after a failure.
    /// </summary>
    public class Async
    {
        /// <summary>
        /// Callbacks queued before settling. Settle empties this list, and after that WhenSettled
        /// runs callbacks directly instead of queueing them.
        /// </summary>
        private readonly List<Action> _onSettled = new List<Action>();
        private bool _isSettled;
        /// <summary>
        /// Null means success. It is read together with _isSettled, so a settled Async whose
        /// _exception is null completed.
        /// </summary>
        private Exception _exception;
        /// <summary>
        /// Set only by FromUniTask(UniTask, onException). When it is set, Fail hands every failure
        /// to it instead of logging.
        /// </summary>
        private Action<Exception> _onException;

        public static Async MakePrecompleted()
        {
            var async = new Async();
            async.Complete();
            return async;
        }

        /// <summary>
        /// A failure is handed to onException, or else logged unless it is a cancellation.
        /// </summary>
        public static Async FromUniTask(UniTask task, Action<Exception> onException)
        {
            var async = new Async { _onException = onException };
            // Forget starts the tracking without awaiting it. The returned Async settles when the
            // task does.
            Track(task.AsTask(), async, async.Complete).Forget();
            return async;
        }

        public static Async<T> FromUniTask<T>(UniTask<T> task)
        {
            var async = new Async<T>();
            var work = task.AsTask();
            // work.Result is read only after the await succeeded, so it neither blocks nor throws.
            // For example, a task giving 7 completes the Async<T> with 7. This overload sets no
            // handler, so failures are logged unless they are cancellations.
            Track(work, async, () => async.Complete(work.Result)).Forget();
            return async;
        }

        /// <summary>
        /// The factory is called at once, during this call, not when the Async is waited on.
        /// </summary>
        public static Async<T> FromUniTask<T>(Func<UniTask<T>> factory) => FromUniTask(factory());

        private static async UniTaskVoid Track(Task work, Async async, Action complete)
        {
            try
            {
                await work;
            }
            catch (Exception exception)
            {
                async.Fail(exception);
                // Returning here keeps complete from running after Fail has already settled the
                // Async.
                return;
            }

            complete();
        }

        public void Complete() => Settle(null);

        public void Fail(Exception exception)
        {
            // With a handler set, the failure goes only to it, cancellations included, and is not
            // logged.
            if (_onException != null)
            {
                _onException(exception);
            }
            else if (!(exception is OperationCanceledException))
            {
                Debug.LogException(exception);
            }

            // Settling happens after reporting, so every callback sees _exception set. Wait skips
            // its action, while Then and ToUniTask pass the exception on.
            Settle(exception);
        }

        public void Wait(Action onComplete)
        {
            WhenSettled(() =>
            {
                if (_exception == null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// The result settles as the Async that next gives; a failure of this one passes on
        /// without calling next.
        /// </summary>
        public Async Then(Func<Async> next)
        {
            var result = new Async();
            WhenSettled(() =>
            {
                if (_exception != null)
                {
                    // The chained result fails with the same exception object. For example, in
                    // a.Then(f).Then(g) where a fails, neither f nor g is called, and the last
                    // result fails with a's exception.
                    result.Settle(_exception);
                    return;
                }

                // An exception thrown by next is not caught here. It propagates to whichever call
                // settled this Async, and result stays unsettled.
                var nextAsync = next();
                nextAsync.WhenSettled(() => result.Settle(nextAsync._exception));
            });
            return result;
        }

        /// <summary>
        /// The Func returns true only to fit ToTask's generic result. The UniTask completes, or
        /// throws the stored exception.
        /// </summary>
        public UniTask ToUniTask() => new UniTask(ToTask(() => true));

        protected Task<TResult> ToTask<TResult>(Func<TResult> result)
        {
            // The source is completed from a WhenSettled callback. The task therefore finishes
            // during the call that settles this Async, or at once if it has already settled. The
            // result func is evaluated at that moment.
            var source = new TaskCompletionSource<TResult>();
            WhenSettled(() =>
            {
                if (_exception != null)
                {
                    source.SetException(_exception);
                }
                else
                {
                    source.SetResult(result());
                }
            });
            return source.Task;
        }

        private void WhenSettled(Action action)
        {
            if (_isSettled)
            {
                action();
                return;
            }

            _onSettled.Add(action);
        }

        private void Settle(Exception exception)
        {
            // The flag and the exception are set before the callbacks run. A callback that adds
            // another callback then has it run immediately, instead of changing the list being
            // iterated.
            _isSettled = true;
            _exception = exception;
            foreach (var action in _onSettled)
            {
                action();
            }

            // Clearing drops the references to the callbacks. A second settle overwrites
            // _exception but runs none of the earlier callbacks again.
            _onSettled.Clear();
        }
    }

    public class Async<T> : Async
    {
        private T _value;

        public static Async<T> MakePrecompleted(T value)
        {
            var async = new Async<T>();
            async.Complete(value);
            return async;
        }

        public void Complete(T value)
        {
            // The value is stored before settling, so the callbacks read the new value.
            _value = value;
            Complete();
        }

        /// <summary>
        /// _value is read when the callback runs, after completion, not when Wait is called.
        /// </summary>
        public void Wait(Action<T> onComplete) => Wait(() => onComplete(_value));

        /// <summary>
        /// The new keyword hides the base ToUniTask. Called through an Async reference, the untyped
        /// version runs instead, and the value is not carried.
        /// </summary>
        public new UniTask<T> ToUniTask() => new UniTask<T>(ToTask(() => _value));
    }
}
