/*
 * Recolours a UI Graphic's mesh while it is being built. In the default mode it finds the bounding
 * box of the triangle stream and lerps each vertex colour from startColr at the low edge to color
 * at the high edge along mDirection. When isMid is set, it instead splits each four-vertex quad
 * into a left and a right half. The split inserts two centre vertices coloured color, while the
 * corners keep their own colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地图纵向染色
/// </summary>
public class MapFadeColor : BaseMeshEffect
{

    /// <summary>
    /// 颜色显示方向（垂直或水平）
    /// </summary>
    [SerializeField]
    Direction mDirection = Direction.Vertical;
    /// <summary>
    /// Selects the quad-splitting branch; it is not serialized, so it starts false.
    /// </summary>
    bool isMid = false;

    [SerializeField]
    Color startColr = Color.white;
    [SerializeField]
    Color color = Color.white;

    //实现顶点修改接口
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        if (vh.currentVertCount == 0)
        {
            return;
        }

        if (isMid)
        {
            List<UIVertex> vts = new List<UIVertex>();

            // Treats the vertex buffer as quads of four; vertices i..i+3 are read as upLeft,
            // downLeft, downRight, upRight.
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                UIVertex upLeft = new UIVertex();
                UIVertex downLeft = new UIVertex();
                UIVertex downRight = new UIVertex();
                UIVertex upRight = new UIVertex();

                vh.PopulateUIVertex(ref upLeft, i);
                vh.PopulateUIVertex(ref downLeft, i + 1);
                vh.PopulateUIVertex(ref downRight, i + 2);
                vh.PopulateUIVertex(ref upRight, i + 3);

                UIVertex midDown = new UIVertex();
                // Each centre vertex averages the position and uv0 of its two edge corners and
                // copies normal and tangent from upLeft.
                midDown.position = (downLeft.position + downRight.position) / 2;
                midDown.uv0 = (downLeft.uv0 + downRight.uv0) / 2;
                midDown.color = color;
                midDown.normal = upLeft.normal;
                midDown.tangent = upLeft.tangent;

                UIVertex midUp = new UIVertex();
                midUp.position = (upLeft.position + upRight.position) / 2;
                midUp.uv0 = (upLeft.uv0 + upRight.uv0) / 2;
                midUp.color = color;
                midUp.normal = upLeft.normal;
                midUp.tangent = upLeft.tangent;

                // Each quad becomes six vertices in this order: 0 upLeft, 1 downLeft, 2 midDown, 3
                // downRight, 4 upRight, 5 midUp; the index list below depends on this order.
                vts.Add(upLeft);
                vts.Add(downLeft);
                vts.Add(midDown);
                vts.Add(downRight);
                vts.Add(upRight);
                vts.Add(midUp);
            }

            List<int> idxList = new List<int>();
            for (int i = 0; i < vts.Count; i += 6)
            {
                // Each six-vertex block gets four triangles: (0,1,2) and (0,2,5) form the left
                // half, and (2,3,4) and (2,4,5) the right half, all sharing midDown.
                idxList.Add(i);
                idxList.Add(i + 1);
                idxList.Add(i + 2);

                idxList.Add(i);
                idxList.Add(i + 2);
                idxList.Add(i + 5);

                idxList.Add(i + 2);
                idxList.Add(i + 3);
                idxList.Add(i + 4);

                idxList.Add(i + 2);
                idxList.Add(i + 4);
                idxList.Add(i + 5);
            }
            // Clear drops the old vertices and indices before the new stream is added.
            vh.Clear();
            vh.AddUIVertexStream(vts, idxList);
        }
        else
        {
            // The triangle stream lists three vertices per triangle, so shared corners appear more
            // than once, and every copy gets the same colour.
            List<UIVertex> lst = new List<UIVertex>();
            //获取UI顶点流
            vh.GetUIVertexStream(lst);
            if (null == lst || lst.Count == 0)
            {
                return;
            }
            float minX = lst[0].position.x;
            float maxX = lst[0].position.x;
            float minY = lst[0].position.y;
            float maxY = lst[0].position.y;
            // min and max start at the first vertex, so the loop begins at 1; the else-if holds
            // because a value above the max cannot also be below the min.
            for (int i = 1; i < lst.Count; i++)
            {
                //垂直方向比较
                float yPos = lst[i].position.y;
                if (yPos > maxY)
                {
                    maxY = yPos;
                }
                else if (yPos < minY)
                {
                    minY = yPos;
                }

                //水平方向比较
                float xPos = lst[i].position.x;
                if (xPos > maxX)
                {
                    maxX = xPos;
                }
                else if (xPos < minX)
                {
                    minX = xPos;
                }
            }

            for (int i = 0; i < lst.Count; i++)
            {
                UIVertex uiVertex = lst[i];
                float rate = 0;
                if (mDirection == Direction.Vertical)
                {
                    // rate is 0 at the bottom (or left) edge and 1 at the top (or right). Example:
                    // with minY -50 and maxY 50, a vertex at y 0 gets rate 0.5, halfway between
                    // startColr and color.
                    rate = (uiVertex.position.y - minY) / (maxY - minY);
                }
                else
                {
                    rate = (uiVertex.position.x - minX) / (maxX - minX);
                }

                uiVertex.color = Color.Lerp(startColr, color, rate);
                lst[i] = uiVertex;
            }
            vh.Clear();
            //设置顶点流，修改后的顶点信息生效
            vh.AddUIVertexTriangleStream(lst);
        }
    }

    enum Direction
    {
        Vertical,
        Horizontal,
    }
}
