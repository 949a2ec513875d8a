/*
 * Drives traffic cars. Without a leader, the car picks a random grid destination and a new one
 * each time it arrives. With a leader, it targets its formation site, an offset from the leader's
 * position, and moves its transform directly toward it.
 */
using UnityEngine;

//交通车辆：无领头时随便开，有领头时跟到队形位置
public class CharacterNPCControl : CharacterControl
{
    public float WanderRange = 20f;
    public float CatchUp = 3f;

    private bool _wandering;

    public CharacterNPCControl(Character character) : base(character)
    {
    }

    public override void Update()
    {
        if (_character.Leader == null)
        {
            // Reset clears _wandering, so the next Update picks a fresh destination.
            if (!_wandering || Reached(_character.Destination))
            {
                SetDestination(RandomDestination(WanderRange));
                _wandering = true;
            }
            return;
        }

        _wandering = false;
        GroupFormation.SiteData site = _character.FormationSite;
        if (site == null)
            return;

        Vector3 leaderPosition = _character.Leader.SubordinateGroup.Formation.LeaderPosition;
        _character.Destination = new Vector3(site.X + leaderPosition.x, leaderPosition.y, site.Y + leaderPosition.z);

        // The agent is off while in a group: the car moves itself, faster the further behind it is.
        Vector3 pos = _character.ThisTransform.position;
        Vector3 offset = _character.Destination - pos;
        float dist = offset.magnitude;
        if (dist < 0.001f)
            return;

        float deltaTime = Time.deltaTime;
        // Example: with TopSpeed 10 and CatchUp 3, a car 8 units behind moves at 24 per second and
        // one 2 units behind at 10; it snaps onto the site when one step would pass it.
        float step = Mathf.Max(_character.Setting.Attribute.TopSpeed, dist * CatchUp) * deltaTime;
        _character.ThisTransform.position = dist <= step ? _character.Destination : pos + offset / dist * step;
        _character.TfCharacter.rotation = Quaternion.Lerp(_character.TfCharacter.rotation, Quaternion.LookRotation(offset), 5 * deltaTime);
    }

    public override void Reset()
    {
        _wandering = false;
    }
}
