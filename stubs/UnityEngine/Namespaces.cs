// Stand-in for Unity namespaces the game imports without using any of their members.
namespace UnityEngine.Audio
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Rendering
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Serialization
{
    internal static class NamespacePlaceholder { }
}
