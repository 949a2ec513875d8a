/*
 * Tests the Base library's spatial trees and its state machine. The quad tree and A* tree tests
 * pin down how CreateTree lays out node centres and half widths for a width and depth, and how
 * Search maps a point to a node. The state machine test checks the order of Enter, Exit and Update
 * calls and how duplicate or unknown ids are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Base;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void QuadTreeSearchFindsTheNodeCentredOnThePoint()
    {
        var tree = new QuadTree<int>();
        // Width 8 is the root's half width; depth 3 gives three levels below the root, each four
        // times the last, so EnumEvent fires 1 + 4 + 16 + 64 = 85 times.
        tree.CreateTree(0, 0, 8, 3);
        int nodes = 0;
        tree.EnumEvent += node => nodes++;
        tree.EnumTree();
        Assert.Equal(1 + 4 + 16 + 64, nodes);

        // Search returns the node centred exactly on the point. Traced: root (0,0) half 8, child
        // (-4,4) half 4, grandchild (-2,6) half 2; and (4,-4) half 4, (2,-6) half 2, (3,-5) half
        // 1. A point that is no centre, like (1,0), or outside the tree gives null.
        Assert.Same(tree.Root, tree.Search(0, 0));
        QuadTreeNode<int> inner = tree.Search(-2, 6), leaf = tree.Search(3, -5);
        Assert.Equal((-2f, 6f, 2f), (inner.X, inner.Y, inner.halfWidth));
        Assert.Equal((3f, -5f, 1f), (leaf.X, leaf.Y, leaf.halfWidth));
        Assert.Null(tree.Search(1, 0));
        Assert.Null(tree.Search(9, 9));

        // in a tree one unit wide the children sit half a unit off the centre
        var small = new QuadTree<int>();
        small.CreateTree(0, 0, 1, 2);
        QuadTreeNode<int> quarter = small.Search(0.5f, -0.5f);
        Assert.Equal((0.5f, -0.5f, 0.5f), (quarter.X, quarter.Y, quarter.halfWidth));
        // The second level halves again: (-0.5,0.5) then its child (-0.75,0.75) with half width
        // 0.25.
        Assert.Equal(0.25f, small.Search(-0.75f, 0.75f).halfWidth);
    }

    [Fact]
    public void AStarTreeSearchFindsTheCellThatHoldsThePoint()
    {
        // without diminishing, every node has all eight neighbours below it
        var full = new AStarTree<int>();
        // Without diminishing, width 8 and depth 2 give cells of half width 1; each sample point
        // from -6.5 to 6.5 must land in a node whose cell spans Xv - 1 up to but not including Xv
        // + 1 on both axes, and 7.5 lies past the covered edge at 7.
        full.CreateTree(0, 0, 8, 2, false);
        Assert.Equal(1f, full.HalfWidth);
        for (float x = -6.5f; x < 7f; x += 1f)
        {
            for (float y = -6.5f; y < 7f; y += 1f)
            {
                AStarTreeNode<int> node = full.Search(x, y);
                Assert.True(node.Xv - 1 <= x && x < node.Xv + 1 && node.Yv - 1 <= y && y < node.Yv + 1);
            }
        }
        Assert.Null(full.Search(7.5f, 0f));

        // diminished, each cell of the 7 x 7 grid is one node
        var tree = new AStarTree<int>();
        // Diminished, the 49 nodes have distinct centres, so no cell is built twice; the centres
        // step by 2 from -6 to 6, and 5.5 falls in [5,7) while 0.5 falls in [-1,1), giving the
        // cell at (6,0).
        tree.CreateTree(0, 0, 8, 2);
        List<AStarTreeNode<int>> nodes = tree.LevelOrderTraverse();
        Assert.Equal(49, tree.NodeCount);
        Assert.Equal(49, nodes.Select(n => (n.Xv, n.Yv)).Distinct().Count());
        AStarTreeNode<int> found = tree.Search(5.5f, 0.5f);
        Assert.Equal((6f, 0f), (found.Xv, found.Yv));
        // the cell between the centre and the north-east child was built by the east child's branch
        found = tree.Search(2.5f, 2.5f);
        Assert.Equal((2f, 2f), (found.Xv, found.Yv));
    }

    /// <summary>
    /// A state that writes each callback with its id into a shared log, so the order the machine
    /// calls them can be read back.
    /// </summary>
    class Step : State
    {
        public readonly List<string> Log;
        public Step(int id, List<string> log) : base(id) { Log = log; }
        public override void Enter() { Log.Add(Id + " enter"); }
        public override void Exit() { Log.Add(Id + " exit"); }
        public override void Update() { Log.Add(Id + " update"); }
        public override void OnRefreshLanguage() { Log.Add(Id + " language"); }
    }

    [Fact]
    public void StateMachineExitsTheCurrentStateEntersTheNextAndUpdatesOnlyIt()
    {
        var log = new List<string>();
        var machine = new StateMachine();
        var first = new Step(1, log);
        machine.RegisterState(first);
        machine.RegisterState(new Step(2, log));
        // A second state with id 1 writes to its own list; GetState(1) later returns the first, so
        // the duplicate registration is ignored.
        machine.RegisterState(new Step(1, new List<string>()));

        machine.ChangeState(1);
        machine.Update();
        machine.ChangeState(2);
        // Id 3 was never registered, so this change is ignored and the next Update still goes to
        // state 2; leaving 1 logged its Exit before 2's Enter.
        machine.ChangeState(3);
        machine.Update();
        Assert.Equal(new[] { "1 enter", "1 update", "1 exit", "2 enter", "2 update" }, log);
        Assert.Equal(2, machine.CurStateId);
        Assert.Same(first, machine.GetState(1));

        log.Clear();
        // OnRefreshLanguage reaches every registered state, not just the current one, here in the
        // order they were registered.
        machine.OnRefreshLanguage();
        Assert.Equal(new[] { "1 language", "2 language" }, log);
        // Once 1 is unregistered, changing to it is ignored and the machine stays on 2.
        machine.UnregisterState(1);
        machine.ChangeState(1);
        Assert.Equal(2, machine.CurStateId);
        Assert.Null(machine.GetState(1));
    }
}
