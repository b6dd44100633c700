// The first scene's objects, as the Unity scene would hold them.
static class Scene
{
    public static void Build()
    {
    }
}
