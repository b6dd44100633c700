/*
 * Holds one story chain as a list of steps, each with a title, text, a reward and two choices.
 * Each choice carries an end flag, the step id it unlocks, button text and an ending text.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class StoryDictionary : ScriptableObject {
	
	[Header("故事链Id")]
	public int StoryId;

	[Header("故事内容")]
	public List<StoryData> StoryDatas;    //总数据

	[System.Serializable]
	public class StoryData
	{
		[Header("故事Id")]
		public int stepId;      //id

		[Header("标题")]
		public string Title;     //标题

		/// <summary>
		/// Per the header, reward id 1 means ingots and 2 means insight.
		/// </summary>
		[Header("奖励Id: 1: 元宝  2: 悟性")]
		public int rewardId;    //monneyId

		[Header("奖励数量")]
	    public int rewardNum;   //奖励数量

		[Header("故事内容")]
		public string StoryText;    //故事内容

		[Header("A选项")]
		public SelectBody SelA;

		[Header("B选项")]
		public SelectBody SelB;
	}

	[System.Serializable]
	public class SelectBody
	{
		[Header("故事是否结束")]
		public bool storyEnd;
		
		[Header("解锁的故事id")]
		public int unLockId;   //储存故事内容Id

		[Header("按钮文本")]
		public string btnText;   //按键文本

		[Header("故事结局")]
		public string storyResult;   //结尾
	}
}
