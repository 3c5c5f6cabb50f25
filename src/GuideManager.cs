/*
 * Shows a stage's tutorial prefab the first time that stage is played and keeps the shown stages
 * in PlayerPrefs as one '#'-joined string. PlayGuide picks the guide table by age and spawns an
 * overlay with a stop button plus the guide itself. It reports through its ref flag whether a
 * guide started. Finishing the guide removes the overlay and shows a short end tip before
 * UsualPanelUse.Instance.GuideEnd runs; pressing stop skips the tip and calls GuideEnd at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class GuideManager : MonoBehaviour {

	public static GuideManager Instance { get; private set; }
	private GameObject guideUI;
	private GameObject curGuide;

	private string guideKey = "guide";
	private Dictionary<string, string> stageGuide = new Dictionary<string, string>();
	/// <summary>
	/// Replaces stageGuide as the lookup table when StageDataManager.Instance.Age is 12.
	/// </summary>
	private Dictionary<string, string> stageGuide2 = new Dictionary<string, string>();
	/// <summary>
	/// Stage names whose guide has already started; filled from PlayerPrefs in Start and written
	/// back in OnDestroy.
	/// </summary>
	private List<string> teachList = new List<string>();

	void Start() {
		Instance = this;
		GetGuideRecord();

		stageGuide["stage_01_01"] = "Guide/guide0101";
		stageGuide["stage_01_06"] = "Guide/guide0106";
		stageGuide["stage_01_11"] = "Guide/guide0111";
		stageGuide["stage_01_12"] = "Guide/guide0112";

		stageGuide["stage_02_01"] = "Guide/guide0201";
		stageGuide["stage_02_06"] = "Guide/guide0206";
		
		stageGuide["stage_03_01"] = "Guide/guide0301";
		stageGuide["stage_03_04"] = "Guide/guide0304";
		stageGuide["stage_03_07"] = "Guide/guide0307";
		
		stageGuide["stage_04_01"] = "Guide/guide0401";
		stageGuide["stage_04_05"] = "Guide/guide0405";
		stageGuide["stage_04_09"] = "Guide/guide0409";
	}

	public void PlayGuide( ref bool teach ) {

		string stage = StageDataManager.Instance.SceneStage;

		var guideDic = stageGuide;

		if( StageDataManager.Instance.Age == 12 ) {
			guideDic = stageGuide2;
		}

		string path = string.Empty;

		// The stage is recorded as soon as its guide starts, so leaving partway through still
		// counts it as seen; a stage with no table entry leaves teach false.
		if( teachList.Contains( stage ) == false && guideDic.TryGetValue( stage, out path ) ) {
			teach = true;
			teachList.Add( stage );

			CreateGuideUI();

			GameObject obj =  Instantiate( Resources.Load( path ), UsualPanelUse.Instance.transform.parent ) as GameObject;
			curGuide = obj;
			obj.transform.localPosition = Vector3.zero;
			// The guide starts at zero scale, while the overlay and end tip use scale one.
			obj.transform.localScale = Vector3.zero;

			obj.GetComponent<GuideUse>().Guide(
				()=>{
					CloseGuideUI();
					StartCoroutine( EndTip() );
				}
			);
		} else {
			teach = false;
		}
	}

	private void CreateGuideUI() {
		GameObject ui =  Instantiate( Resources.Load("Guide/guideui"), MissionManager.Instance.transform.parent ) as GameObject;
		ui.transform.localPosition = Vector3.zero;
		ui.transform.localScale = Vector3.one;

		ui.transform.Find("stop").GetComponent<UnityEngine.UI.Button>().onClick.AddListener( ClickStopGuide );

		// Taking the Return button's sibling index puts the overlay just before Return among its
		// siblings, so Return draws on top of it.
		ui.transform.SetSiblingIndex( MissionManager.Instance.transform.parent.Find("Return").GetSiblingIndex() );

		guideUI = ui;
	}

	private void ClickStopGuide() {
		// curGuide is set only in PlayGuide, so stop works only while that guide object still
		// exists.
		curGuide.GetComponent<GuideUse>().StopGuide();
		CloseGuideUI();
		UsualPanelUse.Instance.GuideEnd();
	}

	private void CloseGuideUI() {
		Destroy( guideUI );
	}

	/// <summary>
	/// Timing: a 0.5 s wait, the tip shown for 1 s, then 1 s more, so GuideEnd runs about 2.5 s
	/// after the guide completes.
	/// </summary>
	private IEnumerator EndTip() {
		yield return new WaitForSeconds( 0.5f );
		GameObject endTip = Instantiate( Resources.Load("Guide/guideEndTip"), MissionManager.Instance.transform.parent ) as GameObject;
		endTip.transform.localPosition = Vector3.zero;
		endTip.transform.localScale = Vector3.one;
		endTip.GetComponent<UnityEngine.UI.Text>().text = "试试看！";
		yield return new WaitForSeconds(1f);
		Destroy( endTip );
		yield return new WaitForSeconds( 1f );
		UsualPanelUse.Instance.GuideEnd();
	}

	/// <summary>
	/// Runs when this object is destroyed (at quit, as it survives scene loads), saving the record.
	/// </summary>
	void OnDestroy() {
		SaveGuideRecord();
	}

	// 保存已经看过的引导
	private void SaveGuideRecord() {
		// Example: the entries a and b are saved as a#b, which the Split('#') in GetGuideRecord
		// turns back into the same two entries.
		string record = string.Empty;
		for( int i = 0; i < teachList.Count; ++i ) {
			record += teachList[i];
			if( i != (teachList.Count - 1) ) {
				record += "#";
			}
		}

		PlayerPrefs.SetString( guideKey, record );
	}

	/// <summary>
	/// Reads the stored record into the list; an empty stored string splits into one empty entry.
	/// </summary>
	private void GetGuideRecord() {
		if( PlayerPrefs.HasKey( guideKey ) ) {
			string[] strs = PlayerPrefs.GetString( guideKey ).Split('#');
			teachList.AddRange( strs );
		}
	}

}
