/*
 * Unit tests for the round's rules, each building its own scene. Sandbox resets traffic, starts
 * the game and puts a fresh initialised grid in place. Car creates and starts a car of a given
 * control type, optionally with a convoy of followers, and Meet moves one car onto another and
 * steps one frame so that their contact is resolved. The facts then check what a meeting does to
 * Force and Leader, how followers fill formation sites, how traffic spawns in waves up to a cap,
 * how settlement ranks and rewards players, and how the grid answers lookups. Sandbox has to run
 * before Car, which relies on the started game and its grid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Base;
using ControlType = CharacterSetting.CharacterControlType;

// The rules a round rests on, with cars placed by the test on a grid of their own.
public class RoundRuleTests
{
    /// <summary>
    /// The traffic manager is paused and uninitialised before GameRun.Start, so that traffic from
    /// an earlier test is dropped. The grid is then replaced with a new initialised GridGraph.
    /// </summary>
    static void Sandbox()
    {
        NPCManager.Instance.Pause();
        NPCManager.Instance.UnInit();
        GameRun.Start();
        Game.App.CpGridGraph = new GameObject("Grid").AddComponent<GridGraph>();
        Game.App.CpGridGraph.Init();
    }

    static Character Car(ControlType type, Vector3 position, int followers = 0)
    {
        // NPC cars take the setting named NPC, and every other control type takes the player
        // setting of the first asset id. The requested control type is then written over whatever
        // the setting held.
        CharacterSetting setting = type == ControlType.NPC ? CarCfg.GetNPCSetting("NPC") : CarCfg.GetPlayerSetting(CarCfg.GetAssetIDs()[0]);
        setting.ControlType = type;
        Character car = CharacterManager.Instance.GetCharacter(CharacterManager.Instance.CreateCharacter(setting));
        car.ThisTransform.position = position;
        // The car is played before followers are spawned for it. One frame is stepped at the end,
        // so the car and any followers have been through a frame before the test reads them.
        car.Play();
        if (followers > 0)
        {
            NPCManager.Instance.SpawnCarForPlayer(car, followers);
        }
        Engine.Frame();
        return car;
    }

    /// <summary>
    /// Moves car exactly onto other and steps one frame, in which the game resolves the contact.
    /// Callers that need the cars apart again must move them back themselves, as the first fact
    /// does.
    /// </summary>
    static void Meet(Unit car, Unit other)
    {
        car.ThisTransform.position = other.ThisTransform.position;
        Engine.Frame();
    }

    static List<Character> Followers(Unit leader)
    {
        // The list is in the manager's character order, which the tests index into.
        return CharacterManager.Instance.Characters.Where(c => c.Leader == leader).ToList();
    }

    [Fact]
    public void TrafficJoinsTheCarItMeetsAndEqualCarsPass()
    {
        Sandbox();
        Character player = Car(ControlType.Player, new Vector3(10, 0, 0));
        Character other = Car(ControlType.Player, new Vector3(-10, 0, 0));
        Character traffic = Car(ControlType.NPC, new Vector3(0, 0, 10));
        int attached = 0;
        traffic.AttachedEvent += _ => attached++;

        // Two player cars of force 1 meet. With equal forces neither takes the other, and the
        // force stays 1.
        Meet(other, player);
        Assert.True(player.Leader == null && other.Leader == null && player.Force == 1);
        // Other is moved away again, so that the traffic car, moved onto player next, meets player
        // alone.
        other.ThisTransform.position = new Vector3(-10, 0, 0);
        Meet(traffic, player);
        Assert.Same(player, traffic.Leader);
        // A car that has joined a convoy has its navigation agent switched off.
        Assert.False(traffic.ThisAgent.enabled);
        // The traffic car joins, and a new one is appended in its place (NPCManager.AppendCharacter).
        Assert.Equal(3, player.Force);
        // AttachedEvent fires once for the single join.
        Assert.Equal(1, attached);
    }

    [Fact]
    public void AStrongerConvoyTakesAWeakerOnesCarsAndKillsACarWithoutFollowers()
    {
        Sandbox();
        Character strong = Car(ControlType.Player, new Vector3(30, 0, 0), 3);
        Character weak = Car(ControlType.Player, new Vector3(-30, 0, 0), 1);
        Character user = Car(ControlType.Main, new Vector3(0, 0, 30));
        var killed = new List<(Character, Character)>();
        weak.KilledEvent += (killer, dead) => killed.Add((killer, dead));
        user.KilledEvent += (killer, dead) => killed.Add((killer, dead));

        // The weak convoy's only follower meets a follower of the strong convoy. Weak falls from 2
        // to 1, and strong is expected to rise by two, from 4 to 6.
        Meet(Followers(weak)[0], Followers(strong)[0]);
        Assert.Equal(1, weak.Force);
        Assert.Equal(4 + 2, strong.Force);

        // Weak, now without followers, meets strong and is taken in. It becomes a follower of
        // strong and its control type is switched to NPC.
        Meet(weak, strong);
        Assert.Same(strong, weak.Leader);
        Assert.Equal(ControlType.NPC, weak.Setting.ControlType);
        // The user car meets one of strong's followers, and the expected leader is strong itself.
        // Contact with any car of a convoy counts for the convoy's leader.
        Meet(user, Followers(strong)[0]);
        Assert.Same(strong, user.Leader);
        // KilledEvent passes the killer and then the dead car, and fires for weak and then for
        // user.
        Assert.Equal(2, killed.Count);
        Assert.Same(weak, killed[0].Item2);
        Assert.Same(user, killed[1].Item2);
        // The reported killer may be strong or one of its followers, so its Leader is used when
        // set.
        Assert.Equal(strong, killed[0].Item1.Leader ?? killed[0].Item1);
    }

    [Fact]
    public void CarsOfOneConvoyIgnoreEachOther()
    {
        Sandbox();
        Character leader = Car(ControlType.Player, Vector3.zero, 3);
        List<Character> followers = Followers(leader);
        // Two followers of one leader meet, and then a follower meets its own leader. Force stays
        // at 4, the leader plus 3, and every follower keeps the same leader.
        Meet(followers[0], followers[1]);
        Meet(followers[2], leader);
        Assert.Equal(4, leader.Force);
        Assert.All(followers, f => Assert.Same(leader, f.Leader));
    }

    [Fact]
    public void FollowersTakeSitesRingByRingBehindTheLeaderAndKeepThemAsItMoves()
    {
        Sandbox();
        Character leader = Car(ControlType.Player, Vector3.zero, 8);
        List<Character> followers = Followers(leader);
        List<Vector3> offsets = followers.Select(f => f.ThisTransform.position - leader.ThisTransform.position).ToList();
        // Offsets are rounded to tenths on x and z, so that float noise cannot split one site into
        // two. All eight followers must hold distinct sites.
        Assert.Equal(8, offsets.Select(o => new Vector2((float)System.Math.Round(o.x * 10), (float)System.Math.Round(o.z * 10))).Distinct().Count());
        // Six sites lie on a ring of radius 2 and the other two on a ring of radius 4, so the
        // first ring is filled before the next is used. One site is directly behind the leader at
        // z -2.
        Assert.Equal(6, offsets.Count(o => Mathf.Abs(o.magnitude - 2f) < 0.01f));
        Assert.Equal(2, offsets.Count(o => Mathf.Abs(o.magnitude - 4f) < 0.01f));
        Assert.Contains(offsets, o => (o - new Vector3(0, 0, -2)).magnitude < 0.01f);

        // After the leader jumps and two seconds run, each follower is expected back within 0.05
        // of its earlier offset. The offsets list keeps the same index as followers.
        leader.ThisTransform.position = new Vector3(10, 0, 5);
        Engine.Run(2f);
        for (int i = 0; i < followers.Count; i++)
        {
            Assert.True((followers[i].ThisTransform.position - leader.ThisTransform.position - offsets[i]).magnitude < 0.05f);
        }

        // Detaching a follower clears its site's Unit. A car attached next and settled by one
        // Update takes that same freed site.
        GroupFormation.SiteData site = followers[0].FormationSite;
        leader.SubordinateGroup.Detach(followers[0]);
        Assert.Null(site.Unit);
        Character next = Car(ControlType.NPC, new Vector3(-20, 0, 0));
        leader.SubordinateGroup.Attach(next);
        leader.SubordinateGroup.Update();
        Assert.Same(site, next.FormationSite);
    }

    [Fact]
    public void TrafficComesInWavesAtTheTrafficPointsInTurnUpToTheCap()
    {
        Sandbox();
        // The traffic points are replaced by four of the test's own at z 50. For i from 0 to 3
        // their x is 40 * i - 60, that is -60, -20, 20 and 60.
        Game.App.DpNPCs.Clear();
        for (int i = 0; i < 4; i++)
        {
            Transform point = new GameObject("DP" + i).transform;
            point.position = new Vector3(40 * i - 60, 0, 50);
            Game.App.DpNPCs.Add(point);
        }
        System.Func<int> traffic = () => CharacterManager.Instance.Characters.Count(c => c.Setting.ControlType == ControlType.NPC);
        System.Action<float> run = seconds =>
        {
            // Frames are stepped and OnIdle is called until the given seconds of game time have
            // passed.
            for (float end = Time.time + seconds; Time.time < end; )
            {
                Engine.Frame();
                NPCManager.Instance.OnIdle();
                // Only the spawning is under test: the cars stand still.
                CharacterManager.Instance.Characters.ForEach(c => c.IsStart = false);
            }
        };
        NPCManager.Instance.Init();
        NPCManager.Instance.Start();
        run(0.02f);
        // The first wave, within 0.02 seconds of the start, is expected to hold 90 to 99 cars.
        int wave = traffic();
        Assert.InRange(wave, 90, 99);
        // Each car is grouped by the index of the point within 1 unit of it. FindIndex gives -1
        // for a car near no point, which adds a key and fails the next check.
        var atPoints = CharacterManager.Instance.Characters.Where(c => c.Setting.ControlType == ControlType.NPC)
            .GroupBy(c => Game.App.DpNPCs.FindIndex(p => (p.position - c.ThisTransform.position).magnitude < 1f)).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3 }, atPoints.Select(g => g.Key).OrderBy(k => k));
        // Points are used in turn, so the counts per point differ by at most one.
        Assert.True(atPoints.Max(g => g.Count()) - atPoints.Min(g => g.Count()) <= 1);

        // No new wave comes in the next 1.4 seconds, but one does come within the following 1.3
        // seconds.
        run(1.4f);
        Assert.Equal(wave, traffic());
        run(1.3f);
        Assert.InRange(traffic() - wave, 90, 99);

        // The wave that passes the cap is the last.
        run(40f);
        // After 40 more seconds the count exceeds 1200 by less than one wave, and 5 further
        // seconds add nothing. The wave that crosses 1200 is spawned whole, and none follows it.
        int capped = traffic();
        Assert.InRange(capped, 1201, 1200 + 99);
        run(5f);
        Assert.Equal(capped, traffic());

        // a spawn task tells its subscriber the new car
        var spawn = new SpawnNPCTask { Setting = CarCfg.GetNPCSetting("NPC"), Position = new Vector3(7, 0, 7) };
        int created = 0;
        // CreatedEvent is assigned rather than added to. It receives the UID of the new car, which
        // is resolved through CharacterManager to check the task's position.
        spawn.CreatedEvent = uid => created = uid;
        spawn.Start();
        Assert.Equal(new Vector3(7, 0, 7), CharacterManager.Instance.GetCharacter(created).ThisTransform.position);
    }

    [Fact]
    public void RankPutsTheStrongestFirstAndTheKilledLastAndSettlementRewardsByPlace()
    {
        PlayState ps = Round.Load();
        GameRule rule = ps.gameRule;
        // Followers of 2, 0, 4, 1 and 6 give the five players forces of 3, 1, 5, 2 and 7, each
        // leader counting itself. The cars are placed 30 apart along x.
        int[] followers = { 2, 0, 4, 1, 6 };
        List<Character> cars = rule.Players.Select(p => p.Character).ToList();
        for (int i = 0; i < 5; i++)
        {
            cars[i].ThisTransform.position = new Vector3(30 * i, 0, 0);
            NPCManager.Instance.SpawnCarForPlayer(cars[i], followers[i]);
        }
        // The strongest player, at 7, is marked killed, so Settlement ranks it last. The expected
        // order is 5, 3, 2, 1 and then 7, with rewards of 30, 20, 10, 1 and 1 by place.
        rule.Players.Single(p => p.Character.Force == 7).BeKilled = true;

        rule.Settlement();
        Assert.Equal(new[] { 5, 3, 2, 1, 7 }, rule.Players.Select(p => p.Character.Force));
        Assert.Equal(new[] { 30, 20, 10, 1, 1 }, rule.Players.Select(p => p.RewardCount));
        // FinalScore is the user's force, and FinalRank is the user's one-based place in Players.
        Assert.Equal(ps.CpUser.Force, rule.FinalScore);
        Assert.Same(ps.CpUser, rule.Players[rule.FinalRank - 1].Character);

        // Once the user is killed too, its score is 0 and it falls to place 4 or 5. The two killed
        // players then fill the last two places.
        rule.Players.Single(p => p.Character == ps.CpUser).BeKilled = true;
        rule.Settlement();
        Assert.Equal(0, rule.FinalScore);
        Assert.True(rule.FinalRank >= 4);
        Assert.True(rule.Players.Skip(3).All(p => p.BeKilled));
    }

    [Fact]
    public void GridGetAndSearchAnswerTheNearestNodeAndNullOffTheGrid()
    {
        GridGraph grid = new GameObject("Grid").AddComponent<GridGraph>();
        grid.Init();
        // Each tuple is a point and the node expected for it. For example, 3.4, -7.6 gives node 3,
        // -8, and 12.5, 0.49 gives 13, 0. Get and Search must return the same node object, and it
        // must be available.
        foreach (var (x, y, nx, ny) in new[] { (0f, 0f, 0f, 0f), (3.4f, -7.6f, 3f, -8f), (-99.7f, 99.2f, -100f, 99f), (12.5f, 0.49f, 13f, 0f) })
        {
            NodeData node = grid.Get(x, y);
            Assert.Equal((nx, ny), (node.X, node.Y));
            Assert.Same(node, grid.Search(x, y));
            Assert.True(node.Available);
        }
        // Points at 101 or beyond on either axis, and -102 on x, give null from both lookups. The
        // point -99.7, which lands on node -100, is still on the grid.
        Assert.Null(grid.Get(101f, 0f));
        Assert.Null(grid.Search(0f, 101f));
        Assert.Null(grid.Get(-102f, 0f));
        Assert.Null(grid.Search(-101f, 0f));
    }
}
