/*
 * Samples a square of grid points around the origin against the nav mesh and maps world x/z to the
 * nearest point. Init fills the sorted coordinate array and GridList, rows by y and columns by x,
 * and must run before Search or Get, which read GridList[0].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// One grid point: world x and z kept as X and Y, whether nav mesh lies near it, and UnitIDs, the
/// units in its cell as kept by Unit.CheckNode.
/// </summary>
public class NodeData
{
    public float X;
    public float Y;
    public bool Available;
    public int UnitID;
    public List<int> UnitIDs = new List<int>();

    public NodeData(float x, float y)
    {
        X = x;
        Y = y;
    }
}

public class GridGraph: MonoBehaviour
{
    public float HalfWidth = 100f;
    public float GridSpacing = 1f;

    private float[] CoordinateSystem;//坐标系
    private float CoordinateMin;    

    private List<List<NodeData>> GridList = new List<List<NodeData>>();

    private Vector3 _tempPosition = Vector3.zero;

    public void Init()
    {
        GridList.Clear();

        // HalfWidth 100 and GridSpacing 1 give sideCount 200, CoordinateMin -100 and 201
        // coordinates from -100 to 100, used for both axes.
        int sideCount = (int)(HalfWidth / GridSpacing) * 2; //边长内几个单位
        CoordinateMin = -sideCount * GridSpacing * 0.5f;    //最小坐标数

        CoordinateSystem = new float[sideCount + 1];        //生成坐标系数组
        float cv = CoordinateMin;
        for (int i = 0; i <= sideCount; i++)                 //填充坐标系数
        {
            CoordinateSystem[i] = cv;
            cv += GridSpacing;
        }

        float xv = CoordinateMin;                           //预备初始坐标位置
        float yv = CoordinateMin;                           //预备初始坐标位置
        for (int i = 0; i <= sideCount; i++)                 //生成节点数据
        {
            xv = CoordinateMin;
            List<NodeData> nodeRow = new List<NodeData>();
            for (int j = 0; j <= sideCount; j++)
            {
                var node = new NodeData(xv, yv);
                _tempPosition.x = node.X;
                _tempPosition.z = node.Y;

                NavMeshHit sourceNavMeshHit = new NavMeshHit();
                // The sample point has height 0, as _tempPosition.y is never set, and counts only
                // nav mesh within a quarter spacing.
                node.Available = NavMesh.SamplePosition(_tempPosition, out sourceNavMeshHit, GridSpacing * 0.25f, NavMesh.AllAreas);

                nodeRow.Add(node);
                xv += GridSpacing;
            }
            GridList.Add(nodeRow);
            yv += GridSpacing;
        }
    }

    public NodeData Search(float x, float y)
    {
        int wv = BinarySearch(x);
        int hv = BinarySearch(y);       
        if (wv >= 0 && wv < GridList[0].Count && hv >= 0 && hv < GridList.Count)
        {
            return GridList[hv][wv];
        }
        else
        {
            return null;
        }
    }

    public NodeData Get(float x, float y)
    {
        // Rounds instead of searching: with spacing 1 and HalfWidth 100, x = 3.4 gives
        // (int)(103.9) = 103, the column at coordinate 3.
        int wv = (int)(x + 0.5f - CoordinateMin);
        int hv = (int)(y + 0.5f - CoordinateMin);
        if (wv >= 0 && wv < GridList[0].Count && hv >= 0 && hv < GridList.Count)
        {
            return GridList[hv][wv];
        }
        else
        {
            return null;
        }      
    }

    /// <summary>
    /// Returns the index whose coordinate lies within half a step of value, lower bound inclusive,
    /// or -1 outside the grid: 3.49 maps to coordinate 3, 3.5 to 4.
    /// </summary>
    private int BinarySearch(float value) //在坐标系数组寻找对应的索引
    {
        int low = 0;  //查找范围的下限
        int high = CoordinateSystem.Length - 1;//查找范围的上限
        int mid;
        float halfStep = GridSpacing * 0.5f;
        //3.限定查找方位
        while (low <= high)
        {
            //2.定制中间数
            mid = (int)((low + high) * 0.5f);
            if (value >= CoordinateSystem[mid] + halfStep)
            {
                low = mid + 1;//向右侧查找
            }
            else if (value < CoordinateSystem[mid] - halfStep)
            {
                high = mid - 1;//向左侧查找
            }
            else
            {
                return mid;
            }
        }
        return -1;
    }

    public void Start()
    {
    }

}
