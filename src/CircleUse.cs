/*
 * Handles clicks on a ring-shaped UI image. A click is a hit when it lands in a band from 30 units
 * inside the ring's edge to 12 units outside it. A hit turns on the ring's highlight through the
 * material's "_ClickColor" value, swaps and enlarges the center point's sprite, and deselects
 * UsualPanelUse's chosen graph when that graph belongs to another object. Unless
 * StageDataManager's Age is 5, the first hit after Clear also sweeps two markers around the ring
 * in opposite directions, dropping particles as they go. Clear restores the sprite and highlight
 * and allows the next sweep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CircleUse : MonoBehaviour {
	public GameObject CenterPoint;

	private float _circleRadius = 0;
	private float _innerRadius = 30;  // 内圈
	private GameObject _Point1 = null;
	private GameObject _Point2 = null;
	private bool _bIsActive = false;

	private Sprite originCenterSprite= null;    //中心原始图片 resource
	private Sprite blinkCenterSprite = null;  //中心点闪动图片 resource

	List<GameObject> liziList = new List<GameObject>();
	void Start () {
		Image circleImage = GetComponent<Image>();
		circleImage.material.SetFloat("_ComponentWidth", GetComponent<RectTransform>().sizeDelta.x);

		// The markers' path sits 10 units inside the image edge, so a width of 200 gives a path
		// radius of 90.
		_circleRadius = GetComponent<RectTransform>().sizeDelta.x * 0.5f - 10;

		if(CenterPoint)
		{
			Image image = CenterPoint.GetComponent<Image>();
			originCenterSprite = image.sprite;
		}
		Clear();
	}

	public bool ClickCircle(Vector3 point)
	{
		bool isCorrect = false;
		//点与空心 圆心的距离
		float dis = Vector2.Distance (point, transform.localPosition);
		//以center为圆心的线段的距离
		float disLine = dis - GetComponent<RectTransform> ().sizeDelta.x * 0.5f;
		// With a width of 200 the edge is at 100. A click at distance 80 gives -20 and hits. A
		// click at 65 gives -35 and misses, and one at 115 gives 15 and misses.
		if (disLine < 12f && disLine > -_innerRadius) 
		{
			ActiveEffect (point);
			isCorrect = true;
			Active ();
		}
		return isCorrect;
	}
	private void ActiveEffect(Vector2 pos)
	{
		// The flag stays set after a sweep ends, so only one sweep runs until Clear resets it.
		if (_bIsActive || StageDataManager.Instance.Age == 5)
			return;
		_bIsActive = true;
		
		//point和本身点的两点线的角度
		Vector2 spos = pos - (transform as RectTransform).anchoredPosition;
		//angle为和 x轴的正向 夹角
		float angle = Mathf.Atan2 (spos.y, spos.x) * Mathf.Rad2Deg;
		// Atan2 returns -180 to 180, and this shifts the angle into 0 to 360.
		if (angle < 0)
			angle += 360;

		Object obj = Resources.Load("yuan");
		// Unity treats destroyed objects as null, so markers destroyed by an earlier sweep are
		// created again here.
		if(_Point1 == null)
		{
			Vector2 panelScale = UsualPanelUse.Instance.transform.localScale;
			_Point1 = Instantiate(obj) as GameObject;
			_Point1.transform.parent = transform.parent;
			_Point1.transform.localPosition = pos;
			_Point1.transform.localScale = Vector3.one * 0.2f * panelScale.x;
	
			_Point2 = Instantiate(obj) as GameObject;
			_Point2.transform.parent = transform.parent;
			_Point2.transform.localPosition = pos;
			_Point2.transform.localScale = Vector3.one * 0.2f * panelScale.x;
		}
		StartCoroutine (PointRotateAround (angle));
	}
	private IEnumerator PointRotateAround(float angle)
	{
		Object obj = Resources.Load("huanxinglizi");
		float offset = 0;
		// The offset takes the values 0, 6, and so on up to 180, which is 31 steps with one
		// physics step each, so the two markers meet opposite the click point.
		while (offset < 190) {
			if (offset > 180)
				offset = 180;
			GameObject lizi1 = Instantiate(obj,transform.parent) as GameObject;
			lizi1.transform.localScale = Vector3.one;
			// Particles are placed 20 units beyond the markers' path, on both sides of the click
			// angle.
			lizi1.transform.localPosition = transform.localPosition + AngleToPosition(angle + offset, 20);

			GameObject lizi2 = Instantiate(obj,transform.parent) as GameObject;
			lizi2.transform.localScale = Vector3.one;
			lizi2.transform.localPosition = transform.localPosition + AngleToPosition(angle - offset, 20);
			liziList.Add(lizi1);
			liziList.Add(lizi2);
			Vector3 p1 = AngleToPosition (angle+offset);
			Vector3 p2 = AngleToPosition (angle - offset);
			_Point1.transform.localPosition = transform.localPosition + p1; 
			_Point2.transform.localPosition = transform.localPosition + p2;
			yield return new WaitForFixedUpdate();
			if(offset == 180)
				break;
			offset += 6;
		}
		// Markers disappear at once, and the particles are destroyed after 2 seconds.
		yield return new WaitForEndOfFrame();
		Destroy (_Point1);
		Destroy (_Point2);
		foreach (GameObject li in liziList)
		{
			Destroy(li, 2);
		}
	}
	/// <summary>
	/// This wraps the angle once and returns a point at radius plus length. At angle 90 with length
	/// 20 and radius 90, it returns (0, 110, 0).
	/// </summary>
	private Vector3 AngleToPosition(float angle,float length = 0)
	{
		if (angle > 360)
			angle -= 360;
		if (angle < 0)
			angle += 360;

		float x = (_circleRadius+length)* Mathf.Cos(angle * Mathf.Deg2Rad);
		float y = (_circleRadius+length)* Mathf.Sin(angle * Mathf.Deg2Rad);

		return new Vector3(x, y, 0);
	}

	public void Active()
	{
		if(UsualPanelUse.Instance.ChooseGraph)
		{
			GraphUse graph = UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>();
			// The selection is kept only when the chosen graph's first line is this ring.
			if(graph.Lines[0].gameObject != gameObject)
				graph.NoChoose();
		}
		if(CenterPoint)
		{
			Image image = CenterPoint.GetComponent<Image>();
			// Active can run before Start, so the original sprite is captured here as well.
			if(originCenterSprite == null)
				originCenterSprite = image.sprite;
			
			if(blinkCenterSprite == null)
				blinkCenterSprite = Resources.Load<Sprite>("Sprite/CircleCenterPoint");

			image.sprite = blinkCenterSprite;
			CenterPoint.transform.localScale = Vector3.one * 1.5f;
		}
		SetColor (0.2f);
	}
	public void Clear()
	{
		_bIsActive = false;

		// The center is restored only when an original sprite was recorded.
		if (originCenterSprite != null) {
			CenterPoint.GetComponent<Image>().sprite = originCenterSprite;
			CenterPoint.transform.localScale = Vector3.one;
		}


		// -0.2 is the inactive value, and Active uses 0.2.
		SetColor (-0.2f);
	}

	public void SetColor(float a)
	{
		Image circleImage = GetComponent<Image>();
		circleImage.material.SetFloat("_ClickColor", a);
	}
}
