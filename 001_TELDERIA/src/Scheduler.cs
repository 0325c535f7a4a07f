/*
 * Runs delayed actions on one worker thread that the single shared Scheduler starts in its
 * constructor. Tasks sit in a linked list sorted by due tick. Schedule inserts a task under the
 * lock and signals an AutoResetEvent. The worker sleeps until the head is due or a signal arrives,
 * removes the head under the lock if it is due, and runs it outside the lock. Exceptions thrown by
 * an action are passed to ScheduledTaskError handlers.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;


namespace TELDERIA
{
	/// <summary>
	/// When raised by Scheduler, Tag holds the failed task's Action delegate, not the tag passed to
	/// Schedule.
	/// </summary>
	public class ScheduledTaskErrorEventArgs : EventArgs
	{
		public ScheduledTaskErrorEventArgs(Exception ex, object tag)
		{
			Tag = tag;
			ExceptionObject = ex;
		}

		public object Tag { get; private set; }
		public Exception ExceptionObject { get; private set; }
	}

	public class Scheduler
	{
		private readonly LinkedList<ScheduledTaskInfo> _tasks;
		private readonly AutoResetEvent _waitHandle;
		private readonly object _lock;
		/// <summary>
		/// Backing delegate for ScheduledTaskError; the accessors below change it without taking
		/// _lock.
		/// </summary>
		private EventHandler<ScheduledTaskErrorEventArgs> _scheduleTaskError;
		private Scheduler()
		{
			_tasks = new LinkedList<ScheduledTaskInfo>();
			_waitHandle = new AutoResetEvent(false);
			_lock = new object();

			var workerThread = new Thread(ProcessThreadFunc);
			workerThread.Start();
		}

		public static readonly Scheduler Instance = new Scheduler();

		public event EventHandler<ScheduledTaskErrorEventArgs> ScheduledTaskError
		{
			add
			{
				// Compare-and-swap retry: if another thread replaced the delegate between the read
				// and the exchange, the exchange fails and the loop retries, so concurrent
				// subscriptions are not lost.
				for (; ; )
				{
					var oldValue = _scheduleTaskError;
					var newValue = (EventHandler<ScheduledTaskErrorEventArgs>)Delegate.Combine(oldValue, value);
					if (Interlocked.CompareExchange(ref _scheduleTaskError, newValue, oldValue) == oldValue)
						return;
				}
			}
			remove
			{
				for (; ; )
				{
					var oldValue = _scheduleTaskError;
					var newValue = (EventHandler<ScheduledTaskErrorEventArgs>)Delegate.Remove(oldValue, value);
					if (Interlocked.CompareExchange(ref _scheduleTaskError, newValue, oldValue) == oldValue)
						return;
				}
			}
		}

		public void Schedule(int interval, Action action, object tag)
		{
			// The due time is TickCount plus interval in milliseconds, wrapped into uint. For
			// example, 1000 + 500 gives 1500, while a TickCount of -100 plus 50 gives -50, which
			// becomes 4294967246.
			uint ticks = unchecked((uint)(Environment.TickCount + interval));

			var newTask = new ScheduledTaskInfo
			{
				Ticks = ticks,
				Action = action,
				Tag = tag
			};

			lock (_lock)
			{
				bool added = false;

				// The task goes before the first node with a strictly later tick, so tasks due at
				// the same tick run in the order they were scheduled.
				for (var node = _tasks.First; node != null; node = node.Next)
				{
					if (node.Value.Ticks > ticks)
					{
						_tasks.AddBefore(node, newTask);
						added = true;
						break;
					}
				}

				if (!added)
					_tasks.AddLast(newTask);

				// Wakes the worker so that it recomputes its wait when the new task becomes the
				// head; an AutoResetEvent keeps the signal until one wait consumes it.
				_waitHandle.Set();
			}
		}

		public bool IsScheduled(object tag)
		{
			lock (_lock)
			{
				// A null tag matches tasks stored with a null tag; otherwise the stored tag's
				// Equals decides.
				return _tasks.FirstOrDefault(a => a.Tag == null ? tag == null : a.Tag.Equals(tag)) != null;
			}
		}

		public bool Unschedule(object tag)
		{
			// A null tag returns false at once, so this method cannot remove tasks scheduled with
			// a null tag.
			if (tag == null)
				return false;

			// Matching nodes are collected first and removed afterwards, because removing a node
			// while walking the list would cut the walk off at that node.
			var itemsToRemove = new List<LinkedListNode<ScheduledTaskInfo>>();
			lock (_lock)
			{
				for (var node = _tasks.First; node != null; node = node.Next)
				{
					if (node.Value.Tag == null ? tag == null : node.Value.Tag.Equals(tag))
						itemsToRemove.Add(node);
				}
				foreach (var item in itemsToRemove)
					_tasks.Remove(item);
			}
			return itemsToRemove.Count > 0;
		}

		private void ProcessThreadFunc()
		{
			LinkedListNode<ScheduledTaskInfo> taskToExec;
			while (true)
			{
				var node = _tasks.First;
				if (node != null)
				{
					// Time left until the head is due. For example, Ticks 1500 with TickCount 1200
					// gives a 300 ms wait, and a head already past due gives no wait. When the
					// list is empty, the wait lasts until Schedule signals.
					var interval = unchecked((int)node.Value.Ticks - Environment.TickCount);
					if (interval > 0) _waitHandle.WaitOne(interval);
				}
				else
					_waitHandle.WaitOne();

				bool hasTask;
				lock (_lock)
				{
					taskToExec = _tasks.First;
					// Checked again under the lock, because a signal may have ended the wait
					// early. If the head is not yet strictly past due, the loop runs again and
					// recomputes the wait.
					if (taskToExec != null && taskToExec.Value.Ticks < unchecked((uint)Environment.TickCount))
					{
						_tasks.RemoveFirst();
						hasTask = true;
					}
					else
						hasTask = false;
				}

				if (hasTask)
				{
					// The action runs outside the lock, so other threads can schedule and
					// unschedule while it executes.
					try { taskToExec.Value.Action(); }
					catch (Exception ex)
					{
						// Copying the delegate to a local keeps a concurrent remove from leaving
						// it null between the check and the call.
						var tmpEvent = _scheduleTaskError;
						if (tmpEvent != null)
						{
							tmpEvent(this, new ScheduledTaskErrorEventArgs(ex, taskToExec.Value.Action));
						}
					}
				}
			}
		}

		class ScheduledTaskInfo
		{
			public uint Ticks;
			public Action Action;
			public object Tag;
		}
	}
}
