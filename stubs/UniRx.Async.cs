// Stand-in for UniRx.Async: UniTask is Task.
global using UniTask = System.Threading.Tasks.Task;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx.Async
{
	public static class UniTaskExtensions
	{
		public static async Task ConfigureAwait(this AsyncOperation operation, IProgress<float> progress)
		{
			for (; !operation.isDone; await Task.Yield()) progress.Report(operation.progress);
			progress.Report(1);
		}

		public static Task<T> ToUniTask<T>(this IObservable<T> source) => source.ToTask();
	}
}
