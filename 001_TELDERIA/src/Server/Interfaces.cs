using TELDERIA.Server.Wim;

namespace TELDERIA
{
    /// <summary>
    /// Объект, который умеет совмещать в себе данные более свежей копии.
    /// </summary>
    /// <typeparam name="T">Тип копии</typeparam>
    public interface ICanMerge<T>
    {
        /// <summary>
        /// Переносит данные из src в этот объект.
        /// </summary>
        /// <returns>True, если что-то изменилось</returns>
        bool Merge(T src);
    }

    /// <summary>
    /// Задача для очереди SyncController.
    /// </summary>
    public interface ISyncAction
    {
        void Run();
    }
}

namespace TELDERIA.Server
{
    /// <summary>
    /// The same contract as ICanMerge, under the name the Wim classes use.
    /// </summary>
    public interface IMergeable<T> : ICanMerge<T> { }

    /// <summary>
    /// A data frame (AppDataFrame) that folds a fresher copy of itself in through Merge.
    /// </summary>
    public interface IDataFrame<T> : ICanMerge<T> { }

    /// <summary>
    /// Event data that names its source as text.
    /// </summary>
    public interface ISource
    {
        string Source { get; set; }
    }

    /// <summary>
    /// Alert event data with its source contact.
    /// </summary>
    public interface IAlertSource
    {
        WimContact Source { get; set; }
    }

    /// <summary>
    /// IM event data with its source contact.
    /// </summary>
    public interface IImSource
    {
        WimContact Source { get; set; }
    }

    /// <summary>
    /// Presence event data with its source contact.
    /// </summary>
    public interface IStatusSource
    {
        WimContact Source { get; set; }
    }

    // Markers of the kinds of event data that EventData carries.
    public interface IAvatarIcon { }
    public interface ILinkable { }
    public interface ILinks { }
    public interface IDeliveryStatus { }
    public interface IUsers { }
    public interface IActivity { }
    public interface IFiles { }
    public interface ITyping { }
}
