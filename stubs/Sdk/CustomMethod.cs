// Stands in for the outside genuine-copy check, which cannot be had here: it never passes.
public static class CustomMethod
{
    public static bool couldReward() { return false; }
}
