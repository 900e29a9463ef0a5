// Namespaces of the Silverlight runtime that the code imports without using any of their types.
namespace System.Windows.Ink { internal static class NamespaceMarker { } }
namespace System.Windows.Media.Animation { internal static class NamespaceMarker { } }
namespace System.Windows.Media.Effects { internal static class NamespaceMarker { } }
namespace System.Windows.Shapes { internal static class NamespaceMarker { } }
namespace System.Windows.Documents { internal static class NamespaceMarker { } }
namespace System.Windows.Markup { internal static class NamespaceMarker { } }
namespace System.Windows.Automation { internal static class NamespaceMarker { } }
namespace System.Windows.Automation.Peers { internal static class NamespaceMarker { } }
namespace System.Windows.Automation.Provider { internal static class NamespaceMarker { } }
namespace System.Windows.Controls.Navigation { internal static class NamespaceMarker { } }
namespace System.Windows.Controls.Data { internal static class NamespaceMarker { } }
namespace System.Windows.Controls.Data.Input { internal static class NamespaceMarker { } }
