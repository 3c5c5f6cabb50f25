/*
 * Plain data holder that stores a RectTransform with a count ID, current and previous 2D positions
 * and an age, all set by the constructor into public fields.
 */
using UnityEngine;
using UnityEngine.UI;


namespace FScrollPage
{
    public class FScollObject
    {
        public RectTransform rectTransform;
        public int countID;
        public Vector2 postion;
        public Vector2 lastpostion;
        public int age;

        public FScollObject(RectTransform rt, int countid, Vector2 pos, Vector2 lpos,int age)
        {
            rectTransform = rt;
            countID = countid;
            postion = pos;
            lastpostion = lpos;
            this.age = age;
        }
    }
}
