/*
 * Base for per-character steering controllers, holding the character they drive and empty Update,
 * FixedUpdate, OnDrawGizmos and Reset hooks. Subclasses share Reached, a flat-distance check,
 * RandomDestination, and SetDestination, which sets both the character's stored destination and
 * its nav agent.
 */
using UnityEngine;

//角色控制器
public abstract class CharacterControl
{
    protected Character _character;

    public CharacterControl(Character character)
    {
        _character = character;
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnDrawGizmos()
    {
    }

    public virtual void Reset()
    {
    }

    protected bool Reached(Vector3 destination)
    {
        Vector3 offset = destination - _character.ThisTransform.position;
        offset.y = 0;
        // Height is ignored; arrived means within 1 unit horizontally.
        return offset.sqrMagnitude < 1f;
    }

    // A random walkable grid node within range; back to the middle of the map if none is found.
    protected Vector3 RandomDestination(float range)
    {
        Vector3 pos = _character.ThisTransform.position;
        for (int i = 0; i < 10; i++)
        {
            NodeData node = Game.App.CpGridGraph.Get(pos.x + Random.Range(-range, range), pos.z + Random.Range(-range, range));
            if (node != null && node.Available)
            {
                // Up to ten tries; node X and Y are used as world x and z, keeping the current
                // height.
                return new Vector3(node.X, pos.y, node.Y);
            }
        }
        return new Vector3(0, pos.y, 0);
    }

    protected void SetDestination(Vector3 destination)
    {
        _character.Destination = destination;
        _character.ThisAgent.SetDestination(destination);
    }
}
