using Xunit;

public class FirstLaunchTests
{
    [Fact]
    public void IntroLeadsToTheMainScreenWhoseBattleWinsLevelsAndASecondStartResumesThere()
    {
        using (var run = new HostRun())
        {
            string first = run.Play("tap MaskButton", "wait 2", "tap MaskButton", "wait 2", "tap MaskButton", "wait 10", "look", "wait 60");
            Assert.Contains("| UI_Main(Clone)", first);
            Assert.DoesNotContain("Exception", first);
            var save = run.Save("playerData.json");
            Assert.Contains("\"opLoaded\":1", save);
            Assert.DoesNotContain("\"maxPassedSceneLevel\":1,", save);

            string second = run.Play("wait 1", "look");
            Assert.DoesNotContain("UI_OP", second);
            Assert.Contains("| UI_Main(Clone)", second);
        }
    }
}
