/*
 * Drives a short animation object placed over graphs, keeping one per parent. The Star kind
 * captures the chosen graph in Awake, stops its chosen lines taking clicks, plays a sound, and
 * later resets that graph's icon through StarUse. Delete deselects a chosen graph whose type has
 * reached FinishType, then removes the object.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class AnimationUse : MonoBehaviour
{

    public enum AnimationType
    {
        Star,
        NoEffect
    }

    public AnimationType MyType = AnimationType.NoEffect;
    GameObject chosenGraph;

    /// <summary>
    /// For Star, a chosen graph must exist and a GraphUse must sit on this object or a parent.
    /// </summary>
    void Awake()
    {
        if (MyType == AnimationType.Star)
        {
            chosenGraph = UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().gameObject;
            foreach (GameObject t in GetComponentInParent<GraphUse>().ChooseLines)
            {
                t.GetComponent<Image>().raycastTarget = false;
            }
        }
    }

    void Start()
    {
        if (MyType == AnimationType.Star)
        {
            AudioManager.Instance.Play(AudioManager.Instance.GraphUpdate);
        }
        // When the parent holds more than one, the first found in its hierarchy is destroyed.
        if (transform.parent.GetComponentsInChildren<AnimationUse>().Length > 1)
        {
            Destroy(transform.parent.GetComponentsInChildren<AnimationUse>()[0].gameObject);
        }
    }

    public void StarUse()
    {
        chosenGraph.GetComponent<GraphUse>().ChangeIcon(GraphUse.GraphType.无, false);
        chosenGraph = null;
    }

    public void Delete()
    {
        if (UsualPanelUse.Instance.ChooseGraph != null
        && UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().MyType == UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().FinishType)
        {
            UsualPanelUse.Instance.ChooseGraph.GetComponent<GraphUse>().NoChoose();
        }
        Destroy(gameObject);
    }
}
