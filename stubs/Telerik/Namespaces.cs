// Namespaces of Telerik's controls that the code imports without using any of their types.
namespace Telerik.Windows.Controls.Navigation { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Data { internal static class NamespaceMarker { } }
namespace Telerik.Windows.DragDrop.Behaviors { internal static class NamespaceMarker { } }
