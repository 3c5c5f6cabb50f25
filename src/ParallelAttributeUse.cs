/*
 * Works on one figure's cross line. It finds the angles whose vertex lies on that line and lets
 * the user drag a copy of one angle's other arm along it. On release, it either groups the
 * matching angle at another crossing or marks two lines parallel with a pair of coloured slider
 * flags. CheckCrossLineAngle runs first to fill the angle list and the crossing map.
 * ClickInCrossAngle then picks an angle and builds the tip, DragPos moves and snaps it, and
 * DragEnd merges. ThreePointAngle finds or creates the angle on three points, and Clear drops the
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//平行属性
//放在Stage,每个图形一个

//组合成平行直线 保留此功能
//未保证当前图形平行角正确，请调整显示角的位置

public class ParallelAttributeUse : MonoBehaviour {

	private GameObject _crossParallelLine;
	private GameObject _crossAngle;
	/// <summary>
	/// Visual copy of the parallel line plus the chosen angle, moved by DragPos and destroyed by
	/// DragEnd.
	/// </summary>
	private GameObject _crossLineAngleTip;
	/// <summary>
	/// The line carrying the chosen angle's arm that is not on the cross line; the tip is built
	/// from it.
	/// </summary>
	private GameObject _parallelLine;
	/// <summary>
	/// Line the tip snapped to during the last DragPos call; a non-null value makes DragEnd merge.
	/// </summary>
	private GameObject _magneticLine;

	/// <summary>
	/// Angles of this figure whose vertex, Points[1], is one of the cross line's points.
	/// </summary>
	private List<AngleUse> _crossLineAngleList = new List<AngleUse>();
	/// <summary>
	/// Maps every other line of the figure that shares a point with the cross line to that shared
	/// point; if a line shares both points, the later point wins.
	/// </summary>
	private Dictionary<GameObject, GameObject> _crossLineDic = new Dictionary<GameObject, GameObject>();

	void Start () {
		
	}

	public bool CheckCrossLineAngle(GameObject crossLineObj)
	{
		//重复此线
		bool hasCrossAngle = false;
		// Choosing the same line again keeps the existing list, map and tip and reports success.
		if (_crossParallelLine == crossLineObj)
		{
			return true;
		}
		_crossLineAngleList.Clear();
		_crossLineDic.Clear();
		LineUse crossLine = crossLineObj.GetComponent<LineUse>();
		foreach (var item in GetComponentsInChildren<AngleUse>())
		{
			AngleUse angle = item.GetComponent<AngleUse>();
			//夹角点相同
			if (crossLine.Points.Contains(angle.Points[1]))
			{
				_crossLineAngleList.Add(angle);
			}
		}
		// The previous cross line is deselected and replaced only when the new one has angles;
		// otherwise the old reference stays, although the list and map are rebuilt for the new
		// line.
		if (_crossLineAngleList.Count>0)
		{
			hasCrossAngle = true;
			CrossLineClear();
			_crossParallelLine = crossLineObj;
		}
		foreach (var line in GetComponentsInChildren<LineUse>())
		{
			if (line != crossLine)
			{
				foreach (var point in crossLine.Points)
				{
					if (line.Points.Contains(point))
					{
						_crossLineDic[line.gameObject] = point.gameObject;
					}
				}
			}
		}
		return hasCrossAngle;
	}

	/// <summary>
	/// Only angles collected by CheckCrossLineAngle qualify. The tip is built once, so a later
	/// click on another angle changes _crossAngle but keeps the first tip.
	/// </summary>
	public bool ClickInCrossAngle(GameObject angle)
	{
		if (_crossLineAngleList.Contains(angle.GetComponent<AngleUse>()))
		{
			_crossAngle = angle;
			if (_crossLineAngleTip==null)
			{
				_crossLineAngleTip = CreateCrossAngleTip(angle);
			} 
			return true;
		}
		return false;
	}

	private GameObject CreateCrossAngleTip(GameObject angleObj)
	{
		AngleUse angle = angleObj.GetComponent<AngleUse>();
		LineUse crossLine = _crossParallelLine.GetComponent<LineUse>();
		// The arm whose end point is not on the cross line is the one to slide; for example, if
		// Points[0] lies on the cross line, the arm Points[2]–Points[1] is used.
		if (!crossLine.Points.Contains(angle.Points[0]))
		{
			_parallelLine = GetLine(angle.Points[0], angle.Points[1]);
		}else
		{
			_parallelLine = GetLine(angle.Points[2], angle.Points[1]);
		}

		// The tip copies the arm line's size, position and rotation, so it starts exactly over
		// that line.
		GameObject crossAngleTip = Instantiate(Resources.Load("CrossLineAngleTip"), 
			transform.parent.GetComponent<StageManager>().Line) as GameObject;
		RectTransform crossRecAngleTip = crossAngleTip.transform as RectTransform;
		Vector2 size = (_parallelLine.transform as RectTransform).sizeDelta;
		crossRecAngleTip.sizeDelta = size;
		crossAngleTip.transform.localPosition = _parallelLine.transform.localPosition;
		crossAngleTip.transform.localEulerAngles = _parallelLine.transform.localEulerAngles;

		// The angle copy is placed at the original angle's position expressed in the arm line's
		// local space. This keeps it in the same spot relative to the tip, which shares that
		// line's transform.
		Vector3 tipPos = _parallelLine.transform.worldToLocalMatrix.MultiplyPoint(angle.transform.position);
		GameObject tipAngle = Instantiate(angleObj,transform);
		tipAngle.transform.parent = crossAngleTip.transform;
		tipAngle.transform.localPosition = tipPos;
		tipAngle.transform.localScale = Vector3.one;
		// Removing AngleUse leaves the copy as a picture only, so scans for AngleUse never see it.
		Destroy(tipAngle.GetComponent<AngleUse>());
		return crossAngleTip;
	}

	private GameObject GetLine(Transform p1,Transform p2)
	{
		GameObject line = null;
		// Searches only the crossing map; the last line containing both points wins, and null
		// comes back when none does.
		foreach (var item in _crossLineDic)
		{
			LineUse crossChildLine = item.Key.GetComponent<LineUse>();
			if (crossChildLine.Points.Contains(p1)&&crossChildLine.Points.Contains(p2))
			{
				line = item.Key;
			}
		}
		return line;
	}

	/// <summary>
	/// Returns true when a tip exists, so the caller knows the drag was consumed here.
	/// </summary>
	public bool DragPos(Vector2 pos)
	{
		if (_crossParallelLine&&_crossLineAngleTip)
		{
			LineUse crossLine = _crossParallelLine.GetComponent<LineUse>();
			AngleUse angle = _crossAngle.GetComponent<AngleUse>();
			Vector2 angleCenterPos = (angle.Points[1] as RectTransform).anchoredPosition;
			// The pointer is reduced to the point ProjectivePoint returns for the cross line's two
			// ends. The tip is then offset from the arm line by the vector from the angle's vertex
			// to that point, so it slides along the cross line.
			Vector2 projPoint = UsualPanelUse.Instance.geometryAlgorithm.ProjectivePoint(crossLine.Points[0].localPosition,
			crossLine.Points[1].localPosition,
			pos);
			float lenth = Vector2.Distance(angleCenterPos, projPoint);
			Vector2 translate = projPoint - angleCenterPos;
			translate.Normalize();
			_crossLineAngleTip.transform.localPosition = (_parallelLine.transform as RectTransform).anchoredPosition + translate * lenth;

			//处理吸附
			foreach (var item in _crossLineDic)
			{
				Vector3 dotPos = item.Value.transform.localPosition;
				Vector3 tipDotPos = transform.worldToLocalMatrix.MultiplyPoint(_crossLineAngleTip.transform.GetChild(0).position);
				float disDot = Vector3.Distance(tipDotPos, dotPos);
				// Snapping compares the tip's first child, converted into this figure's space,
				// with each crossing point. Within 50 units the tip jumps so its offset equals the
				// distance from the vertex to that crossing.
				if (disDot<50)
				{
					//线位置
					float lenth_2 = Vector3.Distance(dotPos, angleCenterPos);
					Vector3 resultPos = (_parallelLine.transform as RectTransform).anchoredPosition + translate * lenth_2;
					_crossLineAngleTip.transform.localPosition = resultPos;

					LineUse parallelLine = _parallelLine.GetComponent<LineUse>();
					LineUse imagLine = item.Key.GetComponent<LineUse>();
					Vector2 v1 = parallelLine.Points[0].localPosition - parallelLine.Points[1].localPosition;
					Vector2 v2 = imagLine.Points[0].localPosition - imagLine.Points[1].localPosition;
					float angel = Vector2.Angle(v1, v2);
					// A line counts as parallel when its direction is within 1 degree of the arm
					// line's, either way round; for example, 179.5 degrees passes. A match breaks
					// the loop, while a crossing farther than 50 units resets any earlier value.
					if (Mathf.Abs(angel-180)<1||angel<1)
					{
						_magneticLine = item.Key;
						break;
					}
				}else
				{
					_magneticLine = null;
				}
			}
			return true;
		}
		return false;
	}

	public void DragEnd()
	{
		Destroy(_crossLineAngleTip);
		if (_magneticLine)
		{
			MergeLineOrAngle();
		}
	}

	/// <summary>
	/// Builds the corresponding angle at the snapped crossing. It takes the point on the cross line
	/// lying, from that crossing, in the direction of the chosen angle's cross-line arm. It also
	/// takes the point on the snapped line lying in the direction of the angle's other arm.
	/// </summary>
	private void MergeLineOrAngle()
	{
		//0.需要组合的信息
		LineUse crossLine = _crossParallelLine.GetComponent<LineUse>();
		AngleUse crossAngle = _crossAngle.GetComponent<AngleUse>();
		LineUse imageLine = _magneticLine.GetComponent<LineUse>();
		// Snapping back onto the arm line itself merges nothing.
		if (_parallelLine == _magneticLine)
		{
			return;
		}
		Vector2 angleV1 = Vector2.zero;
		Vector2 angleV2 = Vector2.zero;
		// angleV1 is the arm lying along the cross line and angleV2 the other arm, whichever end
		// of Points holds the cross-line point.
		if (crossLine.Points.Contains(crossAngle.Points[0]))
		{
			angleV1 = crossAngle.Points[0].transform.localPosition - crossAngle.Points[1].transform.localPosition;
			angleV2 = crossAngle.Points[2].transform.localPosition - crossAngle.Points[1].transform.localPosition;
		}else
		{
			angleV1 = crossAngle.Points[2].transform.localPosition - crossAngle.Points[1].transform.localPosition;
			angleV2 = crossAngle.Points[0].transform.localPosition - crossAngle.Points[1].transform.localPosition;
		}
		GameObject imgCrossPoint = _crossLineDic[_magneticLine];
		GameObject anglePoint_0 = null;
		GameObject anglePoint_1 = null;
		foreach (var item in crossLine.Points)
		{
			if(item!=imgCrossPoint.transform)
			{
				Vector2 vc = item.localPosition - imgCrossPoint.transform.localPosition;
				float val = Vector2.Angle(vc, angleV1);
				// Directions must agree within 1 degree, so a point on the opposite side of the
				// crossing is not taken.
				if (val<1)
				{
					anglePoint_0 = item.gameObject;
					break;
				}
			}
		}
		foreach (var item in imageLine.Points)
		{
			if (item != imgCrossPoint.transform)
			{
				Vector2 vc = item.localPosition  - imgCrossPoint.transform.localPosition;
				float val = Vector2.Angle(vc, angleV2);
				if (val < 1)
				{
					anglePoint_1 = item.gameObject;
					break;
				}
			}
		}
		// If no point lies in one of the required directions, nothing is merged.
		if (anglePoint_0&&anglePoint_1)
		{
			//平行线
			if (_parallelLine.GetComponent<LineUse>().IsParallelLine(_magneticLine))
			{
				//同样角（配合角）
				GameObject angleObj =  ThreePointAngle(anglePoint_0, imgCrossPoint, anglePoint_1);
				AngleUse angle =angleObj.GetComponent<AngleUse>();
				angle.SetSameGroup(_crossAngle);
			} else
			{
				// Otherwise the flags are added only when the corresponding angle already exists
				// and is in the same group as the chosen angle, or is of type Other.
				if (ExitAngle(anglePoint_0, imgCrossPoint, anglePoint_1))
				{
					//是否相同，是则连线
					GameObject angleObj = ThreePointAngle(anglePoint_0, imgCrossPoint, anglePoint_1);
					AngleUse angle = angleObj.GetComponent<AngleUse>();
					if(angle.IsSameGroup(_crossAngle) || angle.MyType == AngleUse.AngleType.Other)
					{
						CreateParallelLine(_parallelLine, _magneticLine);
					}
				} 
			}
		}
	}

	private void CreateParallelLine(GameObject line1,GameObject line2)
	{
		// The flags live under the stage's parallel layer (in this panel), each naming its line.
		ParallelFlagSlider[] line1Items = System.Array.FindAll(GetComponentsInChildren<ParallelFlagSlider>(), f => f.Line == line1);
		ParallelFlagSlider[] line2Items = System.Array.FindAll(GetComponentsInChildren<ParallelFlagSlider>(), f => f.Line == line2);
		// A new pair's flags start at the slider midpoint; with existing flags the value goes 0.03
		// past the first one with room before the next (past the last one if none has), and where
		// both lines have flags, that room must be free on the second line too.
		float val = 0.5f;
		float def = 0.03f;
		if (line1Items.Length==0&& line2Items.Length==0 )
		{
			val = 0.5f;
		}else
		{
			if (line1Items.Length == 0)
			{
				for (int i = 0; i < line2Items.Length; i++)
				{
					val = (line2Items[i].value + def);
					if (i < line2Items.Length - 1 && line2Items[i + 1].value - def > val)
					{
						break;
					}
				}
			}else if (line2Items.Length == 0)
			{
				for (int i = 0; i < line1Items.Length; i++)
				{
					val = (line1Items[i].value + def);
					// Example: line1 flags at 0.5 then 0.52 give val 0.53 at i=0, but 0.52−0.03 is
					// not above it, so i=1 gives 0.55. The flags are read in hierarchy order, not
					// sorted by value.
					if (i < line1Items.Length - 1 && line1Items[i + 1].value - def > val)
					{
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < line1Items.Length; i++)
				{
					val = (line1Items[i].value + def);
					if (i < line1Items.Length - 1 && line1Items[i + 1].value - def > val)
					{
						// When both lines have flags, a gap on line1 is rejected if val falls
						// within 0.03 of any line2 flag. If every gap is rejected, val ends 0.03
						// past line1's last flag.
						bool isaddSlider = true;
						for (int j = 0; j < line2Items.Length; j++)
						{
							if(val > line2Items[j].value - def && val < line2Items[j].value + def)
							{
								isaddSlider = false;
								break;
							}
						}
						if (isaddSlider)
						{
							break;
						}
					}
				}
			}
		}
		
		// Both new flags share this key and one random opaque colour, which is how their slider
		// handles show they belong together.
		string parallelKey = "parallelFlag" + Time.time.ToString();
		Color color = new Color(Random.Range(0, 254.0f) / 255, Random.Range(0, 254.0f) / 255, Random.Range(0, 254.0f) / 255,1);

		CreateParalleFlag(line1, parallelKey, val, color);
		CreateParalleFlag(line2, parallelKey, val, color);

		//创新线段后，通过角检测能否新的平行角和平行线
		foreach (var graphUse in transform.GetComponentsInChildren<GraphUse>())
		{
			// Each figure rescans its parallel lines, since the new pair may imply further
			// parallel angles and lines.
			graphUse.GetGraphAllParallelLines();
		}

	}

	//生成的Slider
	private GameObject CreateParalleFlag(GameObject go,string group,float sliderValue,Color c)
	{
		//生成
		RectTransform lineRectTransform = go.transform as RectTransform;
		GameObject oriSlider = Instantiate(Resources.Load("pxxflag"), go.transform) as GameObject;
		RectTransform sliderRectTransform = oriSlider.transform as RectTransform;
		sliderRectTransform.localPosition = Vector3.zero;
		//设置大小
		sliderRectTransform.sizeDelta = new Vector2(lineRectTransform.sizeDelta.y, sliderRectTransform.sizeDelta.y);
		//设置Handle的颜色，通过颜色判断是否同一个平行组
		sliderRectTransform.GetComponentInChildren<Image>().color = c;

		ParallelFlagSlider flagSlider = sliderRectTransform.GetComponent<ParallelFlagSlider>();
		//修改到PxxFlag上
		flagSlider.value = sliderValue;
		flagSlider.ParallelGroup = group;
		flagSlider.Line = go;
		// Setting parent keeps the world position, so the flag stays over its line after moving to
		// the stage's parallel container.
		sliderRectTransform.parent = UsualPanelUse.Instance.transform.parent.GetComponent<StageManager>().ParallelLines;

		return oriSlider;
	}

	/// <summary>
	/// Reports whether any angle under the panel has its vertex at p2 and arms within 1 degree of
	/// p2→p1 and p2→p3, in either order.
	/// </summary>
	private bool ExitAngle(GameObject p1, GameObject p2, GameObject p3)
	{
		Vector2 v1 = p1.transform.localPosition - p2.transform.localPosition;
		Vector2 v2 = p3.transform.localPosition - p2.transform.localPosition;

		AngleUse[] angles = UsualPanelUse.Instance.transform.GetComponentsInChildren<AngleUse>();

		foreach (var item in angles)
		{
			Vector2 v_1 = item.Points[0].localPosition - item.Points[1].localPosition;
			Vector2 v_2 = item.Points[2].localPosition - item.Points[1].localPosition;
			if ((Vector2.Angle(v1, v_1) < 1 && Vector2.Angle(v2, v_2) < 1)||(Vector2.Angle(v2, v_1) < 1 && Vector2.Angle(v1, v_2) < 1))
			{
				if (item.Points[1].gameObject == p2)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Applies the same arm and vertex test as ExitAngle, but to the one given angle.
	/// </summary>
	public bool IsSameAngle(GameObject angle,GameObject p1, GameObject p2, GameObject p3)
	{
		Vector2 v1 = p1.transform.localPosition - p2.transform.localPosition;
		Vector2 v2 = p3.transform.localPosition - p2.transform.localPosition;

		AngleUse angleUse = angle.GetComponent<AngleUse>();

		Vector2 v_1 = angleUse.Points[0].localPosition - angleUse.Points[1].localPosition;
		Vector2 v_2 = angleUse.Points[2].localPosition - angleUse.Points[1].localPosition;
		if ((Vector2.Angle(v1, v_1) < 1 && Vector2.Angle(v2, v_2) < 1) || (Vector2.Angle(v2, v_1) < 1 && Vector2.Angle(v1, v_2) < 1))
		{
			if (angleUse.Points[1].gameObject == p2)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns an existing angle that passes the ExitAngle test, or else creates and registers a
	/// new one.
	/// </summary>
	public GameObject ThreePointAngle(GameObject p1, GameObject p2, GameObject p3)
	{
		Vector2 v1 = p1.transform.localPosition - p2.transform.localPosition;
		Vector2 v2 = p3.transform.localPosition - p2.transform.localPosition;

		AngleUse[] angles = UsualPanelUse.Instance.transform.GetComponentsInChildren<AngleUse>();

		foreach (var item in angles)
		{
			Vector2 v_1 = item.Points[0].localPosition - item.Points[1].localPosition;
			Vector2 v_2 = item.Points[2].localPosition - item.Points[1].localPosition;
			if (Vector2.Angle(v1, v_1) < 1 && Vector2.Angle(v2, v_2) < 1 || Vector2.Angle(v2, v_1) < 1 && Vector2.Angle(v1, v_2) < 1)
			{
				if (item.Points[1].gameObject == p2)
				{
					return item.gameObject;
				}
			}
		}

		float angle = 0;
		float minAngle = 0;
		float maxAngle = 0;
		// Arm headings are shifted by 90 degrees into 0 to 360. For example, v1=(1,0) becomes 270
		// and v2=(1,1) becomes 315, giving angle 45, min 270 and max 315. When the gap exceeds
		// 180, angle becomes its complement and min holds the larger heading.
		float angle_v1 = Mathf.Atan2(v1.y, v1.x) * Mathf.Rad2Deg;
		angle_v1 -= 90;
		if (angle_v1 < 0)
		{
			angle_v1 = angle_v1 + 360;
		}
		float angle_v2 = Mathf.Atan2(v2.y, v2.x) * Mathf.Rad2Deg;
		angle_v2 -= 90;
		if (angle_v2 < 0)
		{
			angle_v2 = angle_v2 + 360;
		}

		angle = Mathf.Abs(angle_v1 - angle_v2);
		if (angle > 180)
		{
			angle = 360 - angle;
			minAngle = angle_v2;
			maxAngle = angle_v1;
			if (angle_v1 > angle_v2)
			{
				minAngle = angle_v1;
				maxAngle = angle_v2;
			}
		}
		else
		{
			minAngle = angle_v1;
			maxAngle = angle_v2;
			if (angle_v1 > angle_v2)
			{
				minAngle = angle_v2;
				maxAngle = angle_v1;
			}
		}
		bool rightAngle = false;
		// Arms within 1 degree of perpendicular use the right-angle prefab and are rotated by min
		// plus 180 without a fill.
		if (Mathf.Abs(Vector2.Angle(v1, v2) - 90) < 1)
		{
			rightAngle = true;
		}

		string angleName = rightAngle ? "RightAngle" : "Angle";

		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(angleName),
			transform.parent.GetComponent<StageManager>().Angle);

		RectTransform goTransform = go.transform as RectTransform;

		if (rightAngle)
		{
			go.transform.localPosition = p2.transform.localPosition;
			go.transform.localEulerAngles = new Vector3(0, 0, Mathf.Abs(minAngle + 180));
		}else
		{
			go.transform.localPosition = p2.transform.localPosition;
			go.transform.localScale = Vector3.one;
			go.transform.localEulerAngles = new Vector3(0, 0, maxAngle + 180);
			Image img = go.GetComponent<Image>();
			float fill = angle / 360;
			img.fillAmount = fill;

			// Unity reads back localEulerAngles in 0 to 360, so in the 45-degree example z is 135
			// and midAngle is 202.5. Subtracting 12 units along 202.5 degrees moves the arc about
			// (11.1, 4.6), toward the bisector of the arms.
			float midAngle = goTransform.localEulerAngles.z + 90 - angle * 0.5f;
			if (midAngle > 360)
			{
				midAngle -= 360;
			}
			float offsetX = 12 * Mathf.Cos(midAngle * Mathf.Deg2Rad);
			float offsetY = 12 * Mathf.Sin(midAngle * Mathf.Deg2Rad);
			Vector2 v = goTransform.anchoredPosition;
			v.x -= offsetX;
			v.y -= offsetY;

			goTransform.anchoredPosition = v;
		}
		

		AngleUse use = goTransform.GetComponent<AngleUse>();
		// The vertex is always stored at Points[1], the slot the other checks here read as the
		// vertex.
		use.Points.Add(p1.transform);
		use.Points.Add(p2.transform);
		use.Points.Add(p3.transform);
		go.name = "angle_" + p1.name + p2.name + p3.name;

		AngleUse[] angleUses = new AngleUse[1];
		angleUses[0] = use;

		GraphUse[] graphUses = UsualPanelUse.Instance.transform.GetComponentsInChildren<GraphUse>();
		foreach (var item in graphUses)
		{
			item.CheckGraphAngle(angleUses);
		}

		return go;
	}

	//清除交叉线
	private void CrossLineClear()
	{
		// Deselects the previous cross line so only one is highlighted.
		if (_crossParallelLine)
		{
			_crossParallelLine.GetComponent<LineUse>().NoChoose();
			_crossParallelLine = null;
		}
	}

	public void Clear()
	{
		CrossLineClear();
		_magneticLine = null;
		_crossAngle = null;
		_crossLineAngleList.Clear();
		_crossLineDic.Clear();
		_parallelLine = null;
	}
}
