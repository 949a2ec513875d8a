/*
 * Spawns an NPC character synchronously on Start. It creates the character from Setting, places
 * it, registers it with NPCManager, attaches it to Leader's SubordinateGroup when Leader is set,
 * and starts it. It then marks Request done and reports the id through CreatedEvent.
 */
using UnityEngine;
using System;
using Base;

class SpawnNPCTask : Task
{
    public Action<int> CreatedEvent;
    public CharacterSetting Setting;
    public Character Leader;
    public CharacterAsyncRequest _loadAsyncRequest;
    public Vector3 Position = Vector3.zero;
    public Quaternion Rotation = Quaternion.identity;//Spawn rotation

    public override void Start()
    {
        base.Start();

        Spawn();
    }

    public override void Update()
    {
        if (!_start) return;

        if (_loadAsyncRequest != null && !Request.IsDone)
        {
            Request.Progress = _loadAsyncRequest.Progress;
        }
    }

    public void Spawn()
    {
        int characterid = CharacterManager.Instance.CreateCharacter(Setting);
        Character character = CharacterManager.Instance.GetCharacter(characterid);

        //Set position and rotation;
        character.ThisAgent.enabled = false;
        // Position and rotation are written while ThisAgent is disabled, and it is re-enabled
        // right after.
        character.ThisTransform.position = Position;
        character.ThisTransform.rotation = Rotation;
        character.ThisAgent.enabled = true;

        //Get NPC Config
        NPCManager.Instance.SpawnNPC(character);

        //Attach to leader
        if (Leader != null)
            Leader.SubordinateGroup.Attach(character);

        //Start running
        character.Play();

        // Progress and IsDone are set before CreatedEvent fires, so handlers already see a
        // finished request. When Leader is null the character is left in no group.
        Request.Progress = 1;
        Request.IsDone = true;
        CreatedEvent?.Invoke(characterid);
    }
}
