/*
 * Plane geometry helpers on Vector2: line–circle and circle–circle intersections, line–line
 * intersection via triangle areas, triangle centroid, projection of a point onto a line,
 * point-to-line distance, and a hit test for a segment drawn with a width. Methods return through
 * values or ref parameters and keep no state, so one instance can serve any number of callers.
 * Equality tests use the absolute tolerance of 0.01 in FloatEquals.
 */
using UnityEngine;

public class GeometryAlgorithm {
	public void LineInterCircle(Vector2 p1, Vector2 p2, Vector2 p3, float radius, ref Vector2 point1, ref Vector2 point2)
	{
		// Circle center (a,b) and radius c; the line passes through (d,e) and (f,g).
		float a = p3.x, b = p3.y, c = radius, d = p1.x, e = p1.y, f = p2.x, g = p2.y;

		//竖直线没有斜率：x = d，y 由圆方程求出
		if (f == d)
		{
			// If the line misses the circle, the value under the root is negative and Mathf.Sqrt
			// returns NaN.
			float h = Mathf.Sqrt(c * c - (d - a) * (d - a));
			point1 = new Vector2(d, b + h);
			point2 = new Vector2(d, b - h);
			return;
		}
		// Slope i and intercept l give y = i·x + l; substituting into (x−a)²+(y−b)²=c² yields s·x²
		// − t·x + r = 0, which is solved by the quadratic formula below.
		float i = (g - e) / (f - d);

		float l = g - i * f;
		float m, n, o, p;
		float r = (a * a + (l - b) * (l - b) - c * c);

		//一元二次方程相关的
		float s = (1 + i * i);
		float t = 2 * a - 2 * i * (l - b);
		float rt = Mathf.Sqrt(t * t - 4 * s * r);

		// Example: center (0,0), radius 5, line through (0,1) and (1,1); then i=0, l=1, r=−24,
		// s=1, t=0, rt≈9.80, giving (4.90,1) and (−4.90,1).
		m = (t + rt) / (2 * s);
		n = i * m + l;

		o = (t - rt) / (2 * s);
		p = i * o + l;
		point1.x = m;
		point1.y = n;
		point2.x = o;
		point2.y = p;
	}

    //向量 (p1,p2) 与 (p3,p4) 的叉积
	private float Cross(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4) 
	{
		// z-component of the 2D cross product of p1→p2 and p3→p4.
		return (p2.x- p1.x)*(p4.y - p3.y) - (p2.y- p1.y)*(p4.x - p3.x);
	}
	
	//求 三角形 面积
	private float Area(Vector2 p1, Vector2 p2, Vector2 p3) 
	{
		// Twice the signed area of triangle p1p2p3.
		return Cross(p1, p2, p1, p3);
	}
	
	//绝对面积
	private float fArea(Vector2 p1, Vector2 p2, Vector2 p3) 
	{
		return Mathf.Abs(Area(p1, p2, p3));
	}
	
	//求 直线(p1,p2) 与 直线(p3,p4) 的交点
	public Vector2 Inter(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4) 
	{
		float s1, s2;
		s1 = fArea(p1, p2, p3);
		s2 = fArea(p1, p2, p4);
		// s1 and s2 are proportional to the distances of p3 and p4 from line p1p2, so this
		// weighted mean is the crossing point on segment p3p4 when p3 and p4 lie on opposite
		// sides; if both lie on the line, the denominator is zero.
		return new Vector2((p4.x*s1 + p3.x*s2) / (s1 + s2), (p4.y*s1 + p3.y*s2) / (s1 + s2));
	}
    /// <summary>
    /// 求三点重心
    /// </summary>
	public Vector2 ThreePointCross(Vector2 p1, Vector2 p2, Vector2 p3) {
		// Intersects the median from p1 to the midpoint of p2p3 with the median from p2 to the
		// midpoint of p1p3; p2 and that midpoint lie on opposite sides of the first median, as
		// Inter needs. Example (0,0),(6,0),(0,6): s1=18, s2=9, result (2,2).
		Vector2 line1P1 = p1;
		Vector2 line1P2 = new Vector2((p2.x + p3.x) * 0.5f, (p2.y + p3.y) * 0.5f);
		Vector2 line2P1 = p2;
		Vector2 line2P2 = new Vector2((p1.x + p3.x) * 0.5f, (p1.y + p3.y) * 0.5f);
		return Inter(line1P1, line1P2, line2P1, line2P2);
	}

	//求点p3 在line(p1,p2)上的投影
	/// <summary>
	/// 求投影点
	/// </summary>
	/// <param name="pt1">Pt1.</param>
	/// <param name="pt2">Pt2.</param>
	/// <param name="pt3">Pt3.</param>
	public Vector2 ProjectivePoint(Vector2 pt1, Vector2 pt2, Vector2 pt3)
	{
        // Multiplies |pt1pt3| by the cosine of the angle at pt1, giving the scalar projection, and
        // steps that far along the unit line direction; if pt1 equals pt2 or pt3, Normalize yields
        // a zero vector and the result is pt1.
        Vector2 d1 = (pt2 - pt1);
		Vector2 d2 = (pt3 - pt1);
		d1.Normalize();
		d2.Normalize();
		float cosAngle = Vector2.Dot(d1, d2);
		float dis = Vector2.Distance(pt1, pt3);
		float disToProjPt = (dis * cosAngle);
		d1 *= disToProjPt;
		Vector2 projectivePoint = pt1 + d1;
		return projectivePoint;
	}

	/// <summary>
	/// 点到 直线的距离
	/// </summary>
	/// <param name="pt1">Pt1.</param>
	/// <param name="pt2">Pt2.</param>
	/// <param name="pt3">Pt3.</param>
	public float pointToLine(Vector2 pt1, Vector2 pt2, Vector2 pt3) {
		Vector2 d1 = (pt2 - pt1);
		Vector2 d2 = (pt3 - pt1);
		d1.Normalize();
		d2.Normalize();
		float cosAngle = Vector2.Dot(d1, d2);
		// The angle is converted to degrees and straight back to radians; its sine is nonnegative
		// for 0..180 degrees, so the distance is never negative.
		float angle = Mathf.Acos(cosAngle) * Mathf.Rad2Deg;
		float sinAngle = Mathf.Sin(angle * Mathf.Deg2Rad);
		float dis = Vector2.Distance(pt1, pt3);
		float dist = dis * sinAngle;
		return dist;
	}

	//点 是否在直线上
	public bool PointInLine(Vector2 point, Vector2 linePoint1, Vector2 linePoint2, float lineWidth, float minOffset) {
		//判断点到直线段的距离 
		Vector2 projPoint = ProjectivePoint(linePoint1, linePoint2, point);
		// True when the point is within lineWidth of the infinite line and no farther than half
		// the segment length plus minOffset from its midpoint. Example: segment (0,0)-(10,0),
		// width 1, offset 0.5; (5,0.5) passes, but (12,0) fails because 7−5=2.
		float pointToLineDis = Vector2.Distance(point, projPoint);
		float line_dis = Vector2.Distance(linePoint1, linePoint2);
		Vector2 center = new Vector2((linePoint1.x + linePoint2.x) * 0.5f, (linePoint1.y + linePoint2.y) * 0.5f);
		float point_center_dis = Vector2.Distance(point, center);
		float line_center_dis = Vector2.Distance(linePoint1, center);
		if (pointToLineDis < lineWidth && (point_center_dis - line_center_dis) < minOffset) {
			return true;
		} else {
			return false;
		}
    }

    /// <summary>
    /// 判断两圆的交点 如果存在 返回两交点的坐标，如果不存在 则返回 false
    /// </summary>
	public bool CircleIntersect(Vector2 circlePos1,float radius1,Vector2 circlePos2,float radius2,ref Vector2 interPoint1,ref Vector2 interPoint2)
	{
		float a=circlePos1.x;
		float b=circlePos1.y;
		float c=radius1;
		float d=circlePos2.x;
		float e=circlePos2.y;
		float f=radius2;

		float distance = Vector2.Distance(circlePos1, circlePos2);

        // Coincident circles, with the same center and radius within 0.01, return false because
        // they share every point.
        if (FloatEquals(a, d) && FloatEquals(b, e) && FloatEquals(c, f))
        {

            return false;
        }
        // Circles that lie apart, or one inside the other, have no intersection.
        if (distance > c + f || distance < Mathf.Abs(c - f))
        {

            return false;
        }
        //圆上的点 切线问题 刚好相切
        if (FloatEquals(distance, c + f) || FloatEquals(distance, Mathf.Abs(c - f)))
        {
            // Tangent cases set only interPoint1 and leave interPoint2 as passed in. Because the
            // tolerance band reaches below a tangent distance, a distance up to 0.01 under it also
            // meets the two-point test further down, which then overwrites interPoint1 and sets
            // interPoint2.
            if (FloatEquals(distance, c + f))
            {
                if ((FloatEquals(a, d)) && (!FloatEquals(b, e)))
                {
                    if (b > e)
                    {
                        // The chained assignment also sets the local a to d; with the centers
                        // stacked vertically, the touch point is c from the first center toward
                        // the second.
                        interPoint1.x = a= d;
                        interPoint1.y = b - c;
                    }
                    else
                    {
                        interPoint1.x = a = d;
                        interPoint1.y = b + c;
                    }

                }
                else if ((!FloatEquals(a, d)) && (FloatEquals(b, e)))
                {
                    if (a > d)
                    {
                        interPoint1.x = a-c;
                        interPoint1.y = b = e;
                    }
                    else
                    {
                        interPoint1.x = a + c;
                        interPoint1.y = b = e;
                    }

                }
                else if ((!FloatEquals(a, d)) && (!FloatEquals(b, e)))
                {
                    // General external tangency steps c along the unit vector from the first
                    // center to the second; centers (0,0) and (6,8) with radii 5 and 5 give
                    // distance 10 and the point (3,4).
                    interPoint1.x = a + (d - a) * c / distance;
                    interPoint1.y = b + (e - b) * c / distance;
                }
            }
            else if (FloatEquals(distance, Mathf.Abs(c - f)))
            {
                if ((FloatEquals(a, d)) && (!FloatEquals(b, e)))
                {
                    // For internal tangency, when the first circle is larger the touch point lies
                    // toward the second center; otherwise it lies away from it.
                    if (c > f)
                    {
                        if (b > e)
                        {
                            interPoint1.x = a = d;
                            interPoint1.y = b - c;
                        }
                        else
                        {
                            interPoint1.x = a = d;
                            interPoint1.y = b + c;
                        }
                    }
                    else
                    {
                        if (b > e)
                        {
                            interPoint1.x = a = d;
                            interPoint1.y = b + c;
                        }
                        else
                        {
                            interPoint1.x = a = d;
                            interPoint1.y = b - c;
                        }
                    }

                }
                else if ((!FloatEquals(a, d)) && (FloatEquals(b, e)))
                {
                    if (c > f)
                    {
                        if (a > d)
                        {
                            interPoint1.x = a - c;
                            interPoint1.y = b = e;
                        }
                        else
                        {
                            interPoint1.x = a + c;
                            interPoint1.y = b = e;
                        }
                    }
                    else
                    {
                        if (a > d)
                        {
                            interPoint1.x = a + c;
                            interPoint1.y = b = e;
                        }
                        else
                        {
                            interPoint1.x = a - c;
                            interPoint1.y = b = e;
                        }
                    }

                }
                else if ((!FloatEquals(a, d)) && (!FloatEquals(b, e)))
                {
                    if (c > f)
                    {
                        interPoint1.x = a + (d - a) * c / distance;
                        interPoint1.y = b + (e - b) * c / distance;
                    }
                    else
                    {
                        interPoint1.x = a + (a - d) * c / distance;
                        interPoint1.y = b + (b - e) * c / distance;
                    }
                }
            }
        }

		//圆相交问题 知道Distance  有两个交点
		if (distance < c + f && distance > Mathf.Abs(c- f))
		{
			//边界是浮点 
			if ((FloatEquals(a, d)) && (!FloatEquals(b, e)))
			{
				float x1 = a = d;
				// Along the center line, the chord's midpoint lies (c²−f²+D²)/(2D) from the first
				// center, where D is the center distance; since the centers share x, only y is
				// offset and the chord is horizontal.
				float y1 = b + (e - b) * (c * c - (f * f) + distance * distance) / (2 * distance * distance);
				float y2 = Mathf.Sqrt(c * c - (x1 - a) * (x1 - a) - (y1 - b) * (y1 - b));
				interPoint1.x = x1 - y2;
				interPoint1.y = y1;
				interPoint2.x = x1 + y2;
				interPoint2.y = y1;
			}

			else if ((!FloatEquals(a, d)) && (FloatEquals(b, e)))
			{
				float y1 = b = e;
				// Example: centers (0,0) and (8,0) with radii 5 and 5 give x1 = 8·64/128 = 4 and a
				// half-chord of √(25−16)=3, so the points are (4,−3) and (4,3).
				float x1 = a + (d - a) * (c * c - (f * f) + distance * distance) / (2 * distance * distance);
				float x2 = Mathf.Sqrt(c * c - (x1 - a) * (x1 - a) - (y1 - b) * (y1 - b));
				interPoint1.x = x1;
				interPoint1.y = y1 - x2;
				interPoint2.x = x1;
				interPoint2.y = y1 + x2;
			}

			else if ((!FloatEquals(a, d)) && (!FloatEquals(b, e)))
			{
				// General case: lineTK is the perpendicular slope, and the squared half-chord ty1
				// becomes an x step tx1 = √(ty1/(1+lineTK²)) along that perpendicular.
				float lineK = (e - b) / (d - a);
				float lineTK = (-1 / lineK);
				float x1 = a + (d - a) * (c * c - (f * f) + distance * distance) / (2 * distance * distance);
				float y1 = b + lineK * (x1 - a);
				float ty1 = c * c - (x1 - a) * (x1 - a) - (y1 - b) * (y1 - b);
				float tx1 = Mathf.Sqrt(ty1 / (1 + lineTK * lineTK));
				//x+tx1 y+k（x-x0）
				interPoint1.x = x1 - tx1;
				interPoint1.y = y1 + lineTK * (interPoint1.x - x1);
				interPoint2.x = x1 + tx1;
				interPoint2.y = y1 + lineTK * (interPoint2.x - x1);
			}

		}
        // Reached for every tangent or crossing case, so those all return true.
        return true;
    }
    //浮点类型 比较 
    bool FloatEquals(float f1, float f2)
    {
        // An absolute tolerance of 0.01, independent of the magnitude of the values compared.
        if (Mathf.Abs(f1 - f2) < 0.01f)
        {
            return true;
        }
        return false;
    }

}
