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

    /// <summary>
    /// What the own member-directory lookup asks for; the request sends the tag back with the reply.
    /// </summary>
    internal class GetMemberDirRequestData
    {
        public string AimSids { get; set; }
        public bool Location { get; set; }
        public bool WorkInformation { get; set; }
        public bool PersonalInformation { get; set; }
        public string UserHost { get; set; }
        public bool AllowUnknown { get; set; }
        public object Tag { get; set; }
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

namespace TELDERIA.ICQ.Wim.Login
{
}

namespace TELDERIA.Server.TroutTeldeRia.Model
{
}

namespace TELDERIA.Server.FilesTeldeRia.Jobs
{
}

namespace TELDERIA.Utils.Delegates
{
}
