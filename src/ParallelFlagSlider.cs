/*
 * Makes a slider that marks one line as a member of a parallel group, identified by a shared key
 * string and handle colour. While a flag is pressed, every change makes its line merge the flag.
 * The pressed flag also copies its value to all other flags of its group, so matching marks move
 * together. Pressing also lets the chosen figure check parallel lines and clears the cross-line
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ParallelFlagSlider : Slider {

	public string ParallelGroup { get; set; }
	public GameObject Line { get; set; }

	protected override void Start()
	{
		base.onValueChanged.AddListener(OnSliderChange);
	}

	void OnSliderChange(float t)
	{
		// Changes outside a press, such as values set in code, are ignored.
		if(UsualPanelUse.Instance.SelectParallelLineFlag ==null)
		{
			return;
		}
		GameObject SelectFlag = UsualPanelUse.Instance.SelectParallelLineFlag;
		string selectGroup = SelectFlag.GetComponent<ParallelFlagSlider>().ParallelGroup;

		Line.GetComponent<LineUse>().MergeFlag(gameObject);

		// Flags moved by the pressed one still merge on their own line but stop here, so copying
		// values does not loop.
		if (gameObject != SelectFlag)
		{
			return;
		}
		ParallelFlagSlider[] parallelFlagSlider = UsualPanelUse.Instance.gameObject.GetComponentsInChildren<ParallelFlagSlider>();
		foreach (var item in parallelFlagSlider)
		{
			if (item.ParallelGroup == selectGroup)
			{
				if (item.gameObject != SelectFlag)
				{
					item.value = t;
				}
			}
		}
	}

	//set
	public void SetGroup(GameObject flag)
	{
		// Joins another flag's group by taking its key and the colour of its first Image.
		ParallelGroup = flag.GetComponent<ParallelFlagSlider>().ParallelGroup;
		GetComponentInChildren<Image>().color = flag.GetComponentInChildren<Image>().color;
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		AudioManager.Instance.Play(DefineModel.AudioType.选择一个图形);
		// The pressed flag stays marked until OnPointerUp clears it, and only marked flags
		// propagate value changes.
		UsualPanelUse.Instance.SelectParallelLineFlag = gameObject;
		if (UsualPanelUse.Instance.ChooseGraph)
		{
			UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().CheckParallelLines(gameObject);
		}
		UsualPanelUse.Instance.ParallelAttribute.Clear();
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		UsualPanelUse.Instance.SelectParallelLineFlag = null;
	}

	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
		
	}

	public override void OnInitializePotentialDrag(PointerEventData eventData)
	{
		base.OnInitializePotentialDrag(eventData);
	}
}
