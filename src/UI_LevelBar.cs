/*
 * Scrolling strip of level icons, 100 units apart, that marks the current level and offers a
 * boss-challenge button. InitLevels builds ten items around the current level. Left and right
 * scrolls tween every icon one step, shift CurrentLevel, and lock further scrolling until a timer
 * releases it. After a left scroll, one item is added at the right end and the oldest may be
 * dropped. Each LevelItem decides its own icon, highlight and button state from its level and the
 * current level.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Serialization;

public class UI_LevelBar : MonoBehaviour
{
    public List<LevelItem> LevelItems = new List<LevelItem>();
    public RectTransform maskTransform;
    public GameObject LevelItemTemp;
    public float ScrollTime = 1f;
    public float Space = 100;

    /// <summary>
    /// Plain data holder that wraps one instantiated icon. The Image object is the item's root, and
    /// SetLevel must be called again whenever the current level changes.
    /// </summary>
    public class LevelItem
    {
        public Image lvIconImage;
        public Text lvText;
        public Button challengeBossButton;
        public int LevelID;
        private bool buttonActive = false;
        public void SetLevel(int level,int curLevel){
            lvIconImage.name = level.ToString();
            LevelID = level;
            // Every multiple of 5 is a boss level, so levels 5, 10 and 15 get the boss sprite and
            // no number text.
            if(level%5 == 0)
            {
                lvIconImage.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.BossLevelSprite;
                lvText.gameObject.SetActive(false);
                if (LevelID == MonoSinglton<GameManager>.Instance.GetPlayerData().failedBossLevel)
                {
                    // The button is offered only for the recorded failed boss level and only when
                    // the player stands just before it. For example, with failedBossLevel 10, it
                    // shows at curLevel 9 and not at curLevel 8 or 10.
                    if (curLevel == LevelID - 1)
                    {
                        buttonActive = true;
                        // The lambda reads buttonActive when the timer fires, so a later SetLevel
                        // call that clears the field before then keeps the button hidden.
                        MonoSinglton<TimerManager>.Instance.ApplyTimer(0.5f, () =>
                        {
                            challengeBossButton.gameObject.SetActive(buttonActive);
                        });
                    }
                    else
                    {
                        buttonActive = false;
                        challengeBossButton.gameObject.SetActive(buttonActive);
                    }
                }
                else
                {
                    buttonActive = false;
                    challengeBossButton.gameObject.SetActive(buttonActive);
                }
                // Replaces the listener rather than adding one, because SetLevel runs again on
                // every scroll and refresh.
                challengeBossButton.onClick.RemoveAllListeners();
                challengeBossButton.onClick.AddListener(onChallengeBoss);
            }
            else
            {
                lvIconImage.sprite = MonoSinglton<GameConfigMgr>.Instance.gameConfig.NormalLevelSprite;
                lvText.gameObject.SetActive(true);
                challengeBossButton.gameObject.SetActive(false);
            }

            // Starts the boss-button guide for any visible boss button except the one at level 20.
            if (challengeBossButton.gameObject.activeSelf && LevelID != 20)
            {
                MonoSinglton<GuideManager>.Instance.StartConditionGuide(GuideManager.ConditionGuideState.BossButtonGuide);
            }

            try
            {
                // The current level grows to 1.08 and the others return to 1. SetUpdate(true)
                // makes these tweens run on unscaled time, so they still play when timeScale is 0.
                if(level == curLevel){
                    lvIconImage.transform.DOScale(new Vector3(1.08f,1.08f,1.08f),.1f).SetUpdate(true);
                }
                else
                {
                    if(lvIconImage.rectTransform.localScale!=Vector3.one)
                    {
                        lvIconImage.transform.DOScale(Vector3.one, .1f).SetUpdate(true);
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }
            lvText.text = string.Format("{0}",level);
        }

        private void onChallengeBoss(){
            // Does nothing while the player is dead or outside a group battle.
            if (MonoSinglton<BattleManager>.Instance.playerCtl.Status.isDead)
            {
                return;
            }

            if (!MonoSinglton<BattleManager>.Instance.isUnderGroupBattle)
                return;
            MonoSinglton<GameManager>.Instance.SetChallengeBoss();
            challengeBossButton.gameObject.SetActive(!MonoSinglton<GameManager>.Instance.canChallengeBoss(LevelID));

            MonoSinglton<BattleManager>.Instance.SetImmChallengeBoss();
        }

        public void MoveLeft(float time)
        {
            // The 100-unit step matches the spacing InitLevels and onScrollEnd use.
            var targetPos = new Vector2(lvIconImage.rectTransform.anchoredPosition.x-100,lvIconImage.rectTransform.anchoredPosition.y);
            lvIconImage.rectTransform.DOAnchorPos(targetPos, time).SetUpdate(true);

        }
        
        public void MoveRight(float time)
        {
            var targetPos = new Vector2(lvIconImage.rectTransform.anchoredPosition.x+100,lvIconImage.rectTransform.anchoredPosition.y);
            // Every item that moves right asks the level bar to refresh all items once its tween
            // ends.
            lvIconImage.rectTransform.DOAnchorPos(targetPos, time).SetUpdate(true).OnComplete(()=>{
                MonoSinglton<UIMgr>.Instance.FindUI<UI_Main>("UI_Main").uiLevelBar.RefreshLevelInfo();});
        }
    }

    public int CurrentLevel = 0;
    /// <summary>
    /// Guards both scroll directions until onScrollEnd runs, so tweens never overlap.
    /// </summary>
    private bool isScrolling = false;

    void Start()
    {
        InitLevels();
    }

    public void LeftScroll(){
        if(isScrolling) return;
        CurrentLevel++;
        isScrolling = true;
        // The release fires 0.1 s after the ScrollTime tweens end.
        MonoSinglton<TimerManager>.Instance.ApplyTimer(ScrollTime + 0.1f, ()=>{onScrollEnd(true);}, autoDestroy:true);

        foreach(var item in LevelItems){
            item.MoveLeft(ScrollTime);
            item.SetLevel(item.LevelID,CurrentLevel);
        }
    }

    public void RightScoll(){
        if(isScrolling) return;
        // Scrolling right stops at level 1.
        if(CurrentLevel<=1) return;
        CurrentLevel--;
        isScrolling = true;
        MonoSinglton<TimerManager>.Instance.ApplyTimer(ScrollTime + 0.1f, ()=>{onScrollEnd(false);}, autoDestroy:true);

        foreach(var item in LevelItems){
            item.MoveRight(ScrollTime);
            item.SetLevel(item.LevelID,CurrentLevel);
        }
    }

    private void onScrollEnd(bool left)
    {
        isScrolling = false;
        if(left){
            // Only a left scroll changes the list. The new item goes one step to the right of the
            // last item and gets the next level ID, so the strip never runs out on the right.
            LevelItem lastItem = LevelItems[LevelItems.Count-1];
            LevelItem item = CreateLevelItem();
            item.lvIconImage.transform.SetParent(maskTransform);
            item.lvIconImage.rectTransform.localScale = Vector3.one;
            item.lvIconImage.rectTransform.anchoredPosition3D = lastItem.lvIconImage.rectTransform.anchoredPosition3D + new Vector3(100,0,0);
            item.lvIconImage.gameObject.SetActive(true);
            item.SetLevel(lastItem.LevelID+1,CurrentLevel);
            LevelItems.Add(item);
            var headItem = LevelItems[0];
            // At most one head item is dropped per scroll, and only once it is 5 or more levels
            // behind. For example, at CurrentLevel 12 the head with level 7 is removed.
            if(headItem.LevelID <= CurrentLevel - 5){
                LevelItems.RemoveAt(0);
                GameObject.Destroy(headItem.lvIconImage.gameObject);
            }
        }
    }

    public void InitLevels(){
        var curLevel = MonoSinglton<GameManager>.Instance.GetCurrentSceneLevel().LevelID;
        CurrentLevel = curLevel;
        int levelStart = curLevel;
        // The window starts up to 5 levels before the current one, offset so the current level
        // sits at x = 0. For example, at curLevel 8, levelStart is 3, startPos is -500, and levels
        // 3 to 12 span -500 to 400. At curLevel 3, levelStart is 1 and startPos is -200.
        var startPos = new Vector3(-100, 0,0);
        if(curLevel <= 1){
            startPos = new Vector3(0, 0,0);
        }
        else if(curLevel>5){
            levelStart = curLevel - 5;
            startPos = new Vector3(-100*(curLevel - levelStart),0,0);
        }else{
            levelStart = 1;
            startPos = new Vector3(-100*(curLevel - levelStart),0,0);
        }
        // Always creates exactly ten items, whatever the start level.
        for(int lv = levelStart; lv < levelStart + 10; ++lv){
            LevelItem item = CreateLevelItem();
            item.lvIconImage.transform.SetParent(maskTransform);
            item.lvIconImage.rectTransform.localScale = Vector3.one;
            item.lvIconImage.rectTransform.anchoredPosition3D = startPos + new Vector3((lv-levelStart)*100,0,0);
            item.lvIconImage.gameObject.SetActive(true);
            item.SetLevel(lv,CurrentLevel);
            LevelItems.Add(item);
        }
    }

    public void RefreshLevelInfo(){
        foreach(var item in LevelItems){
            item.SetLevel(item.LevelID, CurrentLevel);
        }
    }

    private LevelItem CreateLevelItem(){
        LevelItem item = new LevelItem();
        // Instantiated without a parent, so callers must parent it to maskTransform and reset its
        // scale and position.
        var go = GameObject.Instantiate(LevelItemTemp);
        item.lvIconImage = go.GetComponent<Image>();
        item.lvText = go.GetComponentInChildren<Text>();
        item.challengeBossButton = go.GetComponentInChildren<Button>();
        return item;
    }

    /// <summary>
    /// Returns the first item whose boss button is currently active, or null if none is active.
    /// </summary>
    public LevelItem GetBossLevelItem(){
        foreach(var item in LevelItems){
            if(item.challengeBossButton.gameObject.activeSelf){
                return item;
            }
        }
        return null;
    }

    void Update()
    {
        // Keyboard keys G and H trigger the same scrolls as the buttons.
        if(Input.GetKeyDown(KeyCode.G)){
            LeftScroll();
        }
        if(Input.GetKeyDown(KeyCode.H)){
            RightScoll();
        }
    }
}
