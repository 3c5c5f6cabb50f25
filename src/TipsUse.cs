/*
 * Shows a coloured tip in a child Text, then destroys the object after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsUse : MonoBehaviour
{
    public void Init(string tip, Color tipColor)
    {
        GetComponentInChildren<Text>().color = tipColor;
        GetComponentInChildren<Text>().text = tip;

        Destroy(gameObject, 3);
    }
}
