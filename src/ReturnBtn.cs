/*
 * Button handler that plays the back sound and loads the scene named Menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReturnBtn : MonoBehaviour
{
    public ReturnBtn()
    {
    }
    public void Click()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.返回);
        SceneManager.LoadScene("Menu");
    }
}
