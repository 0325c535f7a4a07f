// Background task queue used by AppData (missing from the tree; joined to SyncController).
namespace TELDERIA.Utils.Runtime
{
    using System;

    /// <summary>
    /// Очередь фоновых задач: задачи выполняются по одной, по порядку, на потоке
    /// SyncController.DefaultPriority
    /// </summary>
    static class TaskQueue
    {
        /// <summary>
        /// Очередь со средним приоритетом
        /// </summary>
        public static SyncController Default
        {
            get { return SyncController.DefaultPriority; }
        }
    }

    /// <summary>
    /// Задача очереди, выполняющая делегат
    /// </summary>
    class QueuedAction : ISyncAction
    {
        readonly Action action;

        public QueuedAction(Action action)
        {
            this.action = action;
        }

        public void Run()
        {
            action();
        }
    }
}
