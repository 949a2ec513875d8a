/*
 * Keeps a leader's followers and places them in its formation. Attach and Detach tell the unit and
 * the formation before changing the list, and Update gives idle sites to followers without one,
 * setting Destination from the site offset plus the leader's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Group
{
    private int _unitCount;
    public int UnitCount
    {
        get { return _unitCount; }
    }

    public Unit Leader;
    public GroupFormation Formation = new GroupFormation();

    private List<Unit> _units = new List<Unit>();
    private Vector3 _unitPosition = Vector3.zero;

    public Group()
    {
        
    }

    public void Init(Unit leader)
    {
        Leader = leader;
        Formation.Init(leader);
    }

    public void Attach(Unit unit)
    {
        unit.OnAttachGroup(this);
        Formation.OnAttach();
        _units.Add(unit);
        _unitCount = _units.Count;
    }
    public void Detach(Unit unit)
    {
        unit.OnDetachGroup(this);
        Formation.OnDetach();
        _units.Remove(unit);
        _unitCount = _units.Count;
    }

    /// <summary>
    /// Fills missing sites, then moves each follower onto its Destination, copies the leader's
    /// rotation and starts it.
    /// </summary>
    public void PutInSites()
    {
        Update();
        for (int i = 0; i < _units.Count; i++)
        {
            _units[i].ThisTransform.position = _units[i].Destination;
            _units[i].ThisTransform.localRotation = Leader.ThisTransform.localRotation;
            _units[i].Play();
        }
    }

    public void Update()
    {
        if (_units.Count == 0) { return; }

        var sites = Formation.GetIdleSites();
        // Grows the formation until idle sites cover the whole group, so the Dequeue below cannot
        // run out; units already holding a site keep it and their Destination.
        while (sites.Count < _unitCount)
        {
            Formation.AddSites();
            sites = Formation.GetIdleSites();
        }

        for (int i = _unitCount - 1; i >= 0; i--)
        {
            if (_units[i].FormationSite == null)
            {
                var site = sites.Dequeue();
                site.Unit = _units[i];
                _units[i].FormationSite = site;

                _units[i].Destination.x = site.X + Formation.LeaderPosition.x;
                _units[i].Destination.z = site.Y + Formation.LeaderPosition.z;
            }

        }
    }

    public void OnDrawGizmos()
    {
        Formation.OnDrawGizmos();
    }

}
