/*
 * Runs when a stage is finished. It reads chapter and stage from the current key, split on '_',
 * and sends play times to NetWorkControl. It then works out the next stage, records it as progress
 * only when it lies beyond the saved stage, and saves. NextClick loads that stage, or the menu
 * when a chapter ended or no stages remain.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static DefineModel;

public class FinishWindowUse : MonoBehaviour {
	private int chapter; 
	private int stage; 
	private bool isEndStage;
	void Start () {
		string mission = StageDataManager.Instance.GetMission(StageDataManager.Instance.SceneStage);
		string[] missionStr = mission.Split(new char[]{','});

		int next = 0;
		string[] curStage = StageDataManager.Instance.SceneStage.Split(new char[] {'_'});
		chapter = int.Parse(curStage[1]);
		stage = int.Parse(curStage[2]);

		string endTime = NetWorkControl.Instance.GetCurTime ();

		NetWorkControl.Instance.SendGameMeg (chapter, stage, UsualPanelUse.Instance.StartTime, UsualPanelUse.Instance.FirstTime, endTime);

		// A last mission field of 1 marks a chapter's final stage, so play moves on to stage 1 of
		// the next chapter.
		if (int.TryParse(missionStr[missionStr.Length - 1], out next))
		{

			if (next == 1)
			{
				chapter++;
				stage = 1;
				isEndStage = true;
				AudioManager.Instance.Play (DefineModel.AudioType.关卡结算音效最后一关);
			}
			else
			{
				stage++;
				AudioManager.Instance.Play (DefineModel.AudioType.关卡结算音效);
			}
			// Stages are ranked as (chapter-1)*15+stage, so chapter 2 stage 3 ranks 18. Saved
			// progress never moves backward.
			if ((chapter - 1) * 15 + stage > (StageDataManager.Instance.Chapter - 1) * 15 +  StageDataManager.Instance.Stage)
			{
				StageDataManager.Instance.Chapter = chapter;
				StageDataManager.Instance.Stage = stage;
			}
		}

		string chapterStage = "stage_" + chapter.ToString("00") + "_" + stage.ToString("00");
		string missionStrNext = StageDataManager.Instance.GetMission(chapterStage);	
		// When the next stage has no mission, every stage has been passed.
		if (string.IsNullOrEmpty(missionStrNext))
		{
			isEndStage = true;
			StageDataManager.Instance.PassAll = true;
		}

		StageDataManager.Instance.SaveGameProgress();
	}

	public void NextClick()
	{
		AudioManager.Instance.Play (DefineModel.AudioType.确定);
		StageDataManager.Instance.SceneStage = "stage_" + chapter.ToString ("00") + "_" + stage.ToString ("00");
		if (isEndStage)
		{
			SceneManager.LoadScene("Menu");
		}
		else
		{
			SceneManager.LoadScene("Stage");
		}
	}
}
