/*
 * Drives other players' cars, rethinking every ThinkInterval seconds or sooner on arrival. Each
 * think scans started, leaderless characters within SightRange. The nearest one with a higher
 * Force is a threat and is fled from; otherwise the nearest weaker one is chased; otherwise the
 * car wanders.
 */
using UnityEngine;
using System.Collections.Generic;
using Base;

//其他玩家：追弱者，躲强者，否则随便逛
public class CharacterPlayerControl : CharacterControl
{
    public float ThinkInterval = 0.5f;
    public float SightRange = 20f;
    public float WanderRange = 30f;

    private float _thinkTime;

    public CharacterPlayerControl(Character character) : base(character)
    {
    }

    public override void Update()
    {
        if (!_character.CanControl)
            return;

        _thinkTime -= Time.deltaTime;
        // Reset sets the timer to zero so the next Update thinks at once.
        if (_thinkTime > 0f && !Reached(_character.Destination))
            return;
        _thinkTime = ThinkInterval;

        Vector3 pos = _character.ThisTransform.position;
        int force = _character.Force;
        Character prey = null;
        Character threat = null;
        // Squared distances avoid square roots; equal Force counts as neither prey nor threat.
        float preyDist = SightRange * SightRange;
        float threatDist = preyDist;

        List<Character> characters = CharacterManager.Instance.Characters;
        for (int i = 0; i < characters.Count; i++)
        {
            Character other = characters[i];
            if (other == _character || other.Leader != null || !other.IsStart)
                continue;

            float dist = (other.ThisTransform.position - pos).sqrMagnitude;
            if (other.Force < force && dist < preyDist)
            {
                prey = other;
                preyDist = dist;
            }
            else if (other.Force > force && dist < threatDist)
            {
                threat = other;
                threatDist = dist;
            }
        }

        if (threat != null)
        {
            Vector3 away = pos + (pos - threat.ThisTransform.position).normalized * WanderRange;
            // The flee point is WanderRange straight away from the threat; off the grid it falls
            // back to a random destination.
            SetDestination(Game.App.CpGridGraph.Get(away.x, away.z) != null ? away : RandomDestination(WanderRange));
        }
        else if (prey != null)
        {
            SetDestination(prey.ThisTransform.position);
        }
        else if (Reached(_character.Destination) || _character.Destination == Unit.DestinationInitPos)
        {
            SetDestination(RandomDestination(WanderRange));
        }
    }

    public override void Reset()
    {
        _thinkTime = 0f;
    }
}
