// Stand-in for the Rewired namespaces the game imports without using anything from them.
namespace Rewired.Components
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Rewired.Config
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Rewired.Data.Mapping
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Rewired.Platforms.XboxOne
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Rewired.UI.ControlMapper.Prefabs
{
    internal static class NamespacePlaceholder
    {
    }
}
