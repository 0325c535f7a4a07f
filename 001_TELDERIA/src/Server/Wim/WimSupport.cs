// Small WIM types and namespaces that the WIM files name but no file declared.
namespace TELDERIA.Server.Wim
{
    /// <summary>
    /// Base of ServicesConfiguration; nothing is read through it.
    /// </summary>
    public abstract class ConfigurationBase
    {
    }

    /// <summary>
    /// How the push service shows a notification (the mpnsMode of aim/setSessionParam).
    /// </summary>
    public enum PushNotificationMode
    {
        Tile,
        Toast,
        ToastAndTile
    }
}

// Named in using directives only; nothing is taken from them.
namespace TELDERIA.Common
{
}

namespace TELDERIA.Server.Http
{
}

namespace TELDERIA.Communicator.Server
{
}

namespace TELDERIA.Data.Json
{
}
