/*
 * Stand-in for the More Effective Coroutines namespace (MEC), written for this project's scripts:
 * they name it in a using directive and call nothing in it. A namespace with no type is not seen
 * from another assembly, so it holds one internal placeholder.
 */
namespace MEC
{
    internal static class Placeholder { }
}
