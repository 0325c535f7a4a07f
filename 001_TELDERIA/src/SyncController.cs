namespace TELDERIA
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Класс, обеспечивающий очередность запросов
    /// </summary>
    class SyncController
    {
        /// <summary>
        /// Экземпляр списка задач с низким приоритетом
        /// </summary>
        static readonly SyncController lowPriority = new SyncController("LowPriority_SyncController");

        /// <summary>
        /// Экземпляр списка задач со средним приоритетом
        /// </summary>
        static readonly SyncController defaultPriority = new SyncController("Default_SyncController");

        /// <summary>
        /// Список задач
        /// </summary>
        Queue<ISyncAction> tasks = new Queue<ISyncAction>();

        /// <summary>
        /// Блокировка доступа к списку
        /// </summary>
        readonly object mutex = new object();

        /// <summary>
        /// Событие, сигнализирующее о добавлении задачи
        /// </summary>
        readonly AutoResetEvent taskSignal = new AutoResetEvent(true);

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="threadName">Имя потока</param>
        SyncController(string threadName)
        {
            // Each instance runs its own worker thread for the life of the process, since the loop
            // in ThreadProc never exits.
            var thread = new Thread(ThreadProc);
            thread.Name = threadName;
            thread.Start();
        }

        /// <summary>
        /// Экземпляр списка задач с низким приоритетом
        /// </summary>
        public static SyncController LowPriority
        {
            get
            {
                return lowPriority;
            }
        }

        /// <summary>
        /// Экземпляр списка задач с средним приоритетом
        /// </summary>
        public static SyncController DefaultPriority
        {
            get { return defaultPriority; }
        }

        /// <summary>
        /// Добавляет задачу
        /// </summary>
        /// <param name="newTask">Новая задача</param>
        public void Enqueue(ISyncAction newTask)
        {
            lock (mutex)
            {
                tasks.Enqueue(newTask);
            }

            // The signal is set outside the lock; AutoResetEvent coalesces several Sets into one
            // wakeup, which is why the worker drains the whole queue each time.
            taskSignal.Set();
        }

        /// <summary>
        /// Удаляет задачи, не удовлетворяющие условию
        /// </summary>
        /// <param name="predicate">Условие, при котором задача остается в списке</param>
        public void Remove(Func<ISyncAction, bool> predicate)
        {
            lock (mutex)
            {
                // The predicate keeps matching tasks; the queue is rebuilt inside the lock so the
                // worker never sees it half filtered.
                tasks = new Queue<ISyncAction>(tasks.Where(predicate));
            }
        }

        /// <summary>
        /// Функция потока, засыпает, пока не будет добавлена новая задача, потом выполняет задачу
        /// </summary>
        public void ThreadProc()
        {
            while (true)
            {
                // The event starts signalled, so the first pass runs at once even if the queue is
                // empty.
                taskSignal.WaitOne();

                ISyncAction workTask;
                while ((workTask = GetTask()) != null)
                {
                    // Tasks run outside the lock and one after another, so a slow task delays
                    // every task behind it on the same controller.
                    workTask.Run();
                }
            }
        }

        /// <summary>
        /// Извлекает задачу из списка
        /// </summary>
        /// <returns>Задача или NULL</returns>
        ISyncAction GetTask()
        {
            ISyncAction task = null;

            lock (mutex)
            {
                try
                {
                    // Dequeue on an empty queue throws InvalidOperationException; that is caught
                    // so GetTask returns null and the drain loop ends.
                    task = tasks.Dequeue();
                }
                catch (InvalidOperationException)
                {
                }
            }

            return task;
        }
    }
}
