/*
 * Marks a point that sizes itself to its sprite and shows a Spine effect while active. Active
 * creates the effect once from Resources, as a sibling at this position, and restarts its looping
 * animation on each call. Clear plays a second, non-looping animation, and SetInfo moves the
 * point; both leave it inactive.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PointUse : MonoBehaviour
{
    public bool isActive;
    private GameObject spineActive;

    // Use this for initialization
    void Awake()
    {
        GetComponent<RectTransform>().sizeDelta = GetComponent<Image>().sprite.rect.size;
    }

    public void Active()
    {
        if (spineActive == null)
        {
            spineActive = Instantiate(Resources.Load("pointLianyi"), transform.position, Quaternion.identity, transform.parent) as GameObject;
            spineActive.transform.localScale = Vector3.one * 0.3f;
        }
        spineActive.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", true);
        isActive = true;
    }

    public void Clear()
    {
        if (spineActive)
        {
            spineActive.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation2", false);
        }
        isActive = false;
    }

    public void SetInfo(float x, float y)
    {
        transform.localPosition = new Vector2(x, y);
        isActive = false;
    }
}
