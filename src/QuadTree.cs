/// <summary>
/// Builds a complete four-way tree of square cells and finds nodes by their exact centre. Each node
/// gets four children centred at plus or minus half its halfWidth on both axes down to stopDepth,
/// so a tree holds (4^(stopDepth+1)-1)/3 nodes and stopDepth 0 is a single leaf. searchNode moves
/// quadrant by quadrant toward the point, and EnumTree raises EnumEvent for each node, parent
/// before children in the order WN, EN, WS, ES.
/// </summary>
public class QuadTreeNode<T>
{
    internal T Value;
    public float X;
    public float Y;
    public float halfWidth;

    public QuadTreeNode<T> EN;
    public QuadTreeNode<T> WN;
    public QuadTreeNode<T> ES;
    public QuadTreeNode<T> WS;

    internal QuadTreeNode(float x, float y, float halfWidth, T value)
    {
        X = x;
        Y = y;
        this.halfWidth = halfWidth;
        Value = value;
    }
}

public class QuadTree<T>
{
    public delegate void enumHandler(QuadTreeNode<T> node);

    public QuadTreeNode<T> Root;

    public QuadTree()
    {
    }

    public event enumHandler EnumEvent;

    public void CreateTree(float x, float y, float halfWidth, int stopDepth)
    {
        // Root is replaced by a new tree on each call.
        Root = createNode(Root, x, y, halfWidth, stopDepth);
    }

    public QuadTreeNode<T> Search(float x, float y)
    {
        return searchNode(Root, x, y);
    }

    public void EnumTree()
    {
        enumGrid(Root);
    }

    private QuadTreeNode<T> createNode(QuadTreeNode<T> current, float x, float y, float halfWidth, int stopDepth, T value = default(T))
    {
        if (stopDepth < 0)
        {
            return null;
        }
        current = new QuadTreeNode<T>(x, y, halfWidth, value);
        float width = halfWidth * 0.5f;
        //开辟左上角节点
        float xwn = x - width;
        float ywn = y + width;
        current.WN = createNode(current.WN, xwn, ywn, width, stopDepth - 1);
        //开辟右上角节点
        float xen = x + width;
        float yen = y + width;
        current.EN = createNode(current.EN, xen, yen, width, stopDepth - 1);
        //开辟左下角节点
        float xws = x - width;
        float yws = y - width;
        current.WS = createNode(current.WS, xws, yws, width, stopDepth - 1);
        //开辟右下角节点
        float xes = x + width;
        float yes = y - width;
        current.ES = createNode(current.ES, xes, yes, width, stopDepth - 1);
        return current;
    }

    /// <summary>
    /// Matches only exact centres by float equality. Root (0,0), halfWidth 100, stopDepth 1 has
    /// children at (±50, ±50): (-50, 50) goes WN and matches; (-40, 50) reaches WN, shares its Y of
    /// 50 and returns null, as does any point on a node's horizontal or vertical line but off its
    /// centre.
    /// </summary>
    private QuadTreeNode<T> searchNode(QuadTreeNode<T> current, float x, float y)
    {
        if (current != null)
        {
            if (current.X == x)
            {
                return current.Y == y ? current : null;
            }
            else if (current.X > x)
            {
                if (current.Y == y)
                {
                    return null;
                }
                else if (current.Y > y)
                {
                    return searchNode(current.WS, x, y);
                }
                else
                {
                    return searchNode(current.WN, x, y);
                }
            }
            else
            {
                if (current.Y == y)
                {
                    return null;
                }
                else if (current.Y > y)
                {
                    return searchNode(current.ES, x, y);
                }
                else
                {
                    return searchNode(current.EN, x, y);
                }
            }
        }

        return null;
    }

    private void enumGrid(QuadTreeNode<T> current)
    {
        if (current != null)
        {
            if (EnumEvent != null)
            {
                EnumEvent(current);
            }
            enumGrid(current.WN);
            enumGrid(current.EN);
            enumGrid(current.WS);
            enumGrid(current.ES);
        }
    }
}
