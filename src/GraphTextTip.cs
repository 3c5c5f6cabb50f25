/*
 * Shows a text that drifts 20 units up while growing to 1.2 scale, then destroys its object;
 * SetGraphTextTip sets the text and starts that animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphTextTip: MonoBehaviour
{
    public void SetGraphTextTip(string graph)
    {
        GetComponent<Text>().text = graph;
        StartCoroutine(TipMove());
    }

    private IEnumerator TipMove()
    {
        Vector3 pos=transform.localPosition;
        Vector3 tipPos=transform.localPosition+new Vector3(0,20,0);

        float speed=3;
        float t=0;
        
        while(t<1)
        {
            // At speed 3, t reaches 1 after about a third of a second of fixed steps.
            t+=Time.fixedDeltaTime*speed;
            transform.localPosition=Vector3.Lerp(pos,tipPos,t);
            transform.localScale=Vector3.one+Vector3.one*t*0.2f;

            yield return new WaitForFixedUpdate();
        }
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
