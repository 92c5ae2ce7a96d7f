// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable types over Task. Continuations run where
// the awaiting code runs: on the start's main loop through its SynchronizationContext.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;
        public UniTask(Task task) => this.task = task;
        public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();
        public void Forget() => UniTaskExtensions.Log(task);

        public static UniTask Delay(int millisecondsDelay) => new UniTask(Task.Delay(millisecondsDelay));
        /// <summary>
        /// ignoreTimeScale and timing are ignored in this stub, while UniTask honours them.
        /// </summary>
        public static UniTask Delay(TimeSpan delay, bool ignoreTimeScale = false, PlayerLoopTiming timing = PlayerLoopTiming.Update) => new UniTask(Task.Delay(delay));
        /// <summary>
        /// Frames are counted as 1000/60 ms each here, so 3 frames wait 50 ms, while UniTask counts
        /// real player-loop frames.
        /// </summary>
        public static UniTask DelayFrame(int frames, PlayerLoopTiming timing = PlayerLoopTiming.Update) => new UniTask(Task.Delay(frames * 1000 / 60));

        public static UniTask WaitUntil(Func<bool> predicate) => new UniTask(Until(predicate));

        /// <summary>
        /// The predicate is checked about every 16 ms here, while UniTask checks it once per
        /// player-loop frame.
        /// </summary>
        static async Task Until(Func<bool> predicate)
        {
            while (!predicate()) await Task.Delay(1000 / 60);
        }

        public static Action Action(Func<UniTaskVoid> asyncAction) => () => asyncAction().Forget();
    }

    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;
        public UniTask(Task<T> task) => this.task = task;
        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
        public void Forget() => UniTaskExtensions.Log(task);
    }

    [AsyncMethodBuilder(typeof(UniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        readonly Task task;
        public UniTaskVoid(Task task) => this.task = task;
        public void Forget() => UniTaskExtensions.Log(task);
    }

    static class UniTaskExtensions
    {
        internal static void Log(Task task) =>
            task?.ContinueWith(t => Debug.LogException(t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
    }

    public struct UniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static UniTaskVoidMethodBuilder Create() => new UniTaskVoidMethodBuilder { builder = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => new UniTaskVoid(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;
        public static UniTaskMethodBuilder<T> Create() => new UniTaskMethodBuilder<T> { builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(builder.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine) where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
