/*
 * Builds a flat filled mesh for a three- or four-cornered shape, creating the mesh components and
 * a material from the Block shader in Start. One of the SetPoints overloads must run before Start
 * so the corners and color are in place. The corners come from the Vector3 list when it has
 * entries; otherwise they come from the local positions of the point objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraphBlock : MonoBehaviour {

    Color _color;
    List<GameObject> Points = new List<GameObject>();
    List<Vector3> posList = new List<Vector3>();

    private void Start()
    {
        gameObject.AddComponent<MeshFilter>();
        gameObject.AddComponent<MeshRenderer>();
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        meshRenderer.receiveShadows = false;
        Material m = new Material(Resources.Load<Shader>("Shader/Block"));
        meshRenderer.material = m;
        m.color = _color;
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        Vector3[] vertices = new Vector3[Points.Count];
        if(posList.Count > 0)
        {
            vertices = posList.ToArray();
        }
        else
        {
            for (int i = 0; i < Points.Count; i++)
            {
                vertices[i] = Points[i].transform.localPosition;
            }
        }
        int[] triagles = null;
        if (vertices.Length == 3)
        {
            triagles = new int[3] { 0, 1, 2 };
        }
        else if (vertices.Length == 4)
        {
            // Four corners are split into two triangles that share the 0–2 diagonal, so the
            // corners must be listed in order around the shape.
            triagles = new int[6] { 0, 1, 2, 0, 2, 3 };
        }
        mesh.vertices = vertices;
        mesh.triangles = triagles;
    }
    
    public void SetPoints(List<GameObject> pointList, Color color)
    {
        _color = color;
        // White acts as a marker for the default color: three corners get GRAPH_BLOCK1, four get
        // GRAPH_BLOCK2.
        if (_color == Color.white)
        {
            _color = ColorModel.GRAPH_BLOCK1;
            if (pointList != null && pointList.Count == 4)
                _color = ColorModel.GRAPH_BLOCK2;
        }
        Points = pointList;
    }

    public void SetPoints(List<Vector3> pointList, Color color)
    {
        _color = color;
        if (_color == Color.white)
        {
            _color = ColorModel.GRAPH_BLOCK1;
            if (pointList != null && pointList.Count == 4)
                _color = ColorModel.GRAPH_BLOCK2;
        }
        posList = pointList;
    }
}
