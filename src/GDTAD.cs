/*
 * Static facade over the TGSDK rewarded-ad calls, plus level and progress analytics events. Init
 * stores the scene id that couldShow and ShowReward pass to the SDK, so it must run first.
 * ShowReward mutes music, pauses battle and stamps showTime; the ad-close handler reads showTime,
 * adPosition and playing and invokes the static callbacks set by callers. couldShow also limits
 * the failed-availability events to one per three-second window through the eventSend flag.
 */
using Together;
using System.Collections.Generic;
using System;
using LitJson;

public class GDTAD
{
    public static Action ADExposeCallBack;
    public static Action ADLoadedCallBack;
    public static Action<bool> ADFinishCallBack;
    public static Action ADClickCallBack;
    public static Action<string> ADErrorCallBack;

    public static bool playing = false;

    public static string playSceneId;

    /// <summary>
    /// True while an availability-failure report may be sent; it is cleared on send and restored by
    /// a 3-second timer.
    /// </summary>
    static bool eventSend = true;

    /// <summary>
    /// Seconds from getNowLongTime when the last ad was shown; 0 means no show is being timed.
    /// </summary>
    public static long showTime = 0;

    public static string adPosition = "";
    public static void Init(string appid, string sceneId)
    {
        playSceneId = sceneId;
    }

    public static bool couldShow()
    {
        bool success = false;
        try
        {
            success = TGSDK.CouldShowAd(playSceneId);
            if(success==false){
                RefreshEventSend();
            }
            return success;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return false;
    }

    /// <summary>
    /// Whole seconds since the Unix epoch taken in local time, so the difference between two calls
    /// gives elapsed seconds.
    /// </summary>
    public static long getNowLongTime()  
    {
        DateTime startLocalTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); //获取时间差
        return (long)(DateTime.Now - startLocalTime).TotalSeconds;
    }

    private static void RefreshEventSend()
    {
        // Example: three failed checks within three seconds send the events once, and the timer
        // re-enables sending afterward.
        if(eventSend==false){
            return;
        }
        eventSend = false;
        try{
        Tracking.Instance.setEvent("event_2");
        Umeng.Analytics.Event("adtry");
        }catch (Exception e)
        {
            Console.WriteLine(e);
        }
        MonoSinglton<TimerManager>.Instance.ApplyTimer(3f, ()=>{eventSend = true;}, true);
    }

    public static bool ShowReward(string position="adShow")
    {
        adPosition = position;
        try
        {
			playing = true;
            MonoSinglton<SoundMgr>.Instance.SetBgmMute(true);
            MonoSinglton<GameManager>.Instance.PauseBattle();
            TGSDK.ShowAd(playSceneId);
            Tea.adButtonClick(adPosition);
            // Stamped after ShowAd returns; the close handler counts a view as long enough when at
            // least 5 seconds have passed since this value.
            showTime = getNowLongTime();
            return true;
        }
        catch (Exception e)
        {
            // If any step throws, the mute and pause are undone and playing is cleared, so the
            // game is not left frozen waiting for a close event.
            UnityEngine.Debug.Log("Unity 错误: " + e.Message);
            MonoSinglton<SoundMgr>.Instance.SetBgmMute(false);
            MonoSinglton<GameManager>.Instance.ResumeBattle();
            Console.WriteLine(e);
			playing = false;
        }
        return false;
    }

    public static void sendCounter(bool win, bool nextLevel)
    {
        try
        {
            // The same level data goes out twice: as a JSON object to TGSDK and as string values
            // to Umeng, plus a comma-joined label.
            var gameData = new Dictionary<string, object>
            {
                { "curLevel", MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID},
                { "isWin", win },
                { "nextLevel", nextLevel }
            };

            TGSDK.SendCounter("gameLevel", JsonMapper.ToJson(gameData));

            // 友盟统计过关
            Umeng.GA.SetUserLevel(MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel);
            var gameData2 = new Dictionary<string, string>
            {
                { "curLevel", MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID .ToString()},
                { "isWin", win.ToString() },
                { "nextLevel", nextLevel.ToString() }
            };
            Umeng.Analytics.Event("gameLevel", gameData2);
            Umeng.Analytics.Event("gameLevelInfo", string.Format("{0},{1},{2}", MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID, win, nextLevel));
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
    }

    public static void sendSchoolCounter(int schoolCount){
        // 友盟统计产生门派数量
        Umeng.Analytics.Event("schoolCount", schoolCount.ToString());
    }

    public static void sendAcupointCounter(int acuId, int pointIndex){
        // Ids are reported as an "acuId-pointIndex" label (3 and 1 give "3-1") to both Umeng and
        // ThinkingAnalytics.
        Umeng.Analytics.Event("gainAcupoint", string.Format("{0}-{1}", acuId, pointIndex));
        Tea.onEvent("get_though_point", new Dictionary<string, object>{
            {"point_level", string.Format("{0}-{1}", acuId, pointIndex)}
        });
    }

    public static void sendChallengeWin(int mapIndex, int challengeIndex){
        Umeng.Analytics.Event("challengeWin", string.Format("{0}-{1}", mapIndex, challengeIndex));
    }
}
