// Stands in for the plugin namespaces that src imports but uses no member of: FacebookGraph, P31RestKit, I2.Loc.
namespace FacebookGraph
{
    // Placeholder so `using FacebookGraph;` resolves.
    internal static class Placeholder
    {
    }
}

namespace P31RestKit
{
    // Placeholder so `using P31RestKit;` resolves.
    internal static class Placeholder
    {
    }
}

namespace I2.Loc
{
    // Placeholder so `using I2.Loc;` resolves.
    internal static class Placeholder
    {
    }
}
