// Stand-in of the Windows Phone 7 platform: namespaces the code names in `using` but takes no type from.
namespace System.Windows.Ink { internal static class NamespacePlaceholder { } }
namespace System.Windows.Automation { internal static class NamespacePlaceholder { } }
namespace System.Windows.Automation.Peers { internal static class NamespacePlaceholder { } }
namespace System.Windows.Automation.Provider { internal static class NamespacePlaceholder { } }
namespace System.Windows.Interop { internal static class NamespacePlaceholder { } }
namespace System.ServiceModel.Web { internal static class NamespacePlaceholder { } }
