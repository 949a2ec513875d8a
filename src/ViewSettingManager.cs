/*
 * Keeps a serializable list of camera view presets, each a pivot and main-camera pose plus body
 * and chassis offsets.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using Base;

public class ViewSettingManager : MonoBehaviour
{
	[Serializable]
	public class ViewSetting
	{
        public Vector3 PivotPos;
        public Vector3 PivotRot;
        public Vector3 MainCameraPos;
        public Vector3 MainCameraRot;
        public float BodyVerticalOffset = 2f;
        public float BodyHorizontalOffset = 10f;
        public float ChassisHorizontalOffset = 5f;
	}
	/// <summary>
	/// Index into Settings naming the active preset.
	/// </summary>
	public int CurrentIndex;
	public List<ViewSetting> Settings = new List<ViewSetting>();

	private void Start()
	{
	}
}
