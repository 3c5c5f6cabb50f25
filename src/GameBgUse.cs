/*
 * Sets the background, top frame and table sprites for the current chapter, read as the number
 * after the first underscore in StageDataManager.Instance.SceneStage; a chapter of 2 picks index 1
 * of each array.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameBgUse : MonoBehaviour {

    public Sprite[] BG;
    public Sprite[] Top;
    public Sprite[] TableItem;

    public GameObject TopFrame;
    public GameObject Table;

    public void ChangeFrameBG()
    {
        string[] data = StageDataManager.Instance.SceneStage.Split('_');
        int chapter = int.Parse(data[1]);
        Image bg = GetComponent<Image>();
        bg.sprite = BG[chapter - 1];
        Image top = TopFrame.GetComponent<Image>();
        top.sprite = Top[chapter - 1];
        Image table = Table.GetComponent<Image>();
        table.sprite = TableItem[chapter - 1];
        table.SetNativeSize();
    }
}
