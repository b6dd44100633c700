// Stands in for the editor tool namespace TEditor.DataDefine, which src imports but does not use.
namespace TEditor.DataDefine
{
    internal static class Placeholder { }
}
