/*
 * Keeps a clock synced from the network and drives the daily refresh and the sign-in popup. Awake
 * starts a coroutine that fetches a server timestamp and sets updatedNow and the realtime mark
 * used by Now(). The coroutine runs the daily reset when the 05:00 boundary has been crossed since
 * the stored day and hour, then schedules itself again after 5 seconds. Update does nothing until
 * a sync has succeeded (inited). After that it calls ResetBox(false) about once a second and opens
 * the sign-in UI at most once per session when its conditions hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class DayRewardManager : MonoSinglton<DayRewardManager>
{
    bool inited = false;

    bool show = false;

    float delayTime = 0;

    /// <summary>
    /// Network time at the last successful sync; until then it holds default(DateTime).
    /// </summary>
    public DateTime updatedNow { get; private set; }

    public float realTimeNowUpdated { get; private set; }

    public DateTime Now()
    {
        // Moves the synced time forward by the real seconds since that sync: synced at realtime
        // 100 s and called at 130 s gives updatedNow plus 30 s.
        return updatedNow.AddSeconds(Time.realtimeSinceStartup - realTimeNowUpdated);
    }

    public override void Awake()
    {
        base.Awake();
        StartCoroutine(GetNetWorkTime());
        // Set here so Now() measures from startup before the first sync arrives.
        realTimeNowUpdated = Time.realtimeSinceStartup;
    }

    private IEnumerator GetNetWorkTime()
    {
        UnityWebRequest wr = UnityWebRequest.Get("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2");
        yield return wr.SendWebRequest();
        try
        {
            if (wr.error == null)
            {
                int localDayOfYear = MonoSinglton<GameManager>.Instance.GetPlayerData().dayOfYear;
                int localHourOfDay = MonoSinglton<GameManager>.Instance.GetPlayerData().hourOfDay;

                // Takes the first 10 characters after the first '='. Appending seven zeros
                // multiplies the seconds by 10,000,000, the number of DateTime ticks in a second,
                // so a value s becomes a TimeSpan of s seconds.
                var timeStr = wr.downloadHandler.text.Split('=')[1].Substring(0, 10);
                DateTime startTime = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1), TimeZoneInfo.Local);
                long lTime = long.Parse(timeStr + "0000000");
                TimeSpan toNow = new TimeSpan(lTime);

                // Adds a fixed 8 hours on top of the epoch base plus the parsed span.
                updatedNow = startTime.Add(toNow).AddHours(8);

                realTimeNowUpdated = Time.realtimeSinceStartup;

                int year = updatedNow.Year;
                if (year != MonoSinglton<GameManager>.Instance.GetPlayerData().curYear)
                {
                    MonoSinglton<GameManager>.Instance.GetPlayerData().curYear = year;
                }

                if (localDayOfYear < 0)
                {
                    MonoSinglton<GameManager>.Instance.GetPlayerData().firstLogInDay = updatedNow.DayOfYear;
                }

                //每天刷新一些东西
                if (localDayOfYear < 0 || updatedNow.DayOfYear < localDayOfYear || updatedNow.DayOfYear - localDayOfYear > 1 || (updatedNow.DayOfYear - localDayOfYear == 1 && updatedNow.Hour >= 5) || (updatedNow.DayOfYear == localDayOfYear && localHourOfDay >= 0 && localHourOfDay < 5 && updatedNow.Hour >= 5))
                {
                    // The refresh runs when any of these holds: no day is stored (−1); the day of
                    // year went backwards; more than one day passed; it is the next day at 05:00
                    // or later; or it is the same day, the stored hour was before 5 and now is 5
                    // or later. For example, stored day 100 hour 23 and now day 101 hour 4 gives
                    // no refresh, but day 101 hour 5 does.
                    MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData.dailyRefreshMissionCount = 0;
                    // Day and hour are stored only on refresh, so the stored hour is when the last
                    // refresh ran.
                    MonoSinglton<GameManager>.Instance.GetPlayerData().dayOfYear = updatedNow.DayOfYear;
                    MonoSinglton<GameManager>.Instance.GetPlayerData().hourOfDay = updatedNow.Hour;

                    MonoSinglton<GameManager>.Instance.GetPlayerData().canGetSignReward = true;
                    MonoSinglton<GameManager>.Instance.GetPlayerData().lastStoryShowTime = "0";
                    MonoSinglton<GameManager>.Instance.GetPlayerData().storyShowCount = MonoSinglton<GameConfigMgr>.Instance.gameConfig.storyShowPerDay;

                    MonoSinglton<GameManager>.Instance.ResetBox(true);
                    MonoSinglton<GameManager>.Instance.GetAdditionData().gainAcuPowerCount = 0;
                    MonoSinglton<GameManager>.Instance.RefreshFreeEquip();
                    MonoSinglton<GameManager>.Instance.Save();

                    // This flag lives in FixSaveDataPart1, which ResetAllDailyMission saves on the
                    // next line.
                    MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().passBlockingLevel = false;
                    MonoSinglton<DailyMissionManager>.Instance.ResetAllDailyMission();

                    Debug.Log("day of year  = " + updatedNow.DayOfYear);
                    Dictionary<string, object> eventparm = new Dictionary<string, object>();
                    eventparm.Add("total_active_days", 1);
                    ThinkingAnalytics.ThinkingAnalyticsAPI.UserAdd(eventparm, "");
                }
                // Set only after a response was parsed; once set it stays true, and until then
                // Update and GetDayRewrd stay inactive.
                inited = true;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Sync Timestamp Error => " + ex.Message + "\r\n" + ex.StackTrace);
        }
        wr.Dispose();
        
        yield return new WaitForSecondsRealtime(5f);
        // Polls again after 5 real-time seconds, whether or not this attempt worked, by starting a
        // fresh coroutine.
        StartCoroutine(GetNetWorkTime());

    }

    /// <summary>
    /// 获取当前已签到天数
    /// 返回-1表示未初始化管理类
    /// </summary>
    public int GetDayRewrd()
    {
        if (inited)
        {
            return MonoSinglton<GameManager>.Instance.GetPlayerData().getSignRewardDay;
        }
        else
        {
            return -1;
        }
    }

    private void Update()
    {
        if (!inited)
        {
            return;
        }

        delayTime += Time.deltaTime;
        if (delayTime >= 1f)
        {
            delayTime = 0;
            MonoSinglton<GameManager>.Instance.ResetBox(false);
        }

        //连续登录奖励
        if (MonoSinglton<GameManager>.Instance.GetPlayerData().getSignRewardDay + 1 < MonoSinglton<GameConfigMgr>.Instance.gameConfig.rewardInfos.Count)
        {
            // Opens only while sign-in days remain in rewardInfos, the reward is claimable,
            // maxPassedSceneLevel is at least 23 and isShowOffline is true. show is never reset,
            // so the popup opens once per session.
            if (MonoSinglton<GameManager>.Instance.GetPlayerData().canGetSignReward && !show)
            {
                if (MonoSinglton<GameManager>.Instance.GetPlayerData().maxPassedSceneLevel < 23)
                {
                    return;
                }

                if(!MonoSinglton<GameManager>.Instance.isShowOffline)
                {
                    return;
                }
                show = true;
                MonoSinglton<UIMgr>.Instance.OpenUI<UI_SignIn>("UI_SignIn");
            }
        }
    }
    public void OnApplicationPause(bool pause)
    {

    }

}
