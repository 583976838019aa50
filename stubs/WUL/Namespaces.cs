// Stand-in for the maker's UI library WUL: the namespaces the program imports but takes no type from.
// A namespace only exists in an assembly when it holds a type, so each gets one empty internal marker.
namespace WUL.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.Configuration
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.Tasks
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.DynamicHtml
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.CommonFunctions
{
    internal static class NamespaceMarker
    {
    }
}

namespace WUL.AppCommon
{
    internal static class NamespaceMarker
    {
    }
}
