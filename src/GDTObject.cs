/*
 * Unity component that starts the TGSDK ad SDK on wake, survives scene loads and routes the SDK's
 * ad events to GDTAD's static callbacks. The callbacks are wired before PreloadAd, so load, show,
 * click and close events reach the private handlers. Those handlers log analytics and then forward
 * to whichever GDTAD callbacks are non-null. onAdFinish is where GDTAD.showTime, adPosition and
 * playing, set by ShowReward, are read and reset.
 */
using UnityEngine;
using System;

using Together;
using ThinkingAnalytics;

public class GDTObject : MonoBehaviour
{
    [Header("优量汇Appid")] public string appid;

    [Header("优量汇场景id")] public string sceneId;

    [Header("是不是测试广告")] public bool isTestAd;

    void Awake()
    {
        // Kept across scene loads so the SDK callbacks, which capture this instance, stay bound to
        // a live object.
        DontDestroyOnLoad(gameObject);
        TGSDK.SetDebugModel(this.isTestAd);
        //设置整个应用的appid, 向平台查看
        TGSDK.Initialize("YOUR_TGSDK_APP_ID");
        // 这个用来展示广告
        GDTAD.Init(appid, "YOUR_TGSDK_SCENE_ID");
        //初始化广告事件
        setUpAdListener();
        //初始化ThinkingAnaylics
        Tea.setHeaderInfo();
    }

    void setUpAdListener()
    {
        TGSDK.AwardVideoLoadedCallback = (s) =>
        {
            onRewardLoaded();
        };

        TGSDK.AdShowSuccessCallback = (scene, network) =>
        {
            this.onRewardExposed(scene + "," + network);
        };
        TGSDK.AdShowFailedCallback = (scene, network, error) =>
        {
            this.onAdError(error);
        };
        TGSDK.AdClickCallback = (scene, network) =>
        {
            this.onAdClick();
        };
        TGSDK.AdCloseCallback = (scene, network, award) =>
        {
            // The SDK's award flag becomes the string "yes" or "no", which onAdFinish and the
            // analytics end event receive.
            this.onAdFinish(award?"yes":"no");
        };
        TGSDK.PreloadAd();
    }

    private void onRewardLoaded()
    {
        UnityEngine.Debug.Log("GDTAD Loaded");

        if (GDTAD.ADLoadedCallBack != null)
        {
            GDTAD.ADLoadedCallBack();
        }
    }

    private void onRewardExposed(string label)
    { 
        UnityEngine.Debug.Log("GDTAD onRewardExposed");
        // The analytics calls sit in a try block so a failure there still lets ADExposeCallBack
        // run.
        try
        {
            Tea.adShow(GDTAD.adPosition);
            Umeng.Analytics.Event("adShowSuccess",label);
            Tracking.Instance.setEvent("event_4");
        }catch(Exception e){
            Console.WriteLine(e);
        }
        if (GDTAD.ADExposeCallBack != null)
        {
            GDTAD.ADExposeCallBack();
        }
    }

    private void onAdClick()
    {
        if (GDTAD.ADClickCallBack != null)
        {
            GDTAD.ADClickCallBack();
        }
    }

    private void onAdFinish(string isComplete)
    {
        UnityEngine.Debug.Log("GDTAD onAdFinish  观看是否完成"+isComplete);
        // When couldReward returns false the method ends here: no end event is sent, no finish
        // callback runs and the music stays muted.
        if (!CustomMethod.couldReward())
        {
            return;
        }
        // 发送ThinkingDataSDK广告事件
        Tea.adShowEnd(GDTAD.adPosition, isComplete);
        if (GDTAD.ADFinishCallBack != null)
        {
            //广告播放超过5秒才触发的事件
            bool watchedLongEnough = GDTAD.showTime!=0 && GDTAD.getNowLongTime() - GDTAD.showTime >= 5;
            if (watchedLongEnough)
            {
                try{
                    Umeng.Analytics.Event("adShow",GDTAD.adPosition);
                    GDTAD.adPosition = "adShow";
                }catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
            // Reset so a later close without a new ShowReward is not counted as a long view.
            GDTAD.showTime = 0;
            if ("yes".Equals(isComplete))
            {
                //播放完成礼包购买
                MonoSinglton<GameManager>.Instance.NotifyAdShow();

                // 播放完成上报event1
                if (watchedLongEnough)
                {
                    try
                    {
                        Tracking.Instance.setEvent("event_1");
                    }catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
            }
            else
            {
                // 播放失败
                if (watchedLongEnough)
                {
					try{
                    Tracking.Instance.setEvent("event_3");
					}
					catch(Exception e){
						Console.WriteLine(e);
					}
					
                }
            }
            // Callers get true only for a "yes" close. playing is cleared only on this path, after
            // the callback.
            GDTAD.ADFinishCallBack("yes".Equals(isComplete));
            GDTAD.playing = false;
        }
        try{
        MonoSinglton<SoundMgr>.Instance.SetBgmMute(false);
        }
        catch(Exception e){
            Console.WriteLine(e);
        }
    }

    private void onAdError(string msg)
    {
        UnityEngine.Debug.Log("GDTAD onAdError");
        if (GDTAD.ADErrorCallBack != null)
        {
            GDTAD.ADErrorCallBack(msg);
        }
    }
}
