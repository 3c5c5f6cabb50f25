/*
 * Sets up and handles one stage button on the stage map. The chapter number comes from the parent
 * object's name and the stage number from the button's own name. Both are turned into a linear
 * index with fifteen stages per chapter and compared against the current progress in
 * StageDataManager. Passed stages take one color and the rest another; when MapReleasePattern is
 * on, later chapters and stages are also hidden and disabled. IntoStage builds a stage key from
 * the same numbers and loads the Stage scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class StageButtonUse : MonoBehaviour
{
    Color passedColor = new Color(1f, 0.80392156862745101f, 0.22745098039215686f, 1);
    Color unpassedColor = new Color(0.86666666666666667f, 0.86666666666666667f, 0.86666666666666667f, 1);
    public StageButtonUse()
    {
    }
    //初始化按钮颜色 
    public void InitStageButton()
    {
        // int.Parse throws if anything other than digits remains once the prefix is removed; a
        // parent named Chapter2 gives 2.
        int chapter = int.Parse(transform.parent.name.Replace("Chapter",string.Empty));
        int stage = int.Parse(transform.name.Replace("Stage",string.Empty));
        if (StageDataManager.Instance.MapReleasePattern)
        {
            if(chapter > StageDataManager.Instance.Chapter)
            {
                transform.localScale = Vector3.zero;
            }
            else
            {
                Image itemImage = GetComponent<Image>();
                // Example: chapter 2 stage 3 gives index 18; with progress at chapter 1 stage 15,
                // index 15, it is not below, so it keeps the unpassed color.
                if ((chapter - 1) * 15 + stage < (StageDataManager.Instance.Chapter - 1) * 15 + StageDataManager.Instance.Stage)
                {
                    itemImage.color = passedColor;
                    // Passed stages stay visible only when PassAll is set.
                    if (!StageDataManager.Instance.PassAll)
                    {
                        transform.localScale = Vector3.zero;
                    }
                }
                else
                {
                    itemImage.color = unpassedColor;
                }
                Text text = GetComponentInChildren<Text>();
                text.text = stage + string.Empty;
                text.fontStyle = FontStyle.Bold;
                text.color = Color.black;
            }
            // Any stage beyond current progress is disabled and hidden, overriding the visibility
            // set above; in the example, 18 minus 15 is 3, so that button disappears.
            if ((chapter - 1) * 15 + stage - ((StageDataManager.Instance.Chapter - 1) * 15 + StageDataManager.Instance.Stage) > 0)
            {
                gameObject.GetComponent<Button>().interactable = false;
                transform.localScale = Vector3.zero;
            }
        }
        else {
            Image itemImage = GetComponent<Image>();
            if ((chapter - 1) * 15 + stage < (StageDataManager.Instance.Chapter - 1) * 15 + StageDataManager.Instance.Stage)
            {
                itemImage.color = passedColor;
            }
            else
            {
                itemImage.color = unpassedColor;
            }
            Text text = GetComponentInChildren<Text>();
            text.text = stage + string.Empty;
            text.fontStyle = FontStyle.Bold;
            text.color = Color.black;
        }
    }

    //进入场景
    public void IntoStage()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.确定);
        int chapter = int.Parse(transform.parent.name.Replace("Chapter", string.Empty));
        int stage = int.Parse(transform.name.Replace("Stage", string.Empty));
        // Numbers are zero-padded to two digits, so chapter 3 stage 7 gives stage_03_07.
        StageDataManager.Instance.SceneStage = "stage_" + chapter.ToString("00") + "_" + stage.ToString("00");
        SceneManager.LoadScene("Stage");
    }
}
