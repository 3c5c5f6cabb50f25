/*
 * Acts as a clickable mark on a slider whose parent also carries ParallelLinesUse. A hidden mark
 * is transparent and ignores pointer hits until Active shows it. Clicking with no figure chosen
 * makes the mark the slider's handle; with a figure chosen, the figure checks parallel lines.
 * Either way the line is chosen and a click sound plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParallelFlagUse : MonoBehaviour {

	public bool Hide;
	public List<string> ParallelFlagList = new List<string>();
	private Slider slider;
	void Start () {
		slider = transform.parent.GetComponent<Slider>();
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(Click);   
		if (Hide)
		{
			SetColorAlpha(0);
		}
	}

	public void AddFlag(GameObject flag)
	{
		// Stores flag names, each name once.
		if (!ParallelFlagList.Contains(flag.name))
		{
			ParallelFlagList.Add(flag.name);
		}
	}

	//选择范围
	public bool CheckSelect(Vector3 pos)
	{
		// The bounds are exclusive; with localPosition.x 300, x from 200 to 400 selects, but
		// neither end does.
		if (pos.x > transform.localPosition.x - 100)
		{
			if (pos.x < transform.localPosition.x + 100)
			{
				return true;
			}
		}
		return false;
		
	}

	public void Click()
	{
		if (!UsualPanelUse.Instance.ChooseGraph)
		{
			RectTransform rect = transform.GetComponent<RectTransform>();
			// When the handle changes, it is detached before the value change is handed to
			// ParallelLinesUse, and this mark becomes the handle afterwards.
			if (slider.handleRect != rect)
			{
				slider.handleRect = null;
				transform.parent.GetComponent<ParallelLinesUse>().ChangeCurSliderValue(gameObject);
			}
			slider.handleRect = rect;
		}
		else
		{
			UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().CheckParallelLines(gameObject);
		}
		transform.parent.GetComponent<ParallelLinesUse>().ChooseLine();
		AudioManager.Instance.Play(AudioManager.Instance.LineClick);
	}

	void SetColorAlpha(float alpha)
	{
		Image img = GetComponent<Image>();
		Color c = img.color;
		c.a = alpha;
		img.color = c;
		if(alpha == 0)
		{
			// A transparent mark also stops receiving raycasts, so it cannot be clicked until
			// Active restores it.
			img.raycastTarget = false;
		}else
		{
			img.raycastTarget = true;
		}
	}

	public void Active()
	{
		Hide = false;
		SetColorAlpha(1);
	}

	public void Clear()
	{
		
	}
}
