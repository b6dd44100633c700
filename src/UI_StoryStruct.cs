/*
 * Draws the current story as a scrollable tree of step nodes. InitStruct loads the story matching
 * the player's storyId and creates one node per StoryData from a template. CollectAllNode then
 * links each node to the steps whose options unlock it. Next, nodes are placed beside their first
 * parent, lines are drawn only into collected steps, the map is sized and the view scrolls to the
 * current step. ClearStruct destroys the nodes and lines on close, and LateUpdate keeps the line
 * panel aligned with the scrolling map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StoryStruct : UIBase
{
    public Color SelAColor;
    public Color SelBColor;
    [Header("故事模版")]
    public GameObject storyTemp;
    /// <summary>
    /// Number of children placed so far under each parent id; it drives the horizontal spread
    /// during layout and is cleared on each InitStruct.
    /// </summary>
    Dictionary<int, int> childNodesCount = new Dictionary<int, int>();
    public Vector2 SizeOffset = new Vector2(300, 150);
    public Vector2 CellSize = new Vector2(400, 150);
    private StoryDictionary storyDictionary;

    public RectTransform structMap;
    public RectTransform ViewPort;
    public ScrollRect scrollRect;
    
    public Dictionary<int, StoryNode> nodes;
    /// <summary>
    /// Bounds of placed nodes. They start at 0, so left and bottom never rise above 0, and right
    /// and top never fall below it.
    /// </summary>
    private float left;
    private float bottom;
    private float right;
    private float top;
    public Button backButton;
    public RectTransform linePanel;
    public Image lineTemp;
    public Image EndLineTemp;
    public int GetChildNodeCount(int nodeID)
    {
        if (childNodesCount.ContainsKey(nodeID))
        {
            return childNodesCount[nodeID];
        }
        return 0;
    }

    public void AppendChildNodeCount(int nodeID)
    {
        if (!childNodesCount.ContainsKey(nodeID))
        {
            childNodesCount.Add(nodeID, 1);
        }
        else
        {
            childNodesCount[nodeID] += 1;
        }
    }
    void Back()
    {
        MonoSinglton<UIMgr>.Instance.CloseUI(Identity, false);
    }

    private void Start()
    {
        storyTemp.SetActive(false);
        lineTemp.gameObject.SetActive(false);
        EndLineTemp.gameObject.SetActive(false);
        backButton.onClick.AddListener(Back);
    }

    void ClearStruct()
    {
        for (int i = 0; i < structMap.childCount; i++)
        {   
            structMap.GetChild(i).gameObject.SetActive(false);
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // the loop and index i reaches every child. SetActive(false) hides each child at once.
            Destroy(structMap.GetChild(i).gameObject);
        }

        for (int i = 0; i < linePanel.childCount; i++)
        {
            linePanel.GetChild(i).gameObject.SetActive(false);
            Destroy(linePanel.GetChild(i).gameObject);
        }
        structMap.sizeDelta = new Vector2(MonoSinglton<UIMgr>.Instance.canvasWidth, MonoSinglton<UIMgr>.Instance.canvasHeigth);
        left = 0;
        right = 0;
        top = 0;
        bottom = 0;
    }

    /// <summary>
    /// 获取当前剧情数据
    /// </summary>
    /// <returns></returns>
    StoryDictionary LoadStoryData(int story_id)
    {
        StoryDictionary[] stories = Resources.LoadAll<StoryDictionary>("Config/Story");
        foreach (var story in stories)
        {
            if (story.StoryId == story_id)
            {
                return story;
            }
        }
        // Null when no asset has that StoryId.
        return null;
    }

    void InitStruct()
    {
        storyDictionary = LoadStoryData(MonoSinglton<GameManager>.Instance.GetPlayerData().storyId);
        nodes = new Dictionary<int, StoryNode>();
        childNodesCount.Clear();
        Debug.Log("count = " + storyDictionary.StoryDatas.Count);
        for (int i = 0; i < storyDictionary.StoryDatas.Count; i++)
        {
            StoryNode node = new StoryNode();
            var go = Instantiate(storyTemp, structMap);
            node.rect = go.GetComponent<RectTransform>();
            // A title stays hidden as "????" unless the step's reward was collected or it is the
            // current step.
            string storyTitle = "????";
            string rewardStr = string.Format("{0}_{1}", storyDictionary.StoryId, storyDictionary.StoryDatas[i].stepId);
            if (MonoSinglton<GameManager>.Instance.GetPlayerData().collectStoryReward.Contains(rewardStr) || MonoSinglton<GameManager>.Instance.GetPlayerData().stepId == storyDictionary.StoryDatas[i].stepId)
            {
                storyTitle = storyDictionary.StoryDatas[i].Title;
            }
            node.rect.GetComponentInChildren<Text>().text = storyTitle;
            node.rewardStr = rewardStr;
            // 节点信息
            
            node.nodeID = storyDictionary.StoryDatas[i].stepId;
            node.rect.name = node.nodeID.ToString();
            // Every node starts at SizeOffset; nodes with no parent stay there.
            node.rect.anchoredPosition = SizeOffset;
            node.rect.gameObject.SetActive(true);
            node.nodeTitle = storyDictionary.StoryDatas[i].Title;
            if (node.nodeID == MonoSinglton<GameManager>.Instance.GetPlayerData().stepId)
            {
                Debug.LogFormat("cur step id = {0}", MonoSinglton<GameManager>.Instance.GetPlayerData().stepId);
                node.rect.Find("Current").gameObject.SetActive(true);
            }
            nodes.Add(node.nodeID, node);
        }
        CollectAllNode();
        // Layout relies on step ids running from 1 to Count and on parents having lower ids,
        // because a parent's position is read as it stands. With the defaults, a parent at
        // (300,150) puts its first child at (300,300) and its second at (700,300).
        for (int i = 1; i <= nodes.Count; i++)
        {
            if (nodes[i].fatherNodes.Count > 0)
            {
                nodes[i].rect.anchoredPosition = nodes[i].fatherNodes[0].rect.anchoredPosition + new Vector2(GetChildNodeCount(nodes[i].fatherNodes[0].nodeID) * CellSize.x, CellSize.y);

                if (nodes[i].rect.anchoredPosition.x < left)
                {
                    left = nodes[i].rect.anchoredPosition.x;
                }

                if (nodes[i].rect.anchoredPosition.y < bottom)
                {
                    bottom = nodes[i].rect.anchoredPosition.y;
                }

                if (nodes[i].rect.anchoredPosition.x > right)
                {
                    right = nodes[i].rect.anchoredPosition.x;
                }

                if (nodes[i].rect.anchoredPosition.y > top)
                {
                    top = nodes[i].rect.anchoredPosition.y;
                }

                AppendChildNodeCount(nodes[i].fatherNodes[0].nodeID);
            }

        }

        // Lines go only into nodes whose reward is collected: one per parent, colored by option (0
        // is A). With several parents, the first line shifts by -10 and the rest by +10.
        for (int i = 1; i <= nodes.Count; i++)
        {
            if (MonoSinglton<GameManager>.Instance.GetPlayerData().collectStoryReward.Contains(nodes[i].rewardStr))
            {
                int j = 0;
                int offset = 0;
                if (nodes[i].fatherNodes.Count > 1)
                {
                    offset = 10;
                }
                foreach (var fartherNode in nodes[i].fatherNodes)
                {
                    DrawLine(fartherNode.rect.anchoredPosition, nodes[i].rect.anchoredPosition, nodes[i].fatherSels[j] == 0? SelAColor: SelBColor, j == 0? -offset: offset);
                    j++;
                }
                // End marker for a node with an ending option; it is skipped when the title
                // contains the marker text.
                if (nodes[i].hasEnd && !nodes[i].nodeTitle.Contains("结局"))
                {
                    DrawEndLine(nodes[i].rect.anchoredPosition, nodes[i].endSel == 0 ? SelAColor : SelBColor);
                }
            }
        }
        // Example: right 700, left 0, top 300 and bottom 0 give a map of (1000, 450) with the
        // default offset.
        structMap.sizeDelta = new Vector2(right - left, top - bottom) + SizeOffset;

        // 定位当前节点
        StoryNode cur = nodes[MonoSinglton<GameManager>.Instance.GetPlayerData().stepId];
        // A node at (700,300) in a (1000,450) map gives (0.8, 0.667). The lookup requires the
        // current stepId to exist in this story.
        scrollRect.normalizedPosition = new Vector2((cur.rect.anchoredPosition.x + 100) / structMap.sizeDelta.x, (cur.rect.anchoredPosition.y) / structMap.sizeDelta.y);
        // 线条面板处理
        linePanel.position = structMap.position;
        linePanel.sizeDelta = structMap.sizeDelta;
    }

    public override void OnView()
    {
        base.OnView();
        MonoSinglton<GameManager>.Instance.PauseBattle();
        InitStruct();
    }

    public override void OnDisview()
    {
        base.OnDisview();
        ClearStruct();
        MonoSinglton<GameManager>.Instance.ResumeBattle();
    }

    public class StoryNode
    {
        public string rewardStr;
        public int nodeID;
        public RectTransform rect;
        /// <summary>
        /// Which option of each parent unlocks this node, 0 for A and 1 for B, index-aligned with
        /// fatherNodes.
        /// </summary>
        public List<int> fatherSels = new List<int>();
        public List<StoryNode> fatherNodes = new List<StoryNode>(); // 相较于父节点叠加偏移
        public string nodeTitle;
        public bool hasEnd; // 是否是一个终止节点
        /// <summary>
        /// Ending option: 0 or 1, with A chosen if both end, and -1 when neither ends.
        /// </summary>
        public int endSel = -1;
    }

    /// <summary>
    /// 收集所有节点的父节点并且创建出节点结构
    /// </summary>
    private void CollectAllNode()
    {
        
        // Each node scans every step for options that unlock it. A step whose two options both
        // unlock the node adds it as a parent twice.
        for (int i = 1; i <= storyDictionary.StoryDatas.Count; i++)
        {
            StoryNode node = nodes[i];
            for (int j = 0; j < storyDictionary.StoryDatas.Count; j++)
            {
                var curData = storyDictionary.StoryDatas[j];
                if (curData.SelA.unLockId == node.nodeID)
                {
                    node.fatherSels.Add(0);
                    node.fatherNodes.Add(nodes[curData.stepId]);
                }
                if (curData.SelB.unLockId == node.nodeID)
                {
                    node.fatherSels.Add(1);
                    node.fatherNodes.Add(nodes[curData.stepId]);
                }
            }
            // StoryDatas[i - 1] is taken as step i, matching the 1-based ids.
            var thisData = storyDictionary.StoryDatas[i - 1];
            if (thisData.SelA.storyEnd)
            {
                node.hasEnd = true;
                node.endSel = 0;
            }
            else if (thisData.SelB.storyEnd)
            {
                node.hasEnd = true;
                node.endSel = 1;
            }
        }
    }

    /// <summary>
    /// Every frame the line panel follows the map, so the lines scroll with the nodes.
    /// </summary>
    private void LateUpdate()
    {
        // 线条面板处理
        linePanel.position = structMap.position;
        linePanel.sizeDelta = structMap.sizeDelta;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Stretches a copy of the line template between two points. Its right axis points from end to
    /// start, it is centered on the midpoint, pushed along its up axis by offset, and its width is
    /// the distance. For example, (0,0) to (0,150) gives a 150-wide line centered at (0,75).
    /// </summary>
    public void DrawLine(Vector2 sPoint, Vector2 ePoint, Color color, float offset)
    {
        var go = Instantiate(lineTemp.gameObject,linePanel);
        var img = go.GetComponent<Image>();
        img.color = color;
        img.gameObject.SetActive(true);
        img.transform.right = (sPoint - ePoint).normalized;
        img.rectTransform.anchoredPosition = 0.5f * (sPoint + ePoint);
        img.rectTransform.anchoredPosition3D += img.transform.up* offset;
        img.rectTransform.sizeDelta = new Vector2(Vector2.Distance(sPoint, ePoint),
            img.rectTransform.sizeDelta.y);
    }

    public void DrawEndLine(Vector2 point, Color color)
    {
        var go = Instantiate(EndLineTemp.gameObject, linePanel);
        var img = go.GetComponent<Image>();
        img.color = color;
        img.rectTransform.anchoredPosition = point;
        img.gameObject.SetActive(true);
    }
}
