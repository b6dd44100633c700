using System.IO;
using LitJson;

// A returning player's saves: the game writes its defaults on a first start, then the given keys are set
// ("a." for additionData.json). Numbered and condition guides count as done unless the keys say otherwise.
public static class SavedPlayer
{
    const string Guides = "[\"OpenEquipmentGuide\",\"OpenBlueprintGuide\",\"OpenAcupointGuide\",\"OpenChallengeGuide\",\"OpenSchoolGuide\","
        + "\"BossButtonGuide\",\"NewBossFailedGuide\",\"IncaseDoubleAtkGuide\",\"TrashCanGuide\",\"BlockingGuide\",\"BlockingSucceedGuide\"]";

    public static HostRun Start(params string[] keys)
    {
        var run = new HostRun();
        run.Play();
        JsonData player = JsonMapper.ToObject(run.Save("playerData.json")), addition = JsonMapper.ToObject(run.Save("additionData.json"));
        player["opLoaded"] = 1;
        player["curGuideState"] = 5;
        addition["conditionGuideState"] = JsonMapper.ToObject(Guides);
        foreach (string key in keys)
        {
            string[] kv = key.Split('=', 2);
            JsonData target = kv[0].StartsWith("a.") ? addition : player;
            target[kv[0].StartsWith("a.") ? kv[0].Substring(2) : kv[0]] = JsonMapper.ToObject("{\"v\":" + kv[1] + "}")["v"];
        }
        File.WriteAllText(Path.Combine(run.DataDir, "playerData.json"), player.ToJson());
        File.WriteAllText(Path.Combine(run.DataDir, "additionData.json"), addition.ToJson());
        return run;
    }

    public static JsonData Read(HostRun run, string file)
    {
        return JsonMapper.ToObject(run.Save(file));
    }
}
