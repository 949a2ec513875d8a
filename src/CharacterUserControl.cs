/*
 * Turns the local player's drag input into car movement. Update samples the two axes each frame
 * into the character's Input and splits vertical into non-negative Front and Back. FixedUpdate
 * steers a heading toward the drag direction on the XZ plane and moves the rigidbody along it.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Base;

//玩家自己：拖动方向就是行驶方向
public class CharacterUserControl : CharacterControl
{
    // The axes that the HUD's InputTouchDrag registers.
    public string HorizontalAxisName = "Mouse X";
    public string VerticalAxisName = "Mouse Y";
    public float TurnRate = 10f;

    private Vector3 _heading = Vector3.forward;
    private LocalData _localData;

    public CharacterUserControl(Character character) : base(character)
    {
    }

    public override void Update()
    {
        if (_localData == null)
        {
            // Looked up lazily and retried each frame while null; sensitivity keeps its previous
            // value until then.
            _localData = Framework.Model.GetData(LocalData.ID) as LocalData;
        }

        Character.CInput input = _character.Input;
        float h = CrossPlatformInputManager.GetAxis(HorizontalAxisName);
        float v = CrossPlatformInputManager.GetAxis(VerticalAxisName);
        input.Steer = h;
        input.Front = Mathf.Max(v, 0f);
        input.Back = Mathf.Max(-v, 0f);
        if (_localData != null)
        {
            input.SteerSensitivity = _localData.Archive.ControlSteerSensitivity;
        }
    }

    public override void FixedUpdate()
    {
        if (!_character.CanControl)
            return;

        Character.CInput input = _character.Input;
        Vector3 drag = new Vector3(input.Steer, 0f, input.Front - input.Back);
        // With no drag the car keeps its heading and MoveRigidbody is not called.
        if (drag == Vector3.zero)
            return;

        // The heading turns toward the drag direction, faster with a higher steer sensitivity.
        float deltaTime = Time.deltaTime;
        // Time.deltaTime inside FixedUpdate is the fixed step. Example: TurnRate 10, sensitivity 1
        // and a 0.02 s step move the heading 20% of the way per step; the clamp caps the blend at
        // a full snap.
        _heading = Vector3.Lerp(_heading, drag.normalized, Mathf.Clamp01(TurnRate * input.SteerSensitivity * deltaTime));
        _character.MoveRigidbody(deltaTime, _heading);
    }

    public override void Reset()
    {
        _character.Input.Front = 0f;
        _character.Input.Back = 0f;
        _character.Input.Steer = 0f;
        _heading = Vector3.forward;
    }
}
