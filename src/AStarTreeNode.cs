public class AStarTreeNode<T> {
    /// <summary>
    /// X
    /// </summary>
    public int X;
    /// <summary>
    /// Y
    /// </summary>
    public int Y;
    /// <summary>
    /// Level
    /// </summary>
    public int Level;
    /// <summary>
    /// xv: the x of the node's centre
    /// </summary>
    public float Xv;
    /// <summary>
    /// yv: the y of the node's centre
    /// </summary>
    public float Yv;
    /// <summary>
    /// 可通行？
    /// </summary>
    public bool Available;
    public AStarTreeNode<T> E;
    public AStarTreeNode<T> W;
    public AStarTreeNode<T> S;
    public AStarTreeNode<T> N;
    public AStarTreeNode<T> EN;
    public AStarTreeNode<T> WN;
    public AStarTreeNode<T> ES;
    public AStarTreeNode<T> WS;
    internal T Value;

    internal AStarTreeNode(int x,int y, int level, float xv, float yv, T value)
    {
        X = x;
        Y = y;
        Level = level;
        Xv = xv;
        Yv = yv;
        Available = true;
        Value = value;
    }
}

class TempNodeValue
{
    public bool HaveNot = true;
}
