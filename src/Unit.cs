/*
 * Runs one game unit: its follower group, the grid cell it stands in and what happens when it
 * meets another unit. After Play sets IsStart, Update refreshes the group's sites, looks up the
 * cell under the unit and passes it to CheckNode, which records the unit's UID there and calls
 * OnHitOther for units already in it. OnHitOther compares Force, and the weaker unit joins the
 * group of the stronger unit's leader, or of the stronger unit itself when it leads, through
 * OnGroupAttach, Group.Attach and OnAttachGroup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Base;

public class Unit
{
    public int UID;
    public Transform DP_Name;
    public string Name;

    public CharacterSetting Setting = new CharacterSetting();
    public Group SubordinateGroup = new Group(); //下属的队伍
    public bool IsStart;

    public Unit Leader; //所属领头
    public float Radius = 1f; //圆圈大小    

    public GroupFormation.SiteData FormationSite; //队形位置
    public Vector3 Destination;

    public Transform TfGroupFlag;//队伍标志
    public NodeData GridNode;

    public Transform ThisTransform;
    public Transform TfCharacter;    
    public NavMeshAgent ThisAgent;

    /// <summary>
    /// Destination until Group.Update assigns a formation site; Init sets it.
    /// </summary>
    public static Vector3 DestinationInitPos = new Vector3(1000, 0, 1000);

    public event Action<Character> AttachedEvent;
    public event Action<Character, Character> KilledEvent;

    private Character _thisCharacter;

    private Vector3 _tempPosition = Vector3.zero;
    private Vector3 _temp = Vector3.zero;

    /// <summary>
    /// A follower reports its leader's Force. A top-level NPC counts only its followers, while any
    /// other control type counts itself too: a player with 3 followers has Force 4, an NPC with 3
    /// has 3, and each follower of that player also has 4.
    /// </summary>
    public int Force
    {
        get
        {
            if (Leader != null)
            {
                return Leader.Force;
            }
            else
            {
                if (Setting.ControlType == CharacterSetting.CharacterControlType.NPC)
                {
                    return SubordinateGroup.UnitCount;
                }
                else
                {
                    return SubordinateGroup.UnitCount + 1;
                }
            }
        }
    }

    /// <summary>
    /// Casts this to Character, so a Unit that is not a Character fails here with
    /// InvalidCastException; OnHitOther and OnAttachGroup work through _thisCharacter.
    /// </summary>
    public virtual void Init()
    {
        _thisCharacter = (Character)this;
        Destination = DestinationInitPos;
        SubordinateGroup.Init(this);
    }

    public virtual void Play()
    {
        IsStart = true;
    }

    public virtual void Update()
    {
        if (!IsStart) { return; }

        if (SubordinateGroup.UnitCount > 0)
        {
            SubordinateGroup.Update();
        }

        _tempPosition = ThisTransform.position;
        // Cell under the unit's x/z; null off the grid, which CheckNode ignores.
        var node = Game.App.CpGridGraph.Get(_tempPosition.x, _tempPosition.z);
        CheckNode(node);
    }

    /// <summary>
    /// Acts only when the unit enters a different cell. Followers hit the others there only if the
    /// cell does not hold their own UID; leaders hit every listed UID. The hits run before the unit
    /// moves its UID from the old cell's list to the new one.
    /// </summary>
    private void CheckNode(NodeData node)
    {
        if (node != null && node != GridNode)
        {
            if (Leader != null) //child unit
            {
                if (node.UnitIDs.Count > 0 && !node.UnitIDs.Contains(UID))
                {
                    for (int i = 0; i < node.UnitIDs.Count; i++)
                    {
                        OnHitOther(node.UnitIDs[i]);
                    }
                }
            }
            else //leader unit
            {
                if (node.UnitIDs.Count > 0)
                {
                    for (int i = 0; i < node.UnitIDs.Count; i++)
                    {
                        OnHitOther(node.UnitIDs[i]);
                    }
                }
            }

            if (GridNode != null)
            {
                GridNode.UnitIDs.Remove(UID);
            }
            GridNode = node;
            GridNode.UnitIDs.Add(UID);
        }
    }

    /// <summary>
    /// Called by Group.Attach before the formation and list change. Turns the unit into an NPC,
    /// clears FormationSite so Group.Update gives it a new site, copies the leader's top speed,
    /// passes the leader's asset to ChangeModel and disables the NavMeshAgent.
    /// </summary>
    public void OnAttachGroup(Group group)
    {
        if (_thisCharacter.Setting.ControlType != CharacterSetting.CharacterControlType.NPC)
        {
            _thisCharacter.Setting.ControlType = CharacterSetting.CharacterControlType.NPC;
        }

        Leader = group.Leader;
        FormationSite = null;

        Character characterL = (Character)group.Leader;

        _thisCharacter.Setting.Attribute.TopSpeed = characterL.Setting.Attribute.TopSpeed;
        ThisAgent.speed = characterL.Setting.Attribute.TopSpeed;
        ThisAgent.acceleration = 15;
        ThisAgent.enabled = false;

        _thisCharacter.ChangeModel(characterL.Setting.AssetName);
        if (AttachedEvent != null)
            AttachedEvent(_thisCharacter);
    }

    /// <summary>
    /// Resets speed and acceleration to the NPC defaults and re-enables the agent; control type and
    /// model stay as OnAttachGroup left them.
    /// </summary>
    public void OnDetachGroup(Group group)
    {
        Leader = null;
        FormationSite = null;

        _thisCharacter.Setting.Attribute.TopSpeed = GlobalSetting.NPCTopSpeed;
        ThisAgent.speed = _thisCharacter.Setting.Attribute.TopSpeed;
        ThisAgent.acceleration = 3;
        ThisAgent.enabled = true;
    }

    /// <summary>
    /// Draws the path target: the agent's destination when an agent exists, otherwise the
    /// Destination field.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        SubordinateGroup.OnDrawGizmos();

        if (ThisAgent != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(ThisTransform.position, ThisAgent.destination);
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(ThisAgent.destination, 0.3f);
        }
        else
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(ThisTransform.position, Destination);
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(Destination, 0.3f);
        }
    }

    /// <summary>
    /// Units in the same group are ignored: either one is the other's leader or both share a
    /// leader. Equal Force does nothing. Otherwise the weaker unit is absorbed: a Player, Main or
    /// NPC only when it has no followers, raising its KilledEvent with the stronger unit first and
    /// passing the stronger side's leader to NPCManager.AppendCharacter; any other control type is
    /// attached without either step, followers or not.
    /// </summary>
    private void OnHitOther(int otherUID)
    {
        Character hitC = CharacterManager.Instance.GetCharacter(otherUID);
        if (hitC != null)
        {
            if ((hitC.Leader != null && hitC.Leader.UID == _thisCharacter.UID) || (_thisCharacter.Leader != null && _thisCharacter.Leader.UID == hitC.UID) || hitC.Leader != null && _thisCharacter.Leader != null && hitC.Leader.UID == _thisCharacter.Leader.UID)
                return;
            // 我的力量>对方
            if (_thisCharacter.Force > hitC.Force)
            {
                //被撞者是玩家
                if (hitC.Setting.ControlType == CharacterSetting.CharacterControlType.Player || hitC.Setting.ControlType == CharacterSetting.CharacterControlType.Main)
                {
                    if (hitC.SubordinateGroup.UnitCount == 0)
                    {
                        // 触发杀死函数
                        if (hitC.KilledEvent != null)
                            hitC.KilledEvent(_thisCharacter, hitC);
                        // 加入/创建队伍
                        OnGroupAttach(_thisCharacter, hitC);
                        // 获取领头
                        Unit leader = _thisCharacter.Leader == null ? _thisCharacter : _thisCharacter.Leader;
                        NPCManager.Instance.AppendCharacter((Character) leader);
                    }
                }
                else if (hitC.Setting.ControlType == CharacterSetting.CharacterControlType.NPC)
                {
                    if (hitC.SubordinateGroup.UnitCount == 0)
                    {
                        // 触发杀死函数
                        if (hitC.KilledEvent != null)
                            hitC.KilledEvent(_thisCharacter, hitC);
                        OnGroupAttach(_thisCharacter, hitC);
                        Unit leader = _thisCharacter.Leader == null ? _thisCharacter : _thisCharacter.Leader;
                        NPCManager.Instance.AppendCharacter((Character) leader);//npc重生
                    }
                }
                else
                {
                    OnGroupAttach(_thisCharacter, hitC);
                }
            }
            else if (_thisCharacter.Force < hitC.Force)
            {
                if (_thisCharacter.Setting.ControlType == CharacterSetting.CharacterControlType.Player || _thisCharacter.Setting.ControlType == CharacterSetting.CharacterControlType.Main)
                {
                    if (_thisCharacter.SubordinateGroup.UnitCount == 0)
                    {
                        // 触发杀死函数
                        if (_thisCharacter.KilledEvent != null)
                            _thisCharacter.KilledEvent(hitC, _thisCharacter);
                        OnGroupAttach(hitC, _thisCharacter);
                        Unit leader = hitC.Leader == null ? hitC : hitC.Leader;
                        NPCManager.Instance.AppendCharacter((Character) leader);//玩家重生
                    }
                }
                else if (_thisCharacter.Setting.ControlType == CharacterSetting.CharacterControlType.NPC)
                {
                    if (_thisCharacter.SubordinateGroup.UnitCount == 0)
                    {
                        // 触发杀死函数
                        if (_thisCharacter.KilledEvent != null)
                            _thisCharacter.KilledEvent(hitC, _thisCharacter);
                        OnGroupAttach(hitC, _thisCharacter);
                        Unit leader = hitC.Leader == null ? hitC : hitC.Leader;
                        NPCManager.Instance.AppendCharacter((Character) leader);//npc重生
                    }
                }
                else
                {
                    OnGroupAttach(hitC, _thisCharacter);
                }
            }
        }
    }

    /// <summary>
    /// Moves unitS out of its current group and into the group of unitL's leader, or of unitL when
    /// unitL leads; unitS's own followers stay attached to unitS.
    /// </summary>
    private void OnGroupAttach(Unit unitL, Unit unitS)
    {
        if (unitS.Leader != null)
        {
            unitS.Leader.SubordinateGroup.Detach(unitS);
        }

        if (unitL.Leader != null)
        {
            unitL.Leader.SubordinateGroup.Attach(unitS);
        }
        else
        {
            unitL.SubordinateGroup.Attach(unitS);
        }
    }
}
