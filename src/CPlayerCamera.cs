/*
 * Finds or loads the player camera rig under DP_Player, points its follow component at a target
 * character, and caches the pivot, the main camera and the image-effect components found on the
 * rig. Init must run before SwitchView or RefreshGraphic, because both read these cached
 * references. UnInit drops the references but leaves the scene object in place. SwitchView places
 * the pivot and camera from a chosen view setting, and RefreshGraphic turns the cached effects on
 * or off by quality level.
 */
using UnityEngine;
using System;
using Base;
using UnityStandardAssets.ImageEffects;

public class CPlayerCamera
{
    public GameObject Obj;
	public FixedFollowCamera Cp;
	public Transform TfPivot;
	public Transform TfMainCamera;
	public Camera CpMainCamera;
	public ColorCorrectionCurves CpColorCorrectionCurves;
	public ScreenSpaceAmbientOcclusion CpScreenSpaceAmbientOcclusion;
	public Antialiasing CpAntialiasing;
	public BloomOptimized CpBloom;
	public Grayscale CpGrayscale;
	public int CurrentCameraSettingIndex;
	public string AssetName = "PlayerCamera";

	public CPlayerCamera ()
	{
	}

	public void Init (Character target)
	{
		// A rig already under DP_Player is reused and reactivated; otherwise the prefab at the
		// Resources path "Camera/" plus AssetName is instantiated.
		Transform tf = Game.App.DP_Player.Find (AssetName);
		if (tf == null) {
			UnityEngine.Object res = Resources.Load ("Camera/" + AssetName);
			if (res != null) {
				Obj = (GameObject)UnityEngine.Object.Instantiate (res);
				// Strips the suffix Unity adds to instantiated copies, so that a later Init finds
				// this object by AssetName.
				Obj.name = Obj.name.Replace ("(Clone)", string.Empty);
			}
		} else {
			Obj = tf.gameObject;
			Obj.SetActive (true);
		}
		// Reparenting and then zeroing local position and rotation place the rig exactly at the
		// DP_Player origin, whichever branch produced it.
		Obj.transform.parent = Game.App.DP_Player;
		Obj.transform.localPosition = Vector3.zero;
		Obj.transform.localEulerAngles = Vector3.zero;

		Cp = Obj.GetComponent<FixedFollowCamera>();
		Cp.SetTarget (target);

		TfPivot = Obj.transform.Find ("Pivot");
		// Both paths are relative to the rig root, and the main camera must sit under Pivot, so
		// the camera's local offsets add to the pivot's.
		TfMainCamera = Obj.transform.Find ("Pivot/MainCamera");
		CpMainCamera = TfMainCamera.GetComponent <Camera>();
		CpColorCorrectionCurves = TfMainCamera.GetComponent <ColorCorrectionCurves>();
		CpScreenSpaceAmbientOcclusion = TfMainCamera.GetComponent <ScreenSpaceAmbientOcclusion>();
		CpAntialiasing = TfMainCamera.GetComponent <Antialiasing>();
		CpBloom = TfMainCamera.GetComponent <BloomOptimized>();
		CpGrayscale = TfMainCamera.GetComponent <Grayscale>();
		// Grayscale starts off on every Init, and RefreshGraphic never changes it.
		CpGrayscale.enabled = false;
	}

	public void UnInit ()
	{
		Obj = null;
		Cp = null;
		TfPivot = null;
		TfMainCamera = null;
		CpMainCamera = null;
		CpColorCorrectionCurves = null;
		CpScreenSpaceAmbientOcclusion = null;
		CpAntialiasing = null;
		CpBloom = null;
	}

	public void SwitchView (ViewSettingManager viewSettingMgr, int viewIndex)
	{
		// viewIndex indexes Settings directly with no range check; each view sets both local
		// position and local Euler angles for the pivot and for the camera.
		TfPivot.localPosition = viewSettingMgr.Settings[viewIndex].PivotPos;
		TfPivot.localEulerAngles = viewSettingMgr.Settings[viewIndex].PivotRot;
		TfMainCamera.localPosition = viewSettingMgr.Settings[viewIndex].MainCameraPos;
		TfMainCamera.localEulerAngles = viewSettingMgr.Settings[viewIndex].MainCameraRot;
	}

	public void RefreshGraphic (int graphicsQuality)
	{
		// Levels 1 and 2 enable only color correction, level 3 enables all four effects, and any
		// other value leaves the effects as they are. The null checks let a rig that lacks an
		// effect component still work.
		if (graphicsQuality == 0) {
			if (CpColorCorrectionCurves != null) {
				CpColorCorrectionCurves.enabled = false;
			}
			if (CpScreenSpaceAmbientOcclusion != null) {
				CpScreenSpaceAmbientOcclusion.enabled = false;
			}
			if (CpAntialiasing != null) {
				CpAntialiasing.enabled = false;
			}
			if (CpBloom != null) {
				CpBloom.enabled = false;
			}
		} else if (graphicsQuality == 1) {
			if (CpColorCorrectionCurves != null) {
				CpColorCorrectionCurves.enabled = true;
			}
			if (CpScreenSpaceAmbientOcclusion != null) {
				CpScreenSpaceAmbientOcclusion.enabled = false;
			}
			if (CpAntialiasing != null) {
				CpAntialiasing.enabled = false;
			}
			if (CpBloom != null) {
				CpBloom.enabled = false;
			}
		} else if (graphicsQuality == 2) {
			if (CpColorCorrectionCurves != null) {
				CpColorCorrectionCurves.enabled = true;
			}
			if (CpScreenSpaceAmbientOcclusion != null) {
				CpScreenSpaceAmbientOcclusion.enabled = false;
			}
			if (CpAntialiasing != null) {
				CpAntialiasing.enabled = false;
			}
			if (CpBloom != null) {
				CpBloom.enabled = false;
			}
		} else if (graphicsQuality == 3) {
			if (CpColorCorrectionCurves != null) {
				CpColorCorrectionCurves.enabled = true;
			}
			if (CpScreenSpaceAmbientOcclusion != null) {
				CpScreenSpaceAmbientOcclusion.enabled = true;
			}
			if (CpAntialiasing != null) {
				CpAntialiasing.enabled = true;
			}
			if (CpBloom != null) {
				CpBloom.enabled = true;
			}
		}
	}
}
