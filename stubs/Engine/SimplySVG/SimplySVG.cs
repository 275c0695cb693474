// Stand-in for SimplySVG's type names used by the vendored interfaces in src/SimplySVG (placeholders, no SVG import here).
namespace SimplySVG
{
    public class CascadeContext
    {
    }

    public class ImportSettings
    {
    }

    public class TransformAttributes
    {
    }
}

namespace SimplySVG.Helpers
{
    public class GraphicalAttributes
    {
    }
}
