/*
 * Controls one player from the input device at index player. Each frame Update probes for ground,
 * then picks movement, hookshot firing and releasing, and jumping from the Hookshot state, and
 * feeds the Animator. FixedUpdate caps velocity after physics. Collision callbacks also set and
 * clear the grounded flag, and triggers either teleport the player or kill it. Damage swaps the
 * player for a skinned debris prefab, raises OnDamage and destroys both the hook and the player.
 * Start must wire the Hookshot before Update can use it.
 */
using UnityEngine;
using System;
using InControl;

[RequireComponent(typeof(Hookshot))]
public class Player : MonoBehaviour {

    //For some reason you can't reference delegates on the instance level, so we need to reference the type temporarily.
    //http://answers.unity3d.com/questions/521375/referencing-delegate-from-class.html
    public delegate void PlayerDamagedDelegate(Player player, Player killer);
    /// <summary>
    /// Index into InputManager.Devices; when fewer devices are connected, InputDevice.Null is used
    /// instead.
    /// </summary>
    public int player;

    public GameObject deadPrefab;
    public bool lookingLeft;
	
	public event PlayerDamagedDelegate OnDamage;
	
    public float walkSpeed = 200.1f;
	public float jumpForce = 100f;
	public float glideSpeed = 300f;
	public float maxVelocityY = 10f;
	
	private bool _isGrounded = true;
    private bool _isJumping;
	private GameObject _groundedOn;
    
    private Hookshot _hookshot;

	private Animator _animator;
    
    public Texture2D skin;
    public AudioClip[] stepSound;
    public AudioClip hookshotSound;
    public AudioClip hookshotTargetSound;
    public AudioClip damageSound;
    //Audio methods
    private void AudioPlayWalkSound() {
		Debug.Log("Audio walk");
        audio.PlayOneShot(stepSound[UnityEngine.Random.Range(0, stepSound.Length)]);
    }
	
	private void AudioPlayHookshot() {
		Debug.Log("Audio hookshot");
		audio.PlayOneShot(hookshotSound);
	}
	
	private void AudioPlayHookshotTarget() {
		Debug.Log("Audio hookshot target");
		audio.PlayOneShot(hookshotTargetSound);
	}
	
	private void AudioPlayDamage() {
		Debug.Log("Audio damage");
		audio.PlayOneShot(damageSound);
	}
    //End Audio

	public void LoadTexture(Transform t)
	{
		SpriteRenderer[] sprites = t.GetComponentsInChildren<SpriteRenderer>();
		
		foreach(SpriteRenderer sprite in sprites){
			// Each sprite gets its own property block, so skin replaces _MainTex without editing
			// the shared material.
			MaterialPropertyBlock mpb = new MaterialPropertyBlock(); 
			mpb.AddTexture("_MainTex",skin); 
			sprite.SetPropertyBlock(mpb);
		}
	}

    /// <summary>
    /// Called when the player gets hit by a missile
    /// </summary>
    public void Damage(Player killer)
    {
		Debug.Log("Damage");
        //Instantiate 'dead' player sprite objects and remove original player object
        GameObject deadPlayer = (GameObject)Instantiate(deadPrefab);

		
		
		LoadTexture(deadPlayer.transform);

        
        // The debris takes the player's pose, including the 180° flip when it faces left.
        deadPlayer.transform.position = transform.position;
        deadPlayer.transform.localScale = transform.localScale;
        deadPlayer.transform.rotation = transform.rotation;
        Rigidbody2D[] rbs = deadPlayer.GetComponentsInChildren<Rigidbody2D>();
        foreach (Rigidbody2D rb in rbs)
        {
            // Random.value lies in [0,1], so every piece is pushed toward positive x and y with up
            // to 1000 per axis.
            rb.AddForce(new Vector2(UnityEngine.Random.value * 1000, UnityEngine.Random.value * 1000));
            rb.AddTorque(UnityEngine.Random.value);
        }
		AudioPlayDamage();
        //Notify other classes (eg. GameController) of this event
        if (OnDamage != null)
        {
            // Handlers get this player and the killer; a death pit passes the player as its own
            // killer.
            OnDamage(this, killer);
        }
        Destroy(_hookshot.hookshot);
        Destroy(gameObject);
    }

	// Use this for initialization
	void Start () {
        // Update reads _hookshot every frame, so this wiring has to happen first.
        _hookshot = GetComponent<Hookshot>();
		_hookshot.skin = skin;
        _hookshot.OnHookshotGrappled += HandleOnHookshotGrappled;
        _hookshot.player = this;

		_animator = GetComponent<Animator>();
		
        //Add some Debris layer exclusions since even though it's a missile layer, it'll still trigger 'Hit ground' events
        Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Debris"));

		LoadTexture(transform);
	}

    void HandleOnHookshotGrappled()
    {
        AudioPlayHookshotTarget();
    }

    /// <summary>
    /// Linear remap, e.g. 90 in 0..135 becomes 90/135 = 0.667 in 0..1; inputs beyond 135 give
    /// results above 1.
    /// </summary>
    private float Remap(float value, float from1, float to1, float from2, float to2)
    {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

	// Update is called once per frame
	void Update () {
        var device = (InputManager.Devices.Count > player) ? InputManager.Devices[player] : InputDevice.Null;
		
		//  As the collider of the player is inside the line the grounded check always failed, 
		//  so I start the linecast one pixel lower (transform.position-(0,1))
		_isGrounded = Physics2D.Linecast(transform.position, (Vector2)transform.position-new Vector2(0,1),~(1<<this.gameObject.layer)).collider != null;
        
		// While the hook is flying, the stick does not move the player.
		if(_hookshot.HookState != Hookshot.State.Shooting){
			if(_hookshot.HookState == Hookshot.State.Grappled){
				
				Debug.Log("IsGrappled");
				//Control hook speed here
				rigidbody2D.AddForce(new Vector2(device.LeftStickX * glideSpeed, device.LeftStickY * glideSpeed));
			}
			else if(_isGrounded){
		        // Only x is replaced and y is kept. Full stick gives 200.1, but FixedUpdate caps
		        // the speed at 14.
		        rigidbody2D.velocity= new Vector2(device.LeftStickX * walkSpeed, rigidbody2D.velocity.y);
			}
			else{
		        // Airborne steering is a force, and FixedUpdate clamps the velocity it produces.
		        rigidbody2D.AddForce(new Vector2(device.LeftStickX * walkSpeed*10, 0));
			}
            
		}
        
		// WasPressed is true only on the frame of the press, and only an idle hook can fire.
		if (device.Action3.WasPressed && _hookshot.HookState == Hookshot.State.Idle) {
			AudioPlayHookshot();
            Vector2 input = new Vector2(device.LeftStickX, device.LeftStickY);
            // Normalizing a zero vector leaves it zero, so with no stick input the shot goes the
            // way the player faces.
            input.Normalize();
            if (input.magnitude == 0)
            {
                input = lookingLeft ? new Vector2(-1, 0) : new Vector2(1, 0);
            }
            _hookshot.Shoot(input);
		}
		
		// The fire button must stay held: releasing it cancels a flying hook or pulls in a
		// grappled one.
		if(!device.Action3.IsPressed){
			if(_hookshot.HookState == Hookshot.State.Shooting){
				_hookshot.StopShooting();
			}
			else if(_hookshot.HookState == Hookshot.State.Grappled){
				_hookshot.Retract();
			}
		}
		
		if (device.Action1.WasPressed){
			// Jump starts true, so it happens in every state except Idle while airborne.
			bool jump = true;
			switch(_hookshot.HookState){
			case Hookshot.State.Grappled: case Hookshot.State.Retracting:
				_hookshot.UnGrapple();
				break;
			case Hookshot.State.Idle:
				jump = _isGrounded;
				break;
			case Hookshot.State.Shooting:
				_hookshot.StopShooting();
				break;
			}
			
			if(jump){
				rigidbody2D.AddForce(new Vector2(0, jumpForce));
			}
		}
		
		if(device.LeftStickX != 0) {
			// With the stick centred, lookingLeft keeps its last value.
			lookingLeft = device.LeftStickX < 0;
			if(_isGrounded){
                // Airborne with the stick held, speed keeps its previous value.
                _animator.SetFloat("speed", 1);
			}
		}
		else {
			_animator.SetFloat("speed", 0);
		}
		
		_animator.SetBool("grounded", _isGrounded);
		
		_animator.SetBool("retracting", _hookshot.HookState == Hookshot.State.Retracting);
		_animator.SetBool("shooting", _hookshot.HookState == Hookshot.State.Shooting);
        // The angle from up is 0..180, so up maps to 0, horizontal to 0.667, 135° to 1 and
        // straight down to 1.333.
        _animator.SetFloat("shootDirection", Remap(Mathf.Abs(Vector2.Angle(Vector2.up, _hookshot.ShootDirection)), 0.0f, 135.0f, 0.0f, 1.0f));

        if (lookingLeft) {
            // Turning 180° about y mirrors the sprites; the Vector2 leaves z at 0.
            transform.eulerAngles = new Vector2(0, 180);
		} else {
            transform.eulerAngles = new Vector2(0, 0);
		}
	}
	
	void FixedUpdate(){
		// While retracting, the per-axis clamp is skipped; the magnitude cap below still applies.
		if(!_isGrounded && _hookshot.HookState != Hookshot.State.Retracting){
			var v = rigidbody2D.velocity;
			v.x = Mathf.Clamp(v.x, -walkSpeed, walkSpeed);
			v.y = Mathf.Clamp(v.y, -maxVelocityY, maxVelocityY);
			rigidbody2D.velocity = v;
		}
		
		// Limit the velocity of the object by capping its magnitude
		rigidbody2D.velocity = Vector2.ClampMagnitude(rigidbody2D.velocity, 14.0f);
	}

    void OnCollisionEnter2D(Collision2D theCollision)
	{
	    // Only static objects count as ground, and only on contacts whose normal is within 60° of
	    // straight up (y > 0.5).
	    if(theCollision.gameObject.isStatic)
        {
	        foreach(ContactPoint2D p in theCollision.contacts)
            {
	            if(p.normal.y > 0.5f) //this is a little arbitrary, but it's probably the simplest value that'll do.
				{
					Debug.Log("IsGrounded");
				    _isGrounded = true;
					_groundedOn = theCollision.gameObject;
					break;
				}
	        }
	    }
	}
	
	void OnCollisionExit2D(Collision2D theCollision){
		// Only leaving the recorded ground object clears the flag; the linecast in Update rewrites
		// it anyway.
		if(theCollision.gameObject == _groundedOn)
		{
			Debug.Log("Ungrounded");
			_groundedOn = null;
			_isGrounded = false;
		}
	}
	
    void OnTriggerEnter2D(Collider2D other)
    {
			Debug.Log("TRIGGER");
		Teleport tel = other.gameObject.GetComponent<Teleport>();
		if(tel != null){
			// The player lands at the target minus offset, with offset widened to z = 0.
			this.transform.position = tel.target.position - (Vector3)tel.offset;
		}
        else 
        {
            // A death pit is only checked when the collider has no Teleport.
            DeathPit deathPit = other.gameObject.GetComponent<DeathPit>();
            if (deathPit != null)
            {
                Damage(this);
                //Damage by suicide
            }
        }
	}
}
