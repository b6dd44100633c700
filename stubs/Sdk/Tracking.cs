// Stands in for the Tracking attribution SDK: each event prints one line.
using System;

public class Tracking
{
    static readonly Tracking instance = new Tracking();

    public static Tracking Instance { get { return instance; } }

    public void setEvent(string eventName) { Console.WriteLine("[Tracking] " + eventName); }
}
