/*
 * Static helpers for battle and UI code. They convert frames to seconds, compute a jump launch
 * velocity and map world positions to canvas units. They also show boss freeze-frame text effects,
 * build compact money strings, handle buff-type bit masks, format times, show popups and do double
 * math.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Utils
{
    static float frameRate = 30;
    /// <summary>
    /// Assumes 30 frames per second, so 15 frames at speed 2 give 15 / 30 / 2 = 0.25 s.
    /// </summary>
    public static float Frame2Second(int frame, float animaSpeed = 1)
    {
        return frame / frameRate / animaSpeed;
    }

    /// <summary>
    /// A vertical speed of sqrt(g*height) peaks at v²/2g, which is height/2. Flight time is 2v/g,
    /// and forward speed covers the distance in that time, scaled by forward.z only. With g 9.81,
    /// height 2 and distance 9, this gives vy ≈ 4.43, t ≈ 0.90 and a z speed ≈ 9.97 times
    /// forward.z.
    /// </summary>
    public static Vector3 GetFloatSpeed(float height, float distance, Vector3 forward)
    {
        float g = Mathf.Abs(Physics.gravity.y);
        float speedY = Mathf.Sqrt(g * height);
        float t = 2 * speedY / g;
        float speedZ = (distance / t) * forward.z;
        return new Vector3(0, speedY, speedZ);
    }

    public static Vector2 GetPlayerScreenPostion()
    {
        // Screen pixels are rescaled to canvas units, and depth is dropped. For example, x 540 on
        // a 1080-pixel-wide screen with a canvas width of 720 gives 360.
        Vector3 pos = Camera.main.WorldToScreenPoint(MonoSinglton<BattleManager>.Instance.playerCtl.transform.position);
        pos = new Vector3(
                pos.x * MonoSinglton<UIMgr>.Instance.canvasWidth / Screen.width,
                pos.y * MonoSinglton<UIMgr>.Instance.canvasHeigth / Screen.height, 0);
        return pos;
    }

    public static Vector2 GetAIScreenPosition()
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(MonoSinglton<BattleManager>.Instance.currentTargetEnemy.transform.position);
        pos = new Vector3(
                pos.x * MonoSinglton<UIMgr>.Instance.canvasWidth / Screen.width,
                pos.y * MonoSinglton<UIMgr>.Instance.canvasHeigth / Screen.height, 0);
        return pos;
    }

    public static Vector2 GetRootboneScreenPosition(CControler controler)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(controler.rootBone.position);
        pos = new Vector3(
                pos.x * MonoSinglton<UIMgr>.Instance.canvasWidth / Screen.width,
                pos.y * MonoSinglton<UIMgr>.Instance.canvasHeigth / Screen.height, 0);
        return pos;
    }

    /// <summary>
    /// Puts the effect on the main UI overlay at offset, freezes the player and the current target
    /// for showTime, then plays it. Nothing happens if the prefab fails to load.
    /// </summary>
    public static void ShowCharEffect(string effectName, float showTime, Vector2 offset)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/UIEffect/TestCharEffect");
        if (prefab != null)
        {
            UI_Main ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
            var effectObj = GameObject.Instantiate(prefab, ui.gameSceneOverlay);
            effectObj.GetComponent<RectTransform>().anchoredPosition = offset;
            MonoSinglton<BattleManager>.Instance.playerCtl.FreezeSelf(showTime);
            MonoSinglton<BattleManager>.Instance.currentTargetEnemy.FreezeSelf(showTime);
            effectObj.GetComponent<UI_CharEffect>().Play(showTime, effectName);
        }
    }

    /// <summary>
    /// Works like ShowCharEffect but only for a boss target. It returns true whenever the target is
    /// a boss, even if the prefab failed to load.
    /// </summary>
    public static bool ShowSkillCharEffect(string effectName, float showTime, Vector2 offset)
    {
        if (MonoSinglton<BattleManager>.Instance.currentTargetEnemy != null)
        {
            if (MonoSinglton<BattleManager>.Instance.currentTargetEnemy.cType == CControler.CType.Boss)
            {
                GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/UIEffect/TestCharEffect");
                if (prefab != null)
                {
                    UI_Main ui = MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main");
                    var effectObj = GameObject.Instantiate(prefab, ui.gameSceneOverlay);
                    effectObj.GetComponent<RectTransform>().anchoredPosition = offset;
                    MonoSinglton<BattleManager>.Instance.playerCtl.FreezeSelf(showTime);
                    MonoSinglton<BattleManager>.Instance.currentTargetEnemy.FreezeSelf(showTime);
                    effectObj.GetComponent<UI_CharEffect>().Play(showTime, effectName);
                }
                return true;
            }
        }

        return false;

    }

    /// <summary>
    /// Values below 10000 print as whole numbers. Larger values are divided by 10000 until they
    /// fall below that, and moneyUnit[steps-1] is appended. For example, 123456789 becomes
    /// 1.23456789 after two steps, uses unit index 1 and prints as 1.23 plus that unit; it drops
    /// the decimals when the fraction is under 0.01.
    /// </summary>
    public static string GetNumberString(double number, string formatString = "0.00")
    {

        if (number < 1e4)
        {
            return number.ToString("0");
        }
        int index = 0;
        double formattedNumber = FormatNumber(number, ref index);
        index--;
        string unit = index < 0 ? "" : MonoSinglton<GameConfigMgr>.Instance.gameConfig.moneyUnit[index];
        if (unit != "")
        {
            if (formattedNumber - (long)formattedNumber < 0.01)
            {
                return formattedNumber.ToString("0") + unit;
            }
            return formattedNumber.ToString(formatString) + unit;
        }
        else
        {
            return formattedNumber.ToString(formatString);
        }
    }

    /// <summary>
    /// 金额格式化
    /// </summary>
    public static double FormatNumber(double number, ref int unit)
    {
        // The unit counter is incremented once per factor of 10000 and accumulates onto whatever
        // value the caller passes in.
        while (number / 1e4 >= 1)
        {
            number /= 1e4;
            unit++;
        }
        return number;
    }

    /// <summary>
    /// 根据大小显示小数点位数(最大4位)
    /// </summary>
    public static string RoundNumberString(double number)
    {
        // Values of 1 or less, or 1000 or more, print as whole numbers. For example, 5.4321 prints
        // as 5.432 and 123.46 as 123.5.
        if (number > 1 && number < 10)
        {
            return number.ToString("0.000");
        }
        if (number >= 10 && number < 100)
        {
            return number.ToString("0.00");
        }
        if (number >= 100 && number < 1000)
        {
            return number.ToString("0.0");
        }

        return number.ToString("0");
    }

    public static double Clamp(double value, double min, double max)
    {
        if (value < min)
            value = min;
        else if (value > max)
            value = max;
        return value;
    }

    public static double Clamp01(double value)
    {
        return Clamp(value, 0, 1);
    }

    /// <summary>
    /// Sets bit n for each buff type whose value is n, so types 1 and 3 give 1010 in binary (10).
    /// Duplicates do not change the mask.
    /// </summary>
    public static int GetBuffTypeFilter(params CBuffType[] filter)
    {
        int ret = 0;
        for (int i = 0; i < filter.Length; ++i)
        {
            var type = (int)filter[i];
            ret |= (1 << type);
        }
        return ret;
    }

    public static bool ContainBuffType(CBuffType type, int filter)
    {
        return ((1 << (int)type) & filter) > 0;
    }

    public static string GetTimeString(float duration)
    {
        // Rounds to whole seconds and folds days into hours, so 90061 s shows 25:01:01, while
        // anything under an hour shows mm:ss, such as 05:07.
        TimeSpan timespan = new TimeSpan(0, 0, Convert.ToInt32(duration));
        var hours = timespan.Days * 24 + timespan.Hours;
        if (hours <= 0)
        {
            return string.Format("{0:00}:{1:00}", timespan.Minutes, timespan.Seconds);
        }
        else
        {
            return string.Format("{0:00}:{1:00}:{2:00}", hours, timespan.Minutes, timespan.Seconds);
        }
    }

    public static void ShowSignPopups(string str)
    {
        // The popup is parented to the object named UI and placed 100 units up and -500 on local
        // z. SignPopups2 differs only in its prefab and a 200-unit height.
        GameObject p = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/SignPopups"));
        p.transform.SetParent(GameObject.Find("UI").transform);
        p.transform.transform.localPosition = Vector3.up * 100 + Vector3.forward * (-500);
        p.GetComponentInChildren<Text>().text = str;
    }

    public static void ShowSignPopups2(string str)
    {
        GameObject p = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/SignPopups2"));
        p.transform.SetParent(GameObject.Find("UI").transform);
        p.transform.transform.localPosition = Vector3.up * 200 + Vector3.forward * (-500);
        p.GetComponentInChildren<Text>().text = str;
    }

    public static double Lerp(double v1, double v2, float lerp)
    {
        // The result is unclamped, so lerp values outside 0..1 extrapolate. For example, 10 to 20
        // at 1.5 gives 25.
        double diff = (v2 - v1) * lerp;
        return v1 + diff;
    }
}
