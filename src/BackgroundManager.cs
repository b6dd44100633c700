/*
 * Activates one entry of Backgrounds for the current level, hides the rest, and tells its
 * BackGround components which sprite set to use. Normal levels change background every
 * ChangeLevelCount levels and run through the array twice, the second pass with sprite set 1.
 * Challenge levels map straight to a slot with sprite set 0. Start applies the saved scene level
 * once.
 */
using UnityEngine;

public class BackgroundManager : MonoSinglton<BackgroundManager>
{
    public Transform[] Backgrounds;
    /// <summary>
    /// -1 matches no array slot, so the first check always activates a background.
    /// </summary>
    public int curBackground=-1;
    public int ChangeLevelCount = 50;
    public int ChallengeChangeLevelCount = 5;

    private void Start()
    {
        SetNormalBg();
    }

    public void CheckNomalChangeBg(int SceneLevel)
    {
        Debug.Log("Check Change Normal Bg at = " + SceneLevel);
        // Example with ChangeLevelCount 50 and three backgrounds: level 201 gives 200 / 50 = 4 and
        // 4 % 6 = 4, so slot 4 % 3 = 1 with sprite set 4 / 3 = 1. Backgrounds must be non-empty,
        // or the modulo throws.
        int index = (SceneLevel-1) / ChangeLevelCount % (Backgrounds.Length*2);
        int realIndex = index % Backgrounds.Length;
        if (realIndex != curBackground)
        {
            HideAllBackgroud();
            curBackground = realIndex;
            Vector3 tempPos = Backgrounds[curBackground].transform.position;
            // Keeps the background's own x and y but matches the player's world z.
            tempPos.z = MonoSinglton<BattleManager>.Instance.playerCtl.transform.position.z;
            Backgrounds[curBackground].transform.position = tempPos;
            Backgrounds[curBackground].gameObject.SetActive(true);
            foreach (BackGround temp in Backgrounds[curBackground].GetComponents<BackGround>())
            {
                temp.SetSpriteSet(index/ Backgrounds.Length);
            }
        }
    }

    public void CheckChangeChallengeBg(int ChallengeLevel)
    {
        Debug.Log("Check Change Chanllenge Bg at = " + ChallengeLevel);
        // Level 5 with three backgrounds selects slot 2.
        int realIndex = ChallengeLevel % Backgrounds.Length;
        if (realIndex != curBackground)
        {
            HideAllBackgroud();
            curBackground = realIndex;
            Backgrounds[curBackground].transform.localPosition = new Vector3(0f, 0f, MonoSinglton<BattleManager>.Instance.playerCtl.transform.localPosition.z);
            Backgrounds[curBackground].gameObject.SetActive(true);
            foreach (BackGround temp in Backgrounds[curBackground].GetComponents<BackGround>())
            {
                temp.SetSpriteSet(0);
            }
        }
    }

    public void SetNormalBg()
    {        
        CheckNomalChangeBg(MonoSinglton<GameManager>.Instance.GetPlayerData().currentSceneLevel);
    }

    void HideAllBackgroud()
    {
        foreach (Transform temp in Backgrounds)
        {
            temp.gameObject.SetActive(false);
        }
    }

}
