/*
 * Builds a character from an asset path, either at once or through a background load whose
 * progress goes to one shared request object. Both paths end in OnCreate, which builds one
 * controller per control type, sets up colliders, a NavMeshAgent and a layer, and marks the
 * request done. OnCreateCompleted then hooks up the baked animation, and OnAllCompleted fires the
 * caller's callback. While started, the per-frame hooks forward to the controller chosen by
 * Setting.ControlType.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using System;
using Base;

public class Character : Unit
{
    [Serializable]
    public class CInput
    {
        public float Front;
        public float Back;
        public float Steer;

        public float SteerSensitivity = 1f;
    }

    /// <summary>
    /// Reset zeroes both fields, including Speed, which both Init methods seed with TopSpeed.
    /// </summary>
    [Serializable]
    public class CStatus
    {
        public float Speed;
        public float RunElapsedTime;

        public void Reset()
        {
            Speed = 0f;
            RunElapsedTime = 0f;
        }
    }

    public bool CanControl;
    public CInput Input = new CInput();
    public CStatus Status = new CStatus();

    public bool IsDetectionOn = true;

    public CharacterBakedAnim Anim;

    /// <summary>
    /// Set only by InitAsync, so after the synchronous Init no callback fires.
    /// </summary>
    private Action<CreateCharacterResult> _initCallback;
    private CreateCharacterResult _result;

    /// <summary>
    /// Non-null only from the start of a background load until Update sees it finish.
    /// </summary>
    private Base.AsyncRequest _loadRequest = null;
    /// <summary>
    /// The same object is returned to InitAsync callers: Update fills it from 0 to 0.9, and
    /// OnCreate sets it to 1 and done.
    /// </summary>
    private CharacterAsyncRequest _request = new CharacterAsyncRequest();

    private Vector3 _velocity = Vector3.zero;

    public CharacterControl[] _controls;

    private float _speed;

    public CharacterAsyncRequest InitAsync(int uid, CharacterSetting setting, Transform transform, Action<CreateCharacterResult> callback, System.Object state)
    {
        UID = uid;

        Setting = new CharacterSetting();
		Setting.Clone(setting);
        Status.Speed = Setting.Attribute.TopSpeed;

        ThisTransform = transform;

        // Base Init runs before the model exists here, whereas the synchronous Init calls it after
        // Create.
        Init();

        // Callback and result must be set before CreateAsync, because a model found among existing
        // children completes synchronously and invokes the callback before this method returns.
        _initCallback = callback;
        _result = new CreateCharacterResult();
        _result.AsyncState = state;
        _result.UID = uid;

        _request.UID = uid;
        _request.Progress = 0f;
        _request.IsDone = false;

        CreateAsync();

        return _request;
    }

	public bool Init(int uid, CharacterSetting setting,Transform transform)
	{
        UID = uid;

		Setting = new CharacterSetting();
		Setting.Clone(setting);
        Status.Speed = Setting.Attribute.TopSpeed;

		ThisTransform = transform;

        Create();

        Init();

        return true;	
	}

    public void ChangeColor(Color paintColor)
    {
        MeshRenderer[] meshRenderers = ThisTransform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshRenderers.Length; ++i)
        {
            meshRenderers[i].material.SetColor("_Color", paintColor);
        }
    }

    /// <summary>
    /// Swaps only the visual model and calls OnCreateCompleted directly, so the controllers, agent,
    /// colliders and layer from OnCreate are kept.
    /// </summary>
    public void ChangeModel(string assetName)
    {
        if (Setting.AssetName == assetName)
            return;

        if (TfCharacter != null)
        {
            GameObject.Destroy(TfCharacter.gameObject);
        }

        Setting.AssetName = assetName;
        if (string.IsNullOrEmpty(Setting.AssetName))
        {
            Debug.LogError("Create character AssetName is null");
        }
        int pos = Setting.AssetName.LastIndexOf('/');
        string assetResName = pos == -1 ? Setting.AssetName : Setting.AssetName.Substring(Setting.AssetName.LastIndexOf('/') + 1);
        TfCharacter = ThisTransform.Find(assetResName);
        if (TfCharacter != null)
        {
            TfCharacter.parent = ThisTransform;
            TfCharacter.localPosition = Vector3.zero;
            TfCharacter.localRotation = Quaternion.identity;
        }
        else
        {
            GameObject obj = UnityEngine.GameObject.Instantiate(Resources.Load(Setting.AssetName)) as GameObject;
            // Strips the Clone suffix so a later Find by asset name locates this instance.
            obj.name = obj.name.Replace("(Clone)", string.Empty);
            TfCharacter = obj.transform;
            TfCharacter.parent = ThisTransform;
            TfCharacter.localPosition = Vector3.zero;
            TfCharacter.localRotation = Quaternion.identity;
        }

        OnCreateCompleted();
    }

    public override void Play()
    {
        base.Play();

        Status.RunElapsedTime = 0f;
    }

    /// <summary>
    /// Clearing IsStart stops all per-frame forwarding, and disabling the agent halts its movement.
    /// </summary>
    public void Pause()
    {
        IsStart = false;

        if (ThisAgent != null)
        {
            ThisAgent.enabled = false;
        }
    }

    public void Continue()
    {
        IsStart = true;

        if (ThisAgent != null)
        {
            // The agent comes back only for characters without a Leader.
            ThisAgent.enabled = Leader != null ? false : true;
        }
    }

    public override void Update()
    {
        // This runs before the IsStart check, so progress advances while the character is not yet
        // started.
        if(_loadRequest != null)
        {
            if(!_loadRequest.IsDone)
            {
                // Load progress is scaled into 0 to 0.9, so half loaded reports 0.45, and OnCreate
                // supplies the last step to 1.
                _request.Progress = _loadRequest.Progress * 0.9f;
            }
            else
            {
                // The load's callback may already have run OnCreate, which took the request to 1.
                if (!_request.IsDone)
                    _request.Progress = 0.9f;
                _loadRequest = null;
            }
        }

		if(!IsStart)
            return;
		
		base.Update ();

        Status.RunElapsedTime += Time.deltaTime;

		// MAX means no controller; any other value indexes _controls, which exists only after
		// OnCreate.
		if (Setting.ControlType != CharacterSetting.CharacterControlType.MAX)
            _controls[(int)Setting.ControlType].Update();
	}

    public void FixedUpdate()
    {
        if (!IsStart)
            return;

        if (Setting.ControlType != CharacterSetting.CharacterControlType.MAX)
            _controls[(int)Setting.ControlType].FixedUpdate();
    }

    public override void OnDrawGizmos()
    {
        if (!IsStart)
            return;

        base.OnDrawGizmos();

        if (Setting.ControlType != CharacterSetting.CharacterControlType.MAX)
            _controls[(int)Setting.ControlType].OnDrawGizmos();
    }

    /// <summary>
    /// Needs _controls from OnCreate, and resets every controller, not only the active one.
    /// </summary>
    public void Reset()
    {
        CanControl = false;
        for (var i = 0; i < _controls.Length; ++i)
        {
            _controls[i].Reset();
        }
    }

    /// <summary>
    /// Moves through ThisAgent.Move, so steps stay on the navmesh; because the direction is
    /// normalized, any nonzero input moves at TopSpeed.
    /// </summary>
    public void MoveRigidbody(float deltaTime, Vector3 direction)
	{
		Vector3 velocity = direction.normalized * Setting.Attribute.TopSpeed;
		ThisAgent.Move (velocity * deltaTime);

        // Skips LookRotation on a zero vector. Otherwise the model child turns 5*deltaTime of the
        // way toward the heading each call, e.g. 0.1 at deltaTime 0.02.
        if (velocity != Vector3.zero)
        {
            TfCharacter.rotation = Quaternion.Lerp(TfCharacter.rotation, Quaternion.LookRotation(velocity), 5 * deltaTime);
        }
    }

    public void MoveTransform(Vector3 direction)
	{
		float deltaTime = Time.deltaTime;
	}

	/// <summary>
	/// Reuses an existing child named after the asset and finishes synchronously, or starts a
	/// high-priority load whose callback instantiates the asset and runs OnCreate.
	/// </summary>
	private void CreateAsync()
	{
		if(string.IsNullOrEmpty(Setting.AssetName))
		{
            Debug.LogError("Create character AssetName is null");
		}

        // A path such as Units/Hero gives the child name Hero; a path without a slash is used
        // whole.
        int pos = Setting.AssetName.LastIndexOf('/');
        string assetResName = pos == -1 ? Setting.AssetName : Setting.AssetName.Substring(Setting.AssetName.LastIndexOf('/') + 1);
		TfCharacter = ThisTransform.Find (assetResName);
		if(TfCharacter != null)
		{
			TfCharacter.parent = ThisTransform;
			TfCharacter.localPosition = Vector3.zero;
			TfCharacter.localRotation = Quaternion.identity;

			OnCreate (ThisTransform);
		}
		else
		{
			_loadRequest = Core.AssetMgr.LoadResourcesAsync (Base.AssetPriorityLevel.Hight,Setting.AssetName, (Base.LoadObjectResult lor) => {
				// The character comes back as AsyncState, the this passed last. On failure the
				// request is done and the callback reports the load's error code.
				Character character = lor.AsyncState as Character;
				if (character != null && lor.Obj != null) {
					GameObject obj = UnityEngine.GameObject.Instantiate(lor.Obj) as GameObject;
					obj.name = obj.name.Replace ("(Clone)", string.Empty);
					TfCharacter = obj.transform;
					TfCharacter.parent = ThisTransform;
					TfCharacter.localPosition = Vector3.zero;
					TfCharacter.localRotation = Quaternion.identity;

					character.OnCreate (ThisTransform);
				} else{
					Debug.LogError ("[Character.Start] LoadResourcesAsync failed!");
					_request.IsDone = true;
					_result.ResponseCode = lor.ResponseCode;
					_initCallback?.Invoke(_result);
				}
			}, this);
		}
    }

    /// <summary>
    /// Same lookup as CreateAsync, but loads with Resources.Load on the spot, so OnCreate runs
    /// before it returns.
    /// </summary>
    private void Create()
    {
        if (string.IsNullOrEmpty(Setting.AssetName))
        {
            Debug.LogError("Create character AssetName is null");
        }

        int pos = Setting.AssetName.LastIndexOf('/');
        string assetResName = pos == -1 ? Setting.AssetName : Setting.AssetName.Substring(Setting.AssetName.LastIndexOf('/') + 1);
        TfCharacter = ThisTransform.Find(assetResName);
        if (TfCharacter != null)
        {
            TfCharacter.parent = ThisTransform;
            TfCharacter.localPosition = Vector3.zero;
            TfCharacter.localRotation = Quaternion.identity;

            OnCreate(ThisTransform); 
        }
        else
        {
            GameObject obj = UnityEngine.GameObject.Instantiate(Resources.Load(Setting.AssetName)) as GameObject;
            obj.name = obj.name.Replace("(Clone)", string.Empty);
            TfCharacter = obj.transform;
            TfCharacter.parent = ThisTransform;
            TfCharacter.localPosition = Vector3.zero;
            TfCharacter.localRotation = Quaternion.identity;

            OnCreate(ThisTransform);
        }
    }

    /// <summary>
    /// Shared completion step for both creation paths.
    /// </summary>
    public void OnCreate(Transform obj)
    {
        // One slot per control type, indexed by enum value; MAX only sizes the array.
        _controls = new CharacterControl[(int)CharacterSetting.CharacterControlType.MAX];
        _controls[(int)CharacterSetting.CharacterControlType.Main] = new CharacterUserControl(this);
        _controls[(int)CharacterSetting.CharacterControlType.Player] = new CharacterPlayerControl(this);
        _controls[(int)CharacterSetting.CharacterControlType.Musou] = new CharacterNPCControl(this);

        // Only the Main type keeps its child colliders enabled.
        if (Setting.ControlType == CharacterSetting.CharacterControlType.Main)
        {
            var colliders = ThisTransform.GetComponentsInChildren<Collider>();
            for (var i = 0; i < colliders.Length; ++i)
            {
                colliders[i].enabled = true;
            }
        }
        else
        {
            var colliders = ThisTransform.GetComponentsInChildren<Collider>();
            for (var i = 0; i < colliders.Length; ++i)
            {
                colliders[i].enabled = false;
            }
        }

        // Reuses an existing agent or adds one, then overrides its settings on every call.
        ThisAgent = ThisTransform.gameObject.GetComponent<NavMeshAgent>();
        if (ThisAgent == null)
        {
            ThisAgent = ThisTransform.gameObject.AddComponent<NavMeshAgent>();
        }
        ThisAgent.radius = 0.4f;
        ThisAgent.speed = Setting.Attribute.TopSpeed;
        // With no avoidance and zero stopping distance, agents do not steer around each other and
        // stop exactly on target.
        ThisAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        ThisAgent.stoppingDistance = 0f;

        Reset();

        // Reaches 1 even on the synchronous path, where no load ran.
        _request.Progress = 1f;
        _request.IsDone = true;

        if (Setting.ControlType == CharacterSetting.CharacterControlType.Main ||
            Setting.ControlType == CharacterSetting.CharacterControlType.Player)
        {
            Utility.SetLayer(ThisTransform.gameObject, CharacterManager.PlayerLayer);
        }
        else
        {
            Utility.SetLayer(ThisTransform.gameObject, CharacterManager.NPCLayer);
        }

        OnCreateCompleted();
    }

    public void OnCreateCompleted()
    {
        // Transform.Find returns null if the model has no DP_Name child.
        DP_Name = TfCharacter.Find("DP_Name");

		Name = ThisTransform.name;

        // The model root must carry a CharacterBakedAnim, since Init is called on it directly.
        Anim = TfCharacter.GetComponent<CharacterBakedAnim>();

        Anim.Init();

        OnAllCompleted();
    }

    public void OnAllCompleted()
    {
        if (_initCallback != null)
        {
            // Every callback made here reports ResponseCode 0.
            _result.ResponseCode = 0;
            _initCallback(_result);
        }
    }
}
