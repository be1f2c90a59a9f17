// Stand-in for the Firebase task extensions (Firebase.Extensions): a continuation that runs on Unity's main thread,
// in the frame after the task completes.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => EngineLoop.RunOnMainThread(() => { continuation(t); done.SetResult(true); }), TaskContinuationOptions.ExecuteSynchronously);
            return done.Task;
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => EngineLoop.RunOnMainThread(() => { continuation(t); done.SetResult(true); }), TaskContinuationOptions.ExecuteSynchronously);
            return done.Task;
        }
    }
}
