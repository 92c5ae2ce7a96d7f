// Stand-in for the RSG promises library: UIViewHome names its namespace and uses nothing from it.
namespace RSG
{
    internal static class Namespace
    {
    }
}
