/*
 * Checks that DoClick shrinks a button to 0.9 and restores it, ignoring a second click, with the
 * engine stepped by hand.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ButtonClickTests
{
    [Fact]
    public void DoClickShrinksTheButtonAndBringsItBackIgnoringClicksMeanwhile()
    {
        var btn = new GameObject("Btn", typeof(Button)).GetComponent<Button>();
        btn.DoClick();
        EngineLoop.RunFor(0.1f, 0.01f);
        Assert.Equal(0.9f, btn.transform.localScale.x, 2);
        btn.DoClick();
        EngineLoop.RunFor(0.2f, 0.01f);
        Assert.Equal(1f, btn.transform.localScale.x, 3);
        Object.Destroy(btn.gameObject);
    }
}
