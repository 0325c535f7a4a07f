// Stand-in of the Windows Phone 7 platform: the scheduler namespace (the code imports it and uses none of its types).
namespace Microsoft.Phone.Scheduler
{
    internal static class NamespaceMarker { }
}
