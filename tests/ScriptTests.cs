// The scripts that the engine calls, on objects set up as a scene would set them: fields are given while the
// object is inactive, as the inspector gives them before Awake, then the object is switched on.
using System;
using Base;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class ScriptTests
{
    static GameObject Inactive(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        // The object is made inactive before it is parented and placed. It is parented without
        // keeping its world position, so x, y and z are local to the parent.
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Vectors count as equal when their difference is shorter than 0.01; the failure message
        // shows both.
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    static Transform Child(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        // A child may be switched on at once, because an inactive parent keeps it inactive in the
        // hierarchy until the parent is switched on.
        GameObject go = Inactive(name, parent, x, y, z);
        go.SetActive(true);
        return go.transform;
    }

    [Fact]
    public void SceneOrbitTiltsAndZoomsWithinItsLimitsAndIgnoresATouchOverTheUI()
    {
        Engine.Reset();
        Transform rig = Inactive("Orbit").transform;
        Transform rotY = Child("RotY", rig), rotX = Child("RotX", rotY), pivot = Child("Pivot", rotX);
        // The two camera points stand at (0, 2, -5) and (3, 2, -5).
        Transform dp0 = Child("DP0", rig, 0, 2, -5), dp1 = Child("DP1", rig, 3, 2, -5);
        SceneOrbit orbit = rig.gameObject.AddComponent<SceneOrbit>();
        orbit.PivotObj = pivot;
        orbit.RotXObj = rotX;
        orbit.RotYObj = rotY;
        orbit.CameraObj = Child("Camera", pivot, 0, 0, -5);
        orbit.DP_Cameras = new[] { dp0, dp1 };
        rig.gameObject.SetActive(true);

        // A steady Mouse Y of -5 and a scroll of 1 for three seconds drive the tilt to TiltMax.
        // They also move the pivot along the direction of DP0 to ZoomMax from the origin.
        CrossPlatformInputManager.SetAxis("Mouse Y", -5);
        CrossPlatformInputManager.SetAxis("Mouse ScrollWheel", 1);
        Engine.Run(3f);
        Assert.Equal(orbit.TiltMax, rotX.localEulerAngles.x, 2);
        Near(dp0.position.normalized * orbit.ZoomMax, pivot.position);

        CrossPlatformInputManager.SetAxis("Mouse Y", 5);
        CrossPlatformInputManager.SetAxis("Mouse ScrollWheel", -1);
        // Reversing both inputs and switching to camera point 1 brings the tilt to TiltMin, the
        // pivot back to the origin and the camera onto DP1. Unity reports a negative angle as 360
        // plus it.
        orbit.SwitchDPCamera(1);
        Engine.Run(3f);
        Assert.Equal(360f + orbit.TiltMin, rotX.localEulerAngles.x, 2);
        Near(Vector3.zero, pivot.position);
        Near(dp1.position, orbit.CameraObj.position);

        // The touch of finger 2 is marked as over a UI object, so the same drag must leave the
        // tilt where it was.
        Input.SetTouches(new Touch { fingerId = 2, position = new Vector2(10, 10) });
        EventSystem.current.SetPointerOverGameObject(2, true);
        CrossPlatformInputManager.SetAxis("Mouse Y", -5);
        Engine.Run(1f);
        Assert.Equal(360f + orbit.TiltMin, rotX.localEulerAngles.x, 2);
    }

    // Followers of a main character count one each toward its force.
    static void GrowTo(Character leader, int force)
    {
        // Every follower shares this one agent, since ThisAgent is the only field set on them.
        var agent = new GameObject("Agent").AddComponent<UnityEngine.AI.NavMeshAgent>();
        // Attaches one new follower per pass until Force reaches the value, so the calls below, in
        // rising order, only add the difference.
        while (leader.Force < force)
        {
            var follower = new Character { ThisAgent = agent };
            follower.Init();
            leader.SubordinateGroup.Attach(follower);
        }
    }

    [Fact]
    public void FixedFollowCameraTakesItsTargetsForceTierAndSeesThroughABuilding()
    {
        Engine.Reset();
        GameObject rig = Inactive("PlayerCamera");
        Transform pivot = Child("Pivot", rig.transform), camera = Child("MainCamera", pivot);
        var target = new Character { ThisTransform = new GameObject("Car").transform };
        target.Init();
        target.ThisTransform.position = new Vector3(10, 0, 10);
        FixedFollowCamera follow = rig.AddComponent<FixedFollowCamera>();
        follow.TransparentMat = new Material(Shader.Find("Transparent"));
        follow.SetTarget(target);
        follow.StartPlay = true;
        rig.SetActive(true);

        // force: pivot height, camera distance, camera pitch
        foreach (int[] tier in new[] { new[] { 30, 6, -8, 35 }, new[] { 31, 9, -11, 35 }, new[] { 1000, 18, -18, 45 }, new[] { 1001, 28, -28, 45 } })
        {
            GrowTo(target, tier[0]);
            Engine.Frame();
            Assert.Equal(new float[] { tier[1], 360, tier[2], tier[3] }, new[] { follow.DesiredPivotPositionY, follow.DesiredPivotRotationY, follow.DesiredCameraPositionZ, follow.DesiredCameraRotationX });
        }
        // After five seconds the rig has reached the car, and the pivot and camera sit at the
        // values of the last row.
        Engine.Run(5f);
        Near(target.ThisTransform.position, rig.transform.position);
        Near(new Vector3(0, 28, 0), pivot.localPosition);
        Near(new Vector3(0, 0, -28), camera.localPosition);
        Assert.Equal(45f, camera.localEulerAngles.x, 1);

        // A building on the Building layer, with a collider and set halfway between camera and
        // car, is given the transparent material after one frame. Once moved out of the line, it
        // gets its own material back.
        var building = new GameObject("Building") { layer = LayerMask.NameToLayer("Building") };
        building.AddComponent<BoxCollider>();
        MeshRenderer renderer = building.AddComponent<MeshRenderer>();
        Material own = renderer.material;
        building.transform.position = (camera.position + target.ThisTransform.position) * 0.5f;
        Engine.Frame();
        Assert.Same(follow.TransparentMat, renderer.material);
        building.transform.position = new Vector3(-50, 0, -50);
        Engine.Frame();
        Assert.Same(own, renderer.material);
    }

    [Fact]
    public void InputTouchDragPutsTheDragInItsAxesUntilReleased()
    {
        Engine.Reset();
        GameObject go = Inactive("Type0");
        // With AutoRegister on, enabling the object creates the Mouse X and Mouse Y axes, and
        // disabling it removes them.
        go.AddComponent<InputTouchDrag>().AutoRegister = true;
        go.SetActive(true);
        Assert.True(CrossPlatformInputManager.AxisExists("Mouse X") && CrossPlatformInputManager.AxisExists("Mouse Y"));

        Input.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began });
        Engine.Frame();
        // A touch that began at (100, 100) and moved to (130, 90) puts the difference, 30 and -10,
        // into the axes.
        Input.SetTouches(new Touch { position = new Vector2(130, 90), phase = TouchPhase.Moved });
        Engine.Frame();
        Assert.Equal(30f, CrossPlatformInputManager.GetAxis("Mouse X"));
        Assert.Equal(-10f, CrossPlatformInputManager.GetAxis("Mouse Y"));

        // With no touches the axes return to 0.
        Input.SetTouches();
        Engine.Frame();
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse X"));
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse Y"));

        go.SetActive(false);
        Assert.False(CrossPlatformInputManager.AxisExists("Mouse X") || CrossPlatformInputManager.AxisExists("Mouse Y"));

        // unregistered, a drag has no axes to fill and goes by
        go.GetComponent<InputTouchDrag>().AutoRegister = false;
        // With AutoRegister off, a drag must not throw, which is checked in the output of one
        // frame.
        go.SetActive(true);
        Input.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began });
        Assert.DoesNotContain("Exception", GameRun.Output(Engine.Frame));
    }

    [Fact]
    public void InputUISliderStartsAndComesBackAtItsDefaultWithinItsRange()
    {
        Engine.Reset();
        GameObject go = Engine.Placeholder("Throttle");
        go.SetActive(false);
        InputUISlider input = go.GetComponent<InputUISlider>();
        // The slider's range of 0 to 1 maps onto Min to Max, here 0 to 2. The default of 0.5 sets
        // the slider to 0.25, and a slider value of 1 gives an axis value of 2.
        input.RegisterOnEnable = input.AutoDefault = true;
        input.DefaultValue = 0.5f;
        input.Min = 0f;
        input.Max = 2f;
        go.SetActive(true);
        Slider slider = go.GetComponentInChildren<Slider>();
        Engine.Frame();
        Assert.Equal(0.25f, slider.value);
        Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Slider"));

        slider.value = 1f;
        Engine.Frame();
        Assert.Equal(2f, CrossPlatformInputManager.GetAxis("Slider"));
        // Releasing the pointer brings the axis back to DefaultValue, since AutoDefault is on.
        slider.GetComponent<ObjectEventListener>().OnPointerUp(new PointerEventData(EventSystem.current));
        Engine.Frame();
        Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Slider"));
    }

    static T Graphic<T>(string name, Transform parent) where T : Component
    {
        // Adds the component to a new child, which stays inactive in the hierarchy while its
        // parent is.
        return Child(name, parent).gameObject.AddComponent<T>();
    }

    static GameObject Square(string name, Transform parent, float width, float height, string child)
    {
        // A panel of the given size with a RawImage, and a child of the given name with its own
        // RectTransform.
        GameObject go = Child(name, parent).gameObject;
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        go.AddComponent<RawImage>();
        Child(child, go.transform).gameObject.AddComponent<RectTransform>();
        return go;
    }

    [Fact]
    public void ColourPickerGivesTheColourUnderThePressAndTheHueSlider()
    {
        Engine.Reset();
        GameObject go = Inactive("PaintColorPicker");
        GameObject hue = Square("Hue", go.transform, 10, 31, "Slider"), pallet = Square("Pallet", go.transform, 21, 11, "circle");
        Slider slider = hue.transform.Find("Slider").gameObject.AddComponent<Slider>();
        UIColorPickerWidget picker = go.AddComponent<UIColorPickerWidget>();
        picker.ClrHue = hue.AddComponent<ColorHue>();
        picker.ClrPallet = pallet.AddComponent<ColorPallet>();
        picker.InfoResult = Graphic<Image>("Result", go.transform);
        picker.InfoR = Graphic<Text>("R", go.transform);
        picker.InfoG = Graphic<Text>("G", go.transform);
        picker.InfoB = Graphic<Text>("B", go.transform);
        Color picked = Color.white;
        picker.ColorChangedEvent += c => picked = c;
        go.SetActive(true);
        // With nothing pressed yet, the picker reports black on its first frame.
        Engine.Frame();
        Assert.Equal(Color.black, picked);

        // the pallet runs from white (left) to the hue (right) along its top, and to black at its bottom
        picker.ClrPallet.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(20, 10) });
        // On the 21 by 11 pallet, (20, 10) is the top right, where the hue is at full. The hue is
        // red, hence 255, 0 and 0.
        Assert.Equal(Color.red, picked);
        Assert.Equal(new[] { "255", "0", "0" }, new[] { picker.InfoR.text, picker.InfoG.text, picker.InfoB.text });
        // A drag to (10, 40) is past the top and is held at the top row. x 10 is half of 20, so
        // the colour is half way from white to red, (1, 0.5, 0.5).
        picker.ClrPallet.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(10, 40) });
        Assert.Equal(new Color(1, 0.5f, 0.5f), picked);
        Assert.Equal(picked, picker.InfoResult.color);

        // the hue runs red, green, blue, red up the slider
        slider.value = 0.5f;
        // At 0.5 the hue is half way from green to blue, (0, 0.5, 0.5). The point, still half way
        // from white, gives (0.5, 0.75, 0.75).
        Assert.Equal(new Color(0.5f, 0.75f, 0.75f), picked);

        // the one-panel picker: the hue runs along it, each column from white at the bottom through the hue to black
        GameObject one = Inactive("PaintColorPicker1");
        UIColorPicker1Widget picker1 = one.AddComponent<UIColorPicker1Widget>();
        picker1.ClrPanel = Square("Panel", one.transform, 31, 10, "circle").AddComponent<ColorPanel>();
        picker1.InfoResult = Graphic<Image>("Result", one.transform);
        // R, G and B all write to one Text, since only the picked colour is checked here.
        picker1.InfoR = picker1.InfoG = picker1.InfoB = Graphic<Text>("RGB", one.transform);
        picker1.ColorChangedEvent += c => picked = c;
        one.SetActive(true);
        Engine.Frame();
        // On the 31 by 10 panel, x 10 and 20 are a third and two thirds of 30, which give green
        // and blue. y 0 is white and y 9 is black, and y 7 lies between blue and black, giving
        // half blue.
        foreach ((Vector2 at, Color colour) in new[] { (new Vector2(0, 0), Color.white), (new Vector2(10, 4), Color.green), (new Vector2(10, 9), Color.black), (new Vector2(20, 7), new Color(0, 0, 0.5f)) })
        {
            picker1.ClrPanel.OnPointerDown(new PointerEventData(EventSystem.current) { position = at });
            Assert.Equal(colour, picked);
        }
    }

    [Fact]
    public void SceneSettingSnapshotKeptWithTheObjectRestoresTheRenderSettings()
    {
        Engine.Reset();
        var sky = new Material(Shader.Find("Skybox/Procedural"));
        RenderSettings.fog = true;
        RenderSettings.fogColor = Color.red;
        RenderSettings.fogDensity = 0.3f;
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.skybox = sky;
        SceneSetting setting = new GameObject("Scene").AddComponent<SceneSetting>();
        // Refresh records the current RenderSettings into the component. The copy made by
        // Instantiate carries that record, so it can restore the settings changed afterward.
        setting.Refresh();
        SceneSetting kept = UnityEngine.Object.Instantiate(setting);

        RenderSettings.fog = false;
        RenderSettings.fogColor = Color.blue;
        RenderSettings.fogDensity = 0f;
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;
        RenderSettings.skybox = null;
        kept.LoadRenderSettings();

        Assert.True(RenderSettings.fog);
        Assert.Equal(Color.red, RenderSettings.fogColor);
        Assert.Equal(0.3f, RenderSettings.fogDensity);
        Assert.Equal(UnityEngine.Rendering.AmbientMode.Flat, RenderSettings.ambientMode);
        Assert.Same(sky, RenderSettings.skybox);
    }

    [Fact]
    public void VisibleObjectPutsBackTheLightmapDataItRecorded()
    {
        GameRun.Start();
        var prefab = (GameObject)Resources.Load("Level/Piece");
        // The wall is added under the loaded prefab, so each instance of Level/Piece has a Wall
        // with a MeshRenderer.
        GameObject wall = Inactive("Wall", prefab.transform);
        wall.AddComponent<MeshRenderer>();
        wall.SetActive(true);
        VisibleObject visible = new GameObject("Block_1").AddComponent<VisibleObject>();
        visible.DataName = "Level/Piece";
        Engine.Frame();

        GameObject piece = null;
        // Create hands the new instance to the callback, which has run after one frame.
        visible.Create(g => piece = g);
        Engine.Frame();
        Assert.True(visible.Created);
        Assert.Equal("Piece", piece.name);
        MeshRenderer baked = piece.transform.Find("Wall").GetComponent<MeshRenderer>();
        // Lightmap values set on the live renderer are recorded by Refresh under the path
        // Piece/Wall.
        baked.lightmapIndex = 3;
        baked.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.25f, 0f);
        visible.Refresh();
        Assert.Equal("Piece/Wall", visible.RendererInfos[0].Name);

        // After Destroy and a new Create, the new renderer is a different object but gets the
        // recorded index and scale offset. The prefab's own renderer keeps -1.
        visible.Destroy();
        Assert.False(visible.Created);
        visible.Create(g => piece = g);
        Engine.Frame();
        MeshRenderer loaded = piece.transform.Find("Wall").GetComponent<MeshRenderer>();
        Assert.NotSame(baked, loaded);
        Assert.Equal(3, loaded.lightmapIndex);
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.25f, 0f), loaded.lightmapScaleOffset);
        Assert.Equal(-1, wall.GetComponent<MeshRenderer>().lightmapIndex);
    }
}
