/*
 * Button handler that plays the reset sound and reloads the active scene by name, restarting it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartBtn : MonoBehaviour
{
    public RestartBtn()
    {
    }
    public void Click()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.重置开始关卡);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
