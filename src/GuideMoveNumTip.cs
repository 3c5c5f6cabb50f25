/*
 * Shows a number sprite that waits 0.3 s, then rises 100 units at double size while fading out
 * over about a second, and then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 引导移动
/// </summary>
public class GuideMoveNumTip : MonoBehaviour
{
    private Vector3 originPos = Vector3.zero;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Move());
    }

    public void SetTipNum(Vector3 pos, int num)
    {
        //初始位置
        originPos = pos + new Vector3(0, 100, 0);
        // The sprite is loaded by number, so for example num 3 loads "guideSprite/N3_00".
        Sprite sp = Resources.Load<Sprite>("guideSprite/N" + num + "_00");
        GetComponent<UnityEngine.UI.Image>().sprite = sp;
    }

    IEnumerator Move()
    {
        yield return new WaitForSeconds(0.3f);
        UnityEngine.UI.Image img = GetComponent<UnityEngine.UI.Image>();
        Color c = img.color;
        transform.localScale = Vector3.one * 2;
        //移动
        Vector3 targetPos = originPos + new Vector3(0, 100, 0);
        float speed = 1;
        float t = 0;
        while (t < 1)
        {
            t += Time.fixedDeltaTime * speed;
            Vector3 position = Vector3.Lerp(originPos, targetPos, t);
            transform.localPosition = position;
            // Alpha falls linearly as t rises, reaching 0 when the rise ends.
            c.a = 1 - t;
            img.color = c;
            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }
}
