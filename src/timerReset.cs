/*
 * Shows a countdown, rewritten every frame, to 12 hours after the stored time when this object or
 * an ancestor is named "DailyQuest", otherwise to 24 hours after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class  timerReset : MonoBehaviour
{
	public Text txt;
	public ScriptFieldPlayerPreferenceDateTime t;
	public bool dailyQuests;
	void Awake()
	{
		Transform tr = transform;
		while(tr !=null)
		{
			dailyQuests |= tr.gameObject.name == "DailyQuest";
			tr = tr.parent;
		}
	}
	void LateUpdate()
	{
		if(txt == null) txt = GetComponent<Text>();
		PlayerPreferenceDateTime ppdt = t.f;
		// With no stored value, the countdown runs from today's midnight.
		DateTime DT = (ppdt != null ? ppdt.val : DateTime.Today) ;
		txt.text = Utils.ToTimeHHMMSS((float)(DT.AddMinutes(dailyQuests?720:1440) - DateTime.Now).TotalSeconds );
		txt.resizeTextForBestFit = false;
		txt.fontSize = 22;
	}
}
