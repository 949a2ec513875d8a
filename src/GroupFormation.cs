/*
 * Lays out formation sites as rings of offsets around a leader and tracks which unit holds each
 * site. AddSites grows the layout by one ring, GetIdleSites lists sites with no unit, and OnDetach
 * frees sites whose unit now points at a different site. Offsets are added to the leader's world
 * position without following its rotation.
 */
using System.Collections.Generic;
using UnityEngine;

//队形：围绕领头一圈一圈的位置，第一个位置在正后方
public class GroupFormation
{
    public class SiteData
    {
        public float X;
        public float Y;
        public Unit Unit;

        public SiteData(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public Vector3 LeaderPosition
    {
        get { return _leader.ThisTransform.position; }
    }

    private Unit _leader;
    private int _ringCount;
    private List<SiteData> _sites = new List<SiteData>();
    /// <summary>
    /// One queue reused by every GetIdleSites call, so its contents are only valid until the next
    /// call.
    /// </summary>
    private Queue<SiteData> _idleSites = new Queue<SiteData>();

    public void Init(Unit leader)
    {
        _leader = leader;
        _ringCount = 0;
        _sites.Clear();
    }

    public void OnAttach()
    {
        // Group.Update hands out sites to units that have none.
    }

    //离队的单位让出位置
    public void OnDetach()
    {
        for (int i = 0; i < _sites.Count; i++)
        {
            if (_sites[i].Unit != null && _sites[i].Unit.FormationSite != _sites[i])
            {
                _sites[i].Unit = null;
            }
        }
    }

    public Queue<SiteData> GetIdleSites()
    {
        _idleSites.Clear();
        for (int i = 0; i < _sites.Count; i++)
        {
            if (_sites[i].Unit == null)
            {
                _idleSites.Enqueue(_sites[i]);
            }
        }
        return _idleSites;
    }

    //加外面一圈：间隔为单位直径，第n圈约2πn个位置
    public void AddSites()
    {
        _ringCount++;
        float spacing = _leader.Radius * 2f;
        float radius = _ringCount * spacing;
        // Example: ring 1 gives 6 sites, ring 2 gives 12 and ring 3 gives 18, each being 2π·n
        // truncated; the spacing cancels out, so only the radius depends on the leader's Radius.
        int count = (int)(2f * Mathf.PI * radius / spacing);
        for (int i = 0; i < count; i++)
        {
            float angle = i * 2f * Mathf.PI / count;
            _sites.Add(new SiteData(Mathf.Sin(angle) * radius, -Mathf.Cos(angle) * radius));
        }
    }

    public void OnDrawGizmos()
    {
        Vector3 leaderPosition = LeaderPosition;
        for (int i = 0; i < _sites.Count; i++)
        {
            Gizmos.color = _sites[i].Unit != null ? Color.yellow : Color.white;
            Gizmos.DrawWireSphere(new Vector3(_sites[i].X + leaderPosition.x, leaderPosition.y, _sites[i].Y + leaderPosition.z), 0.2f);
        }
    }
}
