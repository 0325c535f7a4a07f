// Namespaces that files name in using directives only; nothing is taken from them.
namespace TELDERIA.Access
{
}

namespace TELDERIA.Data.Adaptors
{
}

namespace TELDERIA.Management
{
}

namespace TELDERIA.Mobilization
{
}

namespace TELDERIA.Resources
{
}

namespace TELDERIA.Server.Protocol
{
}

namespace TELDERIA.Server.Web
{
}

namespace TELDERIA.Properties
{
}

namespace TELDERIA.Data.Roster
{
}

namespace TELDERIA.UI.AgentUI
{
}

namespace TELDERIA.Server.Aspects
{
}

namespace TELDERIA.Server.ICQ
{
}

namespace TELDERIA.Server.Torvono.Packets
{
}
