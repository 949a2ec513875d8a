/*
 * One model part whose animations are baked into separate materials; Init caches each material's
 * hash code for cheap change checks.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class BakedAnim
{
    public enum AnimType
    {
        Idle = 0,
        Walk = 1,
        Run = 2,

        /// <summary>
        /// MAX evaluates to 7, since Run is 2.
        /// </summary>
        MAX = AnimType.Run + 5
    }

    public Material[] Animations;
    internal int[] AnimationHashCodes;
    public MeshRenderer Renderer;
    /// <summary>
    /// Hash of the material currently assigned; starts at 0.
    /// </summary>
    internal int _animationHashCode;

    public void Init()
    {
        AnimationHashCodes = new int[Animations.Length];

        for (var i = 0; i < Animations.Length; ++i)
        {
            AnimationHashCodes[i] = Animations[i].GetHashCode();
        }
    }
}
