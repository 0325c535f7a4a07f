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
