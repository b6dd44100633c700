/*
 * Wraps ThinkingAnalytics tracking for ad, coin and battle events, and sets user profile
 * properties. Most helpers take an optional extra-properties dictionary, add their fixed keys to
 * it and pass it to onEvent, which swallows SDK exceptions. battleDic collects battle fields
 * across calls and is sent and cleared by SendBattleEnd. setHeaderInfo, called from the ad setup
 * component's Awake, registers DynamicProp so the SDK can pull current skill, resource and
 * ad-count values.
 */
using Together;
using System.Collections.Generic;
using ThinkingAnalytics;
using UnityEngine;
using System;
using LitJson;

public class Tea
{
    /// <summary>
    /// Pending properties for the next gt_end_play event, shared across calls until SendBattleEnd
    /// clears it.
    /// </summary>
    public static Dictionary<string, object> battleDic = new Dictionary<string, object>();

    /// <summary>
    /// First write wins: a key already present keeps its value, so fields added before
    /// SendBattleEnd, such as a true if_resurgence, are not overwritten by its defaults.
    /// </summary>
    public static void AddBattleData(string key, object value){
        if(!battleDic.ContainsKey(key)){
            battleDic.Add(key, value);
        }
    }

    /// <summary>
    /// Returns whole seconds between the given time and the Unix epoch expressed in local time; a
    /// time one hour after that point gives 3600.
    /// </summary>
    public static long ConvertDateTimeToLong(DateTime time){
        DateTime startLocalTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); //获取时间差
        return (long)(time - startLocalTime).TotalSeconds;
    }
    public static void onEvent(string eventId, Dictionary<string, object> data = null) {
        try{
        // Any exception from the SDK is printed and dropped, so analytics never interrupts the
        // caller.
        ThinkingAnalyticsAPI.Track(eventId, data, "");
        }catch(Exception e){
            Console.WriteLine(e);
        }
    }
    //follow ad 
	//广告按钮点击
    public static void adButtonClick(string position, Dictionary<string, object> data = null){
        // The passed dictionary is changed in place, and Add throws if it already holds a
        // "position" key, before onEvent's catch can apply.
        if(data==null){
            data = new Dictionary<string, object>();
        }
        data.Add("position", position);
        onEvent("adButtonClick", data);
    }
	//开始广告播放
    public static void adShow(string position, Dictionary<string, object> data = null) {
        if(data==null){
            data = new Dictionary<string, object>();
        }
        data.Add("position", position);
        Tea.onEvent("adShow", data);
    }

    public static void adShowEnd(string position, string result, Dictionary<string, object> data = null){
		if(data==null){
            data = new Dictionary<string, object>();
        }
        data.Add("position", position);
        data.Add("result", result);
        Tea.onEvent("adShowEnd", data);
		// Besides the event, the profile's ads_amount is overwritten with the current watch count,
		// while if_seen_ads is only set the first time.
		var userDate = new Dictionary<string, object>
        {
            {"ads_amount",MonoSinglton<GameManager>.Instance.GetAdditionData().watchAdCount}
        };
		//设置用户属性，ads_amount是看的广告次数
		ThinkingAnalyticsAPI.UserSet(userDate);
		//if_seen_ads用户是否看过广告
		ThinkingAnalyticsAPI.UserSetOnce(new Dictionary<string, object> { { "if_seen_ads", "yes" } }, "");
	}

    /// <summary>
    /// Adds coin_type, method and coin_num to the event; costCoins below reports the same fields
    /// under the costCoins event.
    /// </summary>
    public static void getCoins(string coin_type, string method, int coin_num, Dictionary<string, object> data = null){
        if(data==null){
            data = new Dictionary<string, object>();
        }
        data.Add("coin_type", coin_type);
        data.Add("method", method);
        data.Add("coin_num", coin_num);
        Tea.onEvent("getCoins", data);
    }

    public static void costCoins(string coin_type, string method, int coin_num, Dictionary<string, object> data = null){
        if(data==null){
            data = new Dictionary<string, object>();
        }
        data.Add("coin_type", coin_type);
        data.Add("method", method);
        data.Add("coin_num", coin_num);
        Tea.onEvent("costCoins", data);
    }

    //set header info
    public static void setHeaderInfo(){
        //provoide dynamic info
		ThinkingAnalyticsAPI.SetDynamicSuperProperties(new DynamicProp(), "");
        bool notCrack = true;
        notCrack = CustomMethod.couldReward();

        // stage_level_max and notCrack are overwritten on each call, while regitime goes through
        // UserSetOnce and keeps the first recorded time.
        var profiles = new Dictionary<string, object>
        {
            { "stage_level_max",MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel },
            { "notCrack", notCrack }
        };

		ThinkingAnalyticsAPI.UserSet(profiles);
		//用户注册时间
		ThinkingAnalyticsAPI.UserSetOnce(new Dictionary<string, object> { { "regitime", DateTime.Now } }, "");
		//auto track
		ThinkingAnalyticsAPI.EnableAutoTrack(AUTO_TRACK_EVENTS.ALL, "");
    }

    public static void SendBattleEnd(bool win, bool boss){
        SkillGroup groupA = MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.A);
        SkillGroup groupB = MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.B);
        SkillGroup groupC = MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.C);

        // Each group is reported as "index.star"; group index 2 at star level 3 gives "2.3".
        AddBattleData("kunfu_type", string.Format("{0}.{1}",groupA.groupIndex, groupA.GetStarLevel(groupA.groupIndex)));

        AddBattleData("qingkun_type", string.Format("{0}.{1}",groupB.groupIndex, groupB.GetStarLevel(groupB.groupIndex)));

        AddBattleData("qikung_type", string.Format("{0}.{1}",groupC.groupIndex, groupC.GetStarLevel(groupC.groupIndex)));

        // Boost flags are true while the matching remaining time is above zero.
        AddBattleData("if_double_power", MonoSinglton<GameManager>.Instance.GetDoubleAttackRestTime() > 0);

        AddBattleData("if_double_reward", MonoSinglton<GameManager>.Instance.GetDoubleBonusRestTime() > 0);

        AddBattleData("if_auto_merge", MonoSinglton<GameManager>.Instance.GetAutoMergeRestTime() > 0);
        
        // 输赢初始化
        AddBattleData("result", boss?"uncompleted":win?"success":"fail");

        // Defaults to false unless a true value was added earlier. The result line above checks
        // boss before win, so boss true with win true still reports uncompleted.
        AddBattleData("if_resurgence", false);
        // 获取当前是第几关
        AddBattleData("stage_level", MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel);

        onEvent("gt_end_play", battleDic);
        battleDic.Clear();
        // After clearing, ectype_name is seeded for the next report, so that report carries this
        // call's boss flag, not the next battle's.
        AddBattleData("ectype_name", boss ? "manual" : "auto");
    }

    /// <summary>
    /// Returns an empty string for null instead of serializing.
    /// </summary>
    public static string toJson(Dictionary<string, object> dictionary){
        if(dictionary!=null){
            return JsonMapper.ToJson(dictionary);
        }
        return "";
    }

    public static Dictionary<string, object> getHeaderInfo(){
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("school_name", MonoSinglton<GameManager>.Instance.GetAdditionData().schoolData.schoolName);
        //是不是新用户，1是新用户
        dictionary.Add("user_is_new", MonoSinglton<GameManager>.Instance.GetPlayerData().firstLogInDay!=MonoSinglton<GameManager>.Instance.GetPlayerData().dayOfYear?0:1);
        return dictionary;
    }
}

/// <summary>
/// Supplies properties for the analytics SDK once setHeaderInfo registers it; values are read from
/// the live game state on each call, not cached.
/// </summary>
public class DynamicProp : IDynamicSuperProperties
{
    public Dictionary<string, object> GetDynamicSuperProperties() {
        var dynamic_properties = new Dictionary<string, object>();
        SkillGroup groupA = MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.A);
        SkillGroup groupB = MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.B);
        SkillGroup groupC = MonoSinglton<GameManager>.Instance.GetSkillGroup(SkillGroupData.GroupType.C);
        // Slots 0 to 3 of each group map to four fixed keys, twelve in all.
        dynamic_properties.Add("kungfu_slq_star_amount", groupA.GetStarLevel(0));

        dynamic_properties.Add("kungfu_yyt_star_amount", groupA.GetStarLevel(1));

        dynamic_properties.Add("kungfu_bjq_star_amount", groupA.GetStarLevel(2));

        dynamic_properties.Add("kungfu_xlsbz_star_amount", groupA.GetStarLevel(3));

        dynamic_properties.Add("qingkung_sll_star_amount", groupB.GetStarLevel(0));

        dynamic_properties.Add("qingkung_tyz_star_amount", groupB.GetStarLevel(1));

        dynamic_properties.Add("qingkung_wyj_star_amount", groupB.GetStarLevel(2));

        dynamic_properties.Add("qingkung_lbwb_star_amount", groupB.GetStarLevel(3));

        dynamic_properties.Add("qikung_yyz_star_amount", groupC.GetStarLevel(0));

        dynamic_properties.Add("qikung_jzz_star_amount", groupC.GetStarLevel(1));

        dynamic_properties.Add("qikung_jysg_star_amount", groupC.GetStarLevel(2));

        dynamic_properties.Add("qikung_yjj_star_amount", groupC.GetStarLevel(3));

        dynamic_properties.Add("base_gas_star_level", MonoSinglton<GameManager>.Instance.GetPlayerData().shortageLevel);

        dynamic_properties.Add("base_gas_star_amount", MonoSinglton<GameManager>.Instance.GetPlayerData().shortageMat);

        dynamic_properties.Add("frozen_amount", MonoSinglton<GameManager>.Instance.getEquipMat());

        dynamic_properties.Add("regulating_level", MonoSinglton<GameManager>.Instance.GetAdditionData().playerAcupoints.Count);

        dynamic_properties.Add("gold_amount_amount", (int)MonoSinglton<GameManager>.Instance.GetPlayerData().GetCoin());

        // The value is the string 是 (yes) or 否 (no), depending on whether watchAdCount is above
        // zero.
        dynamic_properties.Add("if_have_seen_ads", MonoSinglton<GameManager>.Instance.GetAdditionData().watchAdCount > 0?"是":"否");

        dynamic_properties.Add("have_seen_ads_amount", MonoSinglton<GameManager>.Instance.GetAdditionData().watchAdCount);

        return dynamic_properties;
    }
}
