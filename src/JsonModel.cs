/*
 * Data shapes for stage files, in two families. The property-based classes describe a stage's
 * points, lines, angles, graphs and missions. The [System.Serializable] field-based classes record
 * placed objects with positions, angles, colors and lengths. Both families refer to other entries
 * through string arrays rather than nested objects, and StageJsonData gathers the field-based
 * arrays together with a scale.
 */
using UnityEngine;

public class JsonModel
{
    /// <summary>
    /// Coordinates here are doubles, whereas the field-based classes use float Vector2.
    /// </summary>
    public class PointJson
    {
        public string name { get; set; }

        public double x { get; set; }

        public double y { get; set; }
    }
    public class LineJson
    {
        public string[] points { get; set; }

        public int type { get; set; }
    }

    public class AngleJson
    {
        public string[] points { get; set; }

        public int type { get; set; }
    }

    public class GraphJson
    {
        public string[] points { get; set; }

        public string[] lines { get; set; }

        public string[] angles { get; set; }

        public int first { get; set; }

        public int finish { get; set; }
    }

    public class MissionJson
    {
        /// <summary>
        /// A public field, unlike the properties around it.
        /// </summary>
        public int mission;
    }

    public class StageJson
    {
        public int num { get; set; }
        /// <summary>
        /// 定义点
        /// </summary>
        public PointJson[] points { get; set; }
        /// <summary>
        /// 定义线
        /// </summary>
        public LineJson[] lines { get; set; }
        /// <summary>
        /// 定义角
        /// </summary>
        public AngleJson[] angles { get; set; }
        /// <summary>
        /// 定义图形
        /// </summary>
        public GraphJson[] graphs { get; set; }
        /// <summary>
        /// 任务
        /// </summary>
        public MissionJson[] missions { get; set; }
    }
    /// <summary>
    /// Unity's serializer handles public fields of [System.Serializable] classes and writes Vector2
    /// and Color as nested x/y and r/g/b/a values.
    /// </summary>
    [System.Serializable]
    public class LineJsonData
    {
        public Vector2 position;
        public float angle;
        public float length;
        public string[] point;
        /// <summary>
        /// Each line carries its own array of parallel-line records.
        /// </summary>
        public ParallelLinesJsonData[] parallelLines;
    }
    [System.Serializable]
    public class ParallelLinesJsonData
    {
        public Color color;
        public string group;
        public float sliderValue;
        public float sliderWidth;
    }
    [System.Serializable]
    public class PointJsonData
    {
        public Vector2 position;
        public string name;
        public bool hide;
    }
    [System.Serializable]
    public class AngleJsonData
    {
        public Vector2 position;
        public float angle;
        public Color color;
        public int rightAngle;
        public float fillAmount;
        public string[] point;
        public string GroupKey;
    }
    [System.Serializable]
    public class LineButtonJsonData
    {
        public Vector2 position;
        public float angle;
        public float length;
        public Color color;
        public string[] point;
        public string GroupKey;
    }
    [System.Serializable]
    public class CircleJsonData
    {
        public Vector2 position;
        public float radius;
        public string centerPoint;
        public string[] point;
    }

    [System.Serializable]
    public class GraphIconJsonData
    {
        public Vector2 position;
        public float angle;
        public string iconType;
        public string[] point;
    }
    [System.Serializable]
    public class StageJsonData
    {
        /// <summary>
        /// Starts at 1.0, so an instance that never receives a scale keeps 1.0.
        /// </summary>
        public float scale = 1.0f;

        public LineJsonData[] line;
        public PointJsonData[] point;
        public AngleJsonData[] angle;
        public CircleJsonData[] circle;
        public LineButtonJsonData[] lineButton;
        public GraphIconJsonData[] graphIcon;
    }
}
