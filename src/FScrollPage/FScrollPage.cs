/*
 * Keeps a vertical list of items under this object, moves them together while it is dragged, and
 * on release slides them so that the item nearest local y 0 lands exactly on it. Start records
 * each child once; the drag handlers, CurSelectObject and Snap then read and write each item's
 * stored position and its RectTransform in step. snapRoutine is the only state the handlers share:
 * a new drag stops a running snap before it moves anything. Start must have run before the first
 * drag, or the list is empty and a drag moves nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FScrollPage
{
    /// <summary>
    /// 竖直滑动选择列表（创建角色的出生年份）。每个子物体是一项，子物体下的 Text 是年份。
    /// 拖动时所有项一起上下移动，松手后离中心（局部 y = 0）最近的一项吸附到中心。
    /// </summary>
    public class FScrollPage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// One entry per child that has a RectTransform, kept in child order.
        /// </summary>
        private List<FScollObject> objectList = new List<FScollObject>();
        /// <summary>
        /// The running snap, or null; it is kept so that a new drag can stop it.
        /// </summary>
        private Coroutine snapRoutine;
        //吸附时长（秒）
        private float snapTime = 0.2f;

        void Start()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform rt = transform.GetChild(i).GetComponent<RectTransform>();
                if (rt == null)
                    continue;
                // age stays 0 when the child has no Text or its text is not a number, because
                // TryParse then yields 0.
                int age = 0;
                Text text = rt.GetComponentInChildren<Text>();
                if (text != null)
                    int.TryParse(text.text, out age);
                Vector2 pos = rt.localPosition;
                // The child index i is stored as it stands, even when earlier children were
                // skipped.
                objectList.Add(new FScollObject(rt, i, pos, pos, age));
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (snapRoutine != null)
            {
                StopCoroutine(snapRoutine);
                snapRoutine = null;
            }
            foreach (var item in objectList)
            {
                // Positions are read again here because a snap that was just stopped may have left
                // the items part of the way.
                item.postion = item.rectTransform.localPosition;
                item.lastpostion = item.postion;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            foreach (var item in objectList)
            {
                // Only y changes and x keeps its old value; every item moves by the same delta, so
                // the spacing between items never changes.
                item.postion.y += eventData.delta.y;
                item.rectTransform.localPosition = item.postion;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            FScollObject select = CurSelectObject();
            if (select == null)
                return;
            // Moving every item by minus the chosen item's y brings that item to 0. If 2016 is at
            // -10 and 2015 is at 50, 2016 is chosen and all items move up by 10.
            snapRoutine = StartCoroutine(Snap(-select.postion.y));
        }

        /// <summary>
        /// 当前选中项：离中心最近的一项，没有项时返回 null
        /// </summary>
        public FScollObject CurSelectObject()
        {
            FScollObject select = null;
            float minDis = float.MaxValue;
            foreach (var item in objectList)
            {
                // This also refreshes each stored position from its RectTransform, and Snap takes
                // these values as its start points.
                item.postion = item.rectTransform.localPosition;
                float dis = Mathf.Abs(item.postion.y);
                // The strict < keeps the earlier item when two items are equally far from the
                // centre.
                if (dis < minDis)
                {
                    minDis = dis;
                    select = item;
                }
            }
            return select;
        }

        //所有项一起移动 offset，使选中项回到中心
        IEnumerator Snap(float offset)
        {
            foreach (var item in objectList)
            {
                item.lastpostion = item.postion;
            }
            float t = 0;
            while (t < 1)
            {
                // t grows by fixedDeltaTime / snapTime on each fixed step. Vector2.Lerp clamps t,
                // so the last step lands exactly on the target even when t goes past 1.
                t += Time.fixedDeltaTime / snapTime;
                foreach (var item in objectList)
                {
                    Vector2 target = item.lastpostion + new Vector2(0, offset);
                    item.postion = Vector2.Lerp(item.lastpostion, target, t);
                    item.rectTransform.localPosition = item.postion;
                }
                yield return new WaitForFixedUpdate();
            }
            // It is cleared at the end so that the field never names a finished coroutine.
            snapRoutine = null;
        }
    }
}
