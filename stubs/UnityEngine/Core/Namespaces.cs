// Stand-in for the UnityEngine.Advertisements and UnityEngine.Events namespaces, which src imports but does not use.
namespace UnityEngine.Advertisements
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.Events
{
    internal static class Placeholder
    {
    }
}
