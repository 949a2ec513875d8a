/*
 * Builds an eight-way spatial tree over a square region and finds the node whose cell holds a
 * point. CreateTree either builds every node with createNode or, with diminish set, lays out a
 * grid of placeholder nodes through createNodeList and lets createNodeFromList link them, so a
 * lattice point reached by several branches becomes one shared node. Each level halves the step to
 * the children, so positions fall on a lattice of step halfWidth / 2^stopDepth around the root.
 * Search walks from Root using the HalfWidth left by the last build; the two traversals report
 * nodes through EnumEvent or a list.
 */
using System.Collections.Generic;

public class AStarTree<T>
{
    public delegate void enumHandler(AStarTreeNode<T> value);

    public AStarTreeNode<T> Root;
    /// <summary>
    /// Overwritten at every level of a build, so it ends as a leaf cell's half-size, halfWidth /
    /// 2^(stopDepth+1): 12.5 for halfWidth 100 and stopDepth 2. searchNode applies this one value
    /// to every node.
    /// </summary>
    public float HalfWidth;
    /// <summary>
    /// Nodes made by the last build: (8^(stopDepth+1)-1)/7 for a full tree, 73 at stopDepth 2; a
    /// diminished build counts each shared node once.
    /// </summary>
    public int NodeCount;
    public int SideCount;

    /// <summary>
    /// Diminished-build grid indexed [x + SideCount - 1][y + SideCount - 1] by lattice offset, so
    /// [SideCount - 1][SideCount - 1] is the root at (0,0).
    /// </summary>
    private List<List<AStarTreeNode<T>>> NodeList;

    public AStarTree()
    {
    }

    public event enumHandler EnumEvent;

    public void CreateTree(float xv, float yv, float halfWidth, int stopDepth, bool diminish = true)
    {
        NodeCount = 0;
        if (diminish)
        {
            createNodeList(xv, yv, halfWidth, stopDepth);
            Root = createNodeFromList(NodeList[SideCount - 1][SideCount - 1], 0, 0, 0, SideCount, xv, yv, halfWidth, stopDepth);
            // createNodeList reuses this list and appends rows, so without clearing, a later build
            // would index the old rows; nodes linked from Root remain.
            NodeList.Clear();
        }
        else
        {
            // The full build skips createNodeList, so it sets SideCount here.
            SideCount = (int)System.Math.Pow(2, stopDepth);
            Root = createNode(Root, 0, 0, 0, SideCount, xv, yv, halfWidth, stopDepth);
        }
    }

    /// <summary>
    /// Raises EnumEvent for each node before its children, in the order E, W, S, N, WN, EN, WS, ES.
    /// With no visited set, a shared node in a diminished tree is reported once per parent link.
    /// </summary>
    public void PreOrderTraverse()
    {
        preOrderTraverse(Root);
    }

    /// <summary>
    /// Breadth-first list from Root, children queued as E, W, S, N, EN, ES, WN, WS; shared nodes
    /// appear once per link and an empty tree gives an empty list.
    /// </summary>
    public List<AStarTreeNode<T>> LevelOrderTraverse()
    {
        List<AStarTreeNode<T>> levelOrder = new List<AStarTreeNode<T>>();
        if (Root == null)
        {
            return levelOrder;
        }
        Queue<AStarTreeNode<T>> nodeQueue = new Queue<AStarTreeNode<T>>();
        nodeQueue.Enqueue(Root);
        while (nodeQueue.Count > 0)
        {
            // Count changes while this loop dequeues and enqueues, but the queue is first-in
            // first-out, so the list still comes out in breadth-first order.
            for (int i = 0; i < nodeQueue.Count; i++)
            {
                AStarTreeNode<T> node = nodeQueue.Dequeue();
                levelOrder.Add(node);
                if (node.E != null)
                {
                    nodeQueue.Enqueue(node.E);
                }
                if (node.W != null)
                {
                    nodeQueue.Enqueue(node.W);
                }
                if (node.S != null)
                {
                    nodeQueue.Enqueue(node.S);
                }
                if (node.N != null)
                {
                    nodeQueue.Enqueue(node.N);
                }
                if (node.EN != null)
                {
                    nodeQueue.Enqueue(node.EN);
                }
                if (node.ES != null)
                {
                    nodeQueue.Enqueue(node.ES);
                }
                if (node.WN != null)
                {
                    nodeQueue.Enqueue(node.WN);
                }
                if (node.WS != null)
                {
                    nodeQueue.Enqueue(node.WS);
                }
            }
        }
        return levelOrder;
    }

    public AStarTreeNode<T> Search(float x, float y)
    {
        return searchNode(Root, x, y);
    }

    /// <summary>
    /// Makes a (2*SideCount - 1)-square grid, one node per lattice point a branch can reach:
    /// offsets summed down the levels are at most SideCount/2 + ... + 1 = SideCount - 1. stopDepth
    /// 2 gives SideCount 4 and a 7 by 7 grid.
    /// </summary>
    private void createNodeList(float x, float y, float halfWidth, int stopDepth)
    {
        if (NodeList == null)
        {
            NodeList = new List<List<AStarTreeNode<T>>>();
        }

        SideCount = (int)System.Math.Pow(2, stopDepth);//边长单位的个数     
        for (int i = -(SideCount - 1); i < SideCount; i++)
        {
            List<AStarTreeNode<T>> nodeRow = new List<AStarTreeNode<T>>();
            for (int j = -(SideCount - 1); j < SideCount; j++)
            {
                var node = new AStarTreeNode<T>(i, j, 0, 0, 0, default(T));
                nodeRow.Add(node);
            }
            NodeList.Add(nodeRow);
        }
    }

    /// <summary>
    /// Makes a new node at lattice (x, y) and world (xv, yv), then eight children half the current
    /// step away along each axis and diagonal. sideCount and halfWidth halve together, keeping
    /// lattice and world offsets in proportion; below stopDepth 0 a call returns null, so
    /// stopDepth-0 nodes are leaves.
    /// </summary>
    private AStarTreeNode<T> createNode(AStarTreeNode<T> current, int level, int x, int y, int sideCount, float xv, float yv, float halfWidth, int stopDepth, T value = default(T))
    {
        if (stopDepth < 0)
        {
            return null;
        }
        current = new AStarTreeNode<T>(x, y, level, xv, yv, value);

        NodeCount++;
        sideCount = (int)(sideCount * 0.5f);
        var width = halfWidth * 0.5f;
        HalfWidth = width;
        //东
        int xe = x + sideCount;
        int ye = y;
        float xve = xv + width;
        float yve = yv;
        current.E = createNode(current.E, level + 1, xe, ye, sideCount, xve, yve, width, stopDepth - 1);
        //西
        int xw = x - sideCount;
        int yw = y;
        float xvw = xv - width;
        float yvw = yv;
        current.W = createNode(current.W, level + 1, xw, yw, sideCount, xvw, yvw, width, stopDepth - 1);
        //南
        int xs = x;
        int ys = y - sideCount;
        float xvs = xv;
        float yvs = yv - width;
        current.S = createNode(current.S, level + 1, xs, ys, sideCount, xvs, yvs, width, stopDepth - 1);
        //北
        int xn = x;
        int yn = y + sideCount;
        float xvn = xv;
        float yvn = yv + width;
        current.N = createNode(current.N, level + 1, xn, yn, sideCount, xvn, yvn, width, stopDepth - 1);
        //西北
        int xwn = x - sideCount;
        int ywn = y + sideCount;
        float xvwn = xv - width;
        float yvwn = yv + width;
        current.WN = createNode(current.WN, level + 1, xwn, ywn, sideCount, xvwn, yvwn, width, stopDepth - 1);
        //东北
        int xen = x + sideCount;
        int yen = y + sideCount;
        float xven = xv + width;
        float yven = yv + width;
        current.EN = createNode(current.EN, level + 1, xen, yen, sideCount, xven, yven, width, stopDepth - 1);
        //西南
        int xws = x - sideCount;
        int yws = y - sideCount;
        float xvws = xv - width;
        float yvws = yv - width;
        current.WS = createNode(current.WS, level + 1, xws, yws, sideCount, xvws, yvws, width, stopDepth - 1);
        //东南
        int xes = x + sideCount;
        int yes = y - sideCount;
        float xves = xv + width;
        float yves = yv - width;
        current.ES = createNode(current.ES, level + 1, xes, yes, sideCount, xves, yves, width, stopDepth - 1);
        return current;
    }

    /// <summary>
    /// Same walk as createNode, but each child is the grid node at its lattice offset, so branches
    /// meeting at a point link one object. The first visit claims it through Available and sets
    /// Level and position; positions agree across paths since each is the root plus offset times
    /// halfWidth / SideCount. With halfWidth 100 and stopDepth 2, lattice (2, -1) is world (xv +
    /// 50, yv - 25).
    /// </summary>
    private AStarTreeNode<T> createNodeFromList(AStarTreeNode<T> current, int level, int x, int y, int sideCount, float xv, float yv, float halfWidth, int stopDepth, T value = default(T))
    {
        if (current.Available)
        {
            current.Available = false;
            current.Level = level;
            current.Xv = xv;
            current.Yv = yv;
            NodeCount++;
            if (stopDepth < 0)
            {
                return null;
            }

            sideCount = (int)(sideCount * 0.5f);
            var width = halfWidth * 0.5f;
            HalfWidth = width;
            //东
            int xe = x + sideCount;
            int ye = y;
            float xve = xv + width;
            float yve = yv;
            current.E = createNodeFromList(NodeList[xe + SideCount - 1][ye + SideCount - 1], level + 1, xe, ye, sideCount, xve, yve, width, stopDepth - 1);
            //西
            int xw = x - sideCount;
            int yw = y;
            float xvw = xv - width;
            float yvw = yv;
            current.W = createNodeFromList(NodeList[xw + SideCount - 1][yw + SideCount - 1], level + 1, xw, yw, sideCount, xvw, yvw, width, stopDepth - 1);
            //南
            int xs = x;
            int ys = y - sideCount;
            float xvs = xv;
            float yvs = yv - width;
            current.S = createNodeFromList(NodeList[xs + SideCount - 1][ys + SideCount - 1], level + 1, xs, ys, sideCount, xvs, yvs, width, stopDepth - 1);
            //北
            int xn = x;
            int yn = y + sideCount;
            float xvn = xv;
            float yvn = yv + width;
            current.N = createNodeFromList(NodeList[xn + SideCount - 1][yn + SideCount - 1], level + 1, xn, yn, sideCount, xvn, yvn, width, stopDepth - 1);
            //西北
            int xwn = x - sideCount;
            int ywn = y + sideCount;
            float xvwn = xv - width;
            float yvwn = yv + width;
            current.WN = createNodeFromList(NodeList[xwn + SideCount - 1][ywn + SideCount - 1], level + 1, xwn, ywn, sideCount, xvwn, yvwn, width, stopDepth - 1);
            //东北
            int xen = x + sideCount;
            int yen = y + sideCount;
            float xven = xv + width;
            float yven = yv + width;
            current.EN = createNodeFromList(NodeList[xen + SideCount - 1][yen + SideCount - 1], level + 1, xen, yen, sideCount, xven, yven, width, stopDepth - 1);
            //西南
            int xws = x - sideCount;
            int yws = y - sideCount;
            float xvws = xv - width;
            float yvws = yv - width;
            current.WS = createNodeFromList(NodeList[xws + SideCount - 1][yws + SideCount - 1], level + 1, xws, yws, sideCount, xvws, yvws, width, stopDepth - 1);
            //东南
            int xes = x + sideCount;
            int yes = y - sideCount;
            float xves = xv + width;
            float yves = yv - width;
            current.ES = createNodeFromList(NodeList[xes + SideCount - 1][yes + SideCount - 1], level + 1, xes, yes, sideCount, xves, yves, width, stopDepth - 1);
            return current;
        }
        // A node that another branch built first is linked as it stands; below the last level the
        // offset is zero and the node is this one again.
        return stopDepth < 0 ? null : current;
    }

    private void preOrderTraverse(AStarTreeNode<T> current)
    {
        if (current != null)
        {
            if (EnumEvent != null)
            {
                EnumEvent(current);
            }
            preOrderTraverse(current.E);
            preOrderTraverse(current.W);
            preOrderTraverse(current.S);
            preOrderTraverse(current.N);
            preOrderTraverse(current.WN);
            preOrderTraverse(current.EN);
            preOrderTraverse(current.WS);
            preOrderTraverse(current.ES);
        }
    }

    /// <summary>
    /// Tests the point against ±HalfWidth around the node, lower edges inclusive and upper
    /// exclusive, else steps toward it and returns null on a missing child. Root (0,0), halfWidth
    /// 100, stopDepth 2: HalfWidth is 12.5, and (60, 10) lies east, moves E to (50, 0), and falls
    /// in [37.5, 62.5) there.
    /// </summary>
    private AStarTreeNode<T> searchNode(AStarTreeNode<T> current, float x, float y)
    {
        if (current != null)
        {
            var minX = current.Xv - HalfWidth;
            var maxX = current.Xv + HalfWidth;
            var minY = current.Yv - HalfWidth;
            var maxY = current.Yv + HalfWidth;
            if (x >= minX && x < maxX)
            {
                if (y >= minY && y < maxY)
                {
                    return current;
                }
                else if (y < minY)
                {
                    return searchNode(current.S, x, y);
                }
                else
                {
                    return searchNode(current.N, x, y);
                }
            }
            else if (x < minX)
            {
                if (y >= minY && y < maxY)
                {
                    return searchNode(current.W, x, y);
                }
                else if (y < minY)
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
                if (y >= minY && y < maxY)
                {
                    return searchNode(current.E, x, y);
                }
                else if (y < minY)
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
}
