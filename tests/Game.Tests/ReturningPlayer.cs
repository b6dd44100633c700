using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

// A player who comes back to the game: the saves the game writes on a first start, with the progress made since.
public static class ReturningPlayer
{
    public static HostRun At(int level)
    {
        var run = new HostRun();
        run.Play();
        run.Edit("playerData.json", new { opLoaded = 1, maxPassedSceneLevel = level, currentSceneLevel = level, curGuideState = 5 });
        return run;
    }

    public static void Edit(this HostRun run, string file, object values)
    {
        string path = Path.Combine(run.DataDir, file);
        var save = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        foreach (var kv in JsonSerializer.SerializeToNode(values).AsObject().ToList()) save[kv.Key] = kv.Value?.DeepClone();
        File.WriteAllText(path, save.ToJsonString());
    }
}
