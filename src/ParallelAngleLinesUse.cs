/*
 * Lets the user pick two angles from EventAngle and then reveals what the pair implies, either by
 * clicking the second angle or by dragging an enlarged copy of the first onto another angle of its
 * group. AddAngle records the picks. Drag moves the copy and hit-tests the group's angles, and
 * DragEnd passes the hit to CheckAngle. With two picks, CheckAngle either shows the hidden second
 * angle or links the group's lines as parallel, then Clear resets the picks and the button colour.
 * Click registers this object with UsualPanelUse and is expected to run before the angle picks
 * arrive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//角和线平行属性
//1.点击属性按钮，选择两条线或两个角，以及应该的变化
//2.解析

public class ParallelAngleLinesUse : MonoBehaviour {

	public List<GameObject> Lines;
	public List<GameObject> ParallelLines;
	//事件的线
	public List<GameObject> EventLines;
	//事件的角
	public List<GameObject> EventAngle;
	//角和线的分组
	public List<ParallelAngleLinesGroup> AngleLineGroups;
	//选择的角
	public List<GameObject> ChooseAngle = new List<GameObject>();

	/// <summary>
	/// Second angle of the pair, set by a click in AddAngle or by the drag hit-test; DragEnd only
	/// acts when it is set.
	/// </summary>
	private GameObject parallelAngle;
	/// <summary>
	/// Enlarged copy of the first chosen angle that follows the pointer; it exists only between the
	/// first pick and DragEnd or Clear.
	/// </summary>
	private GameObject dragParallelAngle;

	void Start () {
		
	}

	public void Click()
	{
		GetComponent<Image>().color = ColorModel.LINE_ACTIVE;
		UsualPanelUse.Instance.ParallelAngleLines = gameObject;
	}
	public void Active()
	{

	}

	/// <summary>
	/// The first valid pick spawns a copy at 1.5 times its scale under the same parent for
	/// dragging, and the second becomes parallelAngle. An angle outside EventAngle, or one already
	/// chosen, resets the whole selection.
	/// </summary>
	public void AddAngle(GameObject angle)
	{
		if (EventAngle.Contains(angle)&&!ChooseAngle.Contains(angle))
		{
			if (ChooseAngle.Count == 1)
			{
				parallelAngle = angle;
			}
			else
			{
				dragParallelAngle = Instantiate(angle, angle.transform.parent);
				dragParallelAngle.transform.localScale = Vector3.one * 1.5f;
			}
			ChooseAngle.Add(angle);
		}else
		{
			Clear();
		}
	}

	public void Drag(Vector3 point)
	{
		// Without a drag copy there is no drag in progress, so the hit-test below is skipped.
		if (dragParallelAngle)
		{
			dragParallelAngle.transform.localPosition = point;	
		}else
		{
			return;
		}
		// A miss clears only the angle it had hit, so a hit on any angle of the group stands.
		if (ChooseAngle[0].GetComponent<AngleUse>().MyType == AngleUse.AngleType.Other)
		{
			foreach (var item in AngleLineGroups)
			{
				if (item.Angle.Contains(ChooseAngle[0]))
				{
					foreach (var angle in item.Angle)
					{
						if (angle != ChooseAngle[0])
						{
							if (angle.GetComponent<AngleUse>().CheckPointInAngle(point))
							{
								parallelAngle = angle;
							}
							else if (parallelAngle == angle)
							{
								parallelAngle = null;
							}
						}
					}
				}
			}
		}
	}

	public void DragEnd()
	{
		if (dragParallelAngle)
		{
			Destroy(dragParallelAngle);
		}
		if (parallelAngle)
		{
			CheckAngle(parallelAngle);
		}
	}

	//点击角
	public void CheckAngle(GameObject angle)
	{
		if (EventAngle.Contains(angle))
		{
			// Only a first angle of type Other takes the second pick here. For other types nothing
			// is added, so the count check passes only when two angles were already chosen.
			if (ChooseAngle[0].GetComponent<AngleUse>().MyType == AngleUse.AngleType.Other)
			{
				ChooseAngle.Add(angle);
			}
			if (ChooseAngle.Count==2)
			{
				// A hidden second angle is revealed from the lines; a visible one instead makes
				// the group's lines show as parallel.
				if (angle.GetComponent<AngleUse>().Hide)
				{
					CheckLineToAngle();
				}else
				{
					CheckAngleToLine();
				}
				Clear();
			}
		}else
		{
			ChooseAngle.Clear();	
		}
	}

	public void CheckAngleToLine()
	{
		foreach (var item in AngleLineGroups)
		{
			if (item.Angle.Contains(ChooseAngle[0])&&item.Angle.Contains(ChooseAngle[1]))
			{
				// Lines are paired cyclically; with lines A, B, C the calls are A to B, B to C and
				// C to A, and a single line is paired with itself.
				for (int i = 0; i < item.Line.Count; i++) 
				{
					int next = i+1;
					if (next == item.Line.Count)
					{
						next = 0;
					}
					GameObject nextLine = item.Line[next];
					item.Line[i].GetComponent<ParallelLinesUse>().Active(nextLine);
				}
			}
		}
	}

	public void CheckLineToAngle()
	{
		foreach (var item in AngleLineGroups)
		{
			if (item.Angle.Contains(ChooseAngle[0]) && item.Angle.Contains(ChooseAngle[1]))
			{
				// Every group holding both chosen angles activates the second angle again, so
				// overlapping groups repeat the call.
				ChooseAngle[1].GetComponent<AngleUse>().Active();
			}
		}
	}

	public void Clear()
	{
		ChooseAngle.Clear();
		parallelAngle = null;
		if (dragParallelAngle)
		{
			Destroy(dragParallelAngle);
		}
		UsualPanelUse.Instance.ParallelAngleLines = null;
		GetComponent<Image>().color = ColorModel.LINE_DEFAULT;
	}

	public void OnDragStart()
	{
	}

	public void OnDrag()
	{
	}

	public void OnDragEnd()
	{
	}
}

[System.Serializable]
public class ParallelAngleLinesGroup
{
	public List<GameObject> Angle = new List<GameObject>();
	public List<GameObject> Line = new List<GameObject>();
}
