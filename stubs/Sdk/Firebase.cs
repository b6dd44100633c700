// Stands in for the Firebase plugin namespace, which src imports but does not use.
namespace Logic.Firebase
{
    internal static class Placeholder { }
}
