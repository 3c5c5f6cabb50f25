/*
 * Builds the row of target-shape icons for a stage and tracks which targets are done.
 * CreateMissionGraph spawns one MissionElement for each listed type, centres the distinct types in
 * a row and stacks repeats of a type on its first icon. CheckMission matches a formed graph to an
 * unfinished element of its type. MissionFinishPlay marks that element done, and when none remain
 * it fades in the Finish panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MissionManager : MonoBehaviour {

	public Transform Content;
	public GameObject Finish;
	public List<GraphUse.GraphType> MissonList;

	private List<GameObject> matchedGraphs = new List<GameObject>();

	public static MissionManager Instance;
	private Dictionary<GraphUse.GraphType, List<GameObject>> missionDic = new Dictionary<GraphUse.GraphType, List<GameObject>>();

	void Awake() {
		Instance = this;
	}

	void Start() {
	}

	public void CreateMissionGraph() {
		// Elimination Repeat
		List<GraphUse.GraphType> eliminationList = new List<GraphUse.GraphType>();
		// eliminationList only counts distinct types for the centring offset; the loop below still
		// spawns one icon for every entry, repeats included.
		foreach( GraphUse.GraphType graph in MissonList ) {
			if( !eliminationList.Contains( graph ) ) {
				eliminationList.Add( graph );
			}
		}

		// 计算icon的偏移量使其中心对齐
		float offset = 0;
		int iconWidth = 180;
		// Example: three distinct types give (3-1)*180*0.5 = 180, so their first icons sit at x =
		// -180, 0 and 180.
		offset = (eliminationList.Count - 1) * iconWidth * 0.5f;

		GameObject clone;

		foreach( GraphUse.GraphType graph in MissonList ) {

			clone = GameObject.Instantiate( Resources.Load<GameObject>("MissionElement"), Content );
			string path = "Sprite/GraphIcon/";

			switch( graph ) {
				case GraphUse.GraphType.三角形:
					path += "SJX";
					break;
				case GraphUse.GraphType.等腰三角形:
					path += "DYSJX";
					break;
				case GraphUse.GraphType.等边三角形:
					path += "DBSJX";
					break;
				case GraphUse.GraphType.直角三角形:
					path += "ZJSJX";
					break;
				case GraphUse.GraphType.等腰直角三角形:
					path += "DYZJSJX";
					break;
				case GraphUse.GraphType.四边形:
					path += "SBX";
					break;
				case GraphUse.GraphType.梯形:
					path += "TX";
					break;
				case GraphUse.GraphType.平行四边形:
					path += "PXSBX";
					break;
				case GraphUse.GraphType.矩形:
					path += "JX";
					break;
				case GraphUse.GraphType.菱形:
					path += "LX";
					break;
				case GraphUse.GraphType.正方形:
					path += "ZFX";
					break;
				// A type with no case here keeps the bare folder path, so no shape-specific sprite
				// name is added.
				default:
					break;
			}

			Image img = clone.GetComponent<Image>();
			img.sprite = Resources.Load<Sprite>( path );
			img.SetNativeSize();

			clone.GetComponent<MissionElementUse>().myType = graph;

			List<GameObject> clonelist;
			if( missionDic.TryGetValue(graph, out clonelist ) ) {

				GameObject last = clonelist[clonelist.Count - 1];
				// The repeat takes the previous copy's sibling index, which moves that copy one
				// slot later, so each new copy draws behind the one before it, shifted 25 units up
				// and right.
				clone.transform.SetSiblingIndex( last.transform.GetSiblingIndex() );
				clone.transform.localPosition = last.transform.localPosition + new Vector3( 25f, 25f, 0);

				clonelist.Add( clone );

				clone.name = graph.ToString() + "_" + clonelist.Count;
			} else {
				clonelist = new List<GameObject>();

				clone.name = graph.ToString() + "_" + 0;

				// missionDic.Count is read before this type is added, so the first distinct type
				// gets x = -offset, the second -offset + 180, and so on.
				clone.transform.localPosition = new Vector3( missionDic.Count * iconWidth - offset, 0, 0);
				
				missionDic[graph] = clonelist;
				clonelist.Add( clone );

			}

		}
	}

	public Transform CheckMission( GraphUse graph ) {
		MissionElementUse[] eles = GetComponentsInChildren<MissionElementUse>();

		foreach( MissionElementUse ele in eles ) {
			if( ele.isFinish )
				continue;

			// Matching is by type alone, and null is returned when no open target fits. isFinish
			// is only set later by MissionFinishPlay, so two checks made before that can return
			// the same element.
			if( ele.myType == graph.MyType ) {
				matchedGraphs.Add( graph.gameObject );

				MissionElementUse[] allElements = GetComponentsInChildren<MissionElementUse>();
				foreach( MissionElementUse element in allElements ) {
					if( element.isFinish == false ) {
						return ele.transform;
					}
				}

				return ele.transform;
			}
		}

		return null;
	}

	// 播放任务达成
	public void MissionFinishPlay( Transform graph ) {
		MissionElementUse ele = graph.GetComponent<MissionElementUse>();
		ele.Play();
		ele.isFinish = true;

		bool isFinish = true;
		MissionElementUse[] allElements = GetComponentsInChildren<MissionElementUse>();
		foreach( MissionElementUse element in allElements ) {
			if( element.isFinish == false ) {
				isFinish = false;
				break;
			}
		}

		if( isFinish ) {
			StartCoroutine( FinishEffect() );
		}
	}

	private IEnumerator FinishEffect() {
		Finish.GetComponent<Image>().color = Color.clear;

		Finish.SetActive( true );		
		yield return new WaitForSecondsRealtime( 1.5f );
		
		// Fades alpha up to about 0.55 a frame at a time on the unscaled clock, then shows the light
		// and next button.
		while( Finish.GetComponent<Image>().color.a < 0.549019607843f ) {
			// Color.black is (0,0,0,1), so only alpha grows and the panel stays black. Alpha rises
			// by about 1 per real second and passes the threshold after roughly 0.55 s, even while
			// Time.timeScale is 0.
			Finish.GetComponent<Image>().color += Color.black * Time.unscaledDeltaTime;
			yield return null;
		}

		Finish.transform.Find("Light").gameObject.SetActive( true );
		Finish.transform.Find("Next").gameObject.SetActive( true );
	}
}
