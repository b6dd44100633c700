// Stands in for the in-game log console plugin; it shows nothing here.
public static class DebugConsole
{
    public static void StartDebugConsole(bool onlyShowError) { }
}
