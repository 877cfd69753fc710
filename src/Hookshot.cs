using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	//-[o==o==#==o==[]=o=[### HOOKSHOT AND GRAPPLING ###]=o=[]==o==#==o==o]-\\


public class Hookshot : MonoBehaviour
{
	public enum State
	{
		Idle,
		Shooting,  //Hookshot is shooting out chains. Not grabbed on to an object yet
		Grappled,  //Hookshot has connected to an object and the Player is swinging
		Retracting //Hookshot is retracting back to the Player
	}

	public event Hook.HookshotGrappledDelegate OnHookshotGrappled;

	public int linkCount;

	public Hook hookPrefab;

	public GameObject linkPrefab1;
	public GameObject linkPrefab2;

	[HideInInspector] public GameObject hookshot;
	[HideInInspector] public GameObject hookshotEnd;

	public LayerMask ignoreLayers;

	private State _state;

	private Vector2 _shootVelocity;

	private float _lastShootTime;

	private HingeJoint2D _playerJoint;

	public Texture2D skin;

	public Player player;


	public float hookshotScale = 0.3f;
	public float hookshotSpeed = 20;
	public float retractTime = 0.01f;
	public float cooldownTime =0.5f;

	/// <summary>
	/// The hook is added first and new links go in at index 0. So links[0] is nearest the player
	/// and the hook is always last.
	/// </summary>
	List<GameObject> links = new List<GameObject>();

	bool _doRetract;

	public State HookState
	{
		get
		{
			return _state;
		}
	}

	public Vector2 ShootDirection
	{
		get
		{
			return _shootVelocity;
		}
	}

	public void LoadTexture(Transform t)
	{
		SpriteRenderer[] allSprites = t.GetComponentsInChildren<SpriteRenderer>();

	
		foreach(SpriteRenderer spriteRenderer in allSprites) {
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.AddTexture("_MainTex", skin);
		
			spriteRenderer.SetPropertyBlock(block);
			
		}
	}

	void Start ()
	{
		hookshot = new GameObject ("Hookshot");
		hookshot.layer = hookPrefab.gameObject.layer;

		// Parent object needs to be hinged to be dragged around
		hookshot.AddComponent<HingeJoint2D> ();
		// Stays hidden until the first Shoot.
		hookshot.SetActive (false);
		
		//Adding joint for player
		_playerJoint = gameObject.AddComponent<HingeJoint2D> ();
		_playerJoint.enabled = false;
	}

	public void CreateHookshot ()
	{
		//Adding end part of the hookshot
		Hook h = (Hook)Instantiate (hookPrefab);
		LoadTexture(h.transform);

		h.ignoreLayers = ignoreLayers;
		h.player = GetComponent<Player> ();
		hookshotEnd = h.gameObject;
		hookshotEnd.name = "Hook";
		hookshotEnd.transform.parent = hookshot.transform;
		hookshotEnd.transform.localScale = new Vector3 (hookshotScale, hookshotScale, 
														hookshotScale);
		h.OnHookshotGrappled += HandleOnHookshotGrappled;
		links.Add(hookshotEnd);
		// Keeps the player from colliding with its own hook.
		Physics2D.IgnoreCollision(hookshotEnd.collider2D, player.collider2D);


	}

	// Add chain links to follow the end part of hookshot
	public void AddChainLink ()
	{
		int count = links.Count;
		GameObject endLinkPart = links [0];
		// Prefabs alternate by current count. With only the hook present, count 1 picks
		// linkPrefab2, count 2 picks linkPrefab1, and so on.
		GameObject linkPrefab = (count % 2 == 0) ? linkPrefab1 : linkPrefab2;									 
		GameObject newLink = (GameObject)Instantiate (linkPrefab);
		newLink.transform.parent = hookshot.transform;
		newLink.name = "Link_" + count;

		//Joints are all pointing outwards, including the hookshot's Link End

		Vector2 newLinkAnchor = newLink.GetComponent<Link> ().Anchor2.localPosition;
		Vector2 endAnchor = endLinkPart.GetComponent<Link> ().Anchor1.localPosition;
		newLink.transform.rotation = endLinkPart.transform.rotation;
		
		//using the same rotation, so they need to be in the same position for joint to continue
		newLink.transform.position = endLinkPart.transform.position;
		newLink.transform.localScale = endLinkPart.transform.localScale;
		
		//New link needs to be translated back on the line facing the Player
		Vector2 translateBy = -newLinkAnchor;
		translateBy.Scale (endLinkPart.transform.localScale);
		
		// Translate works in local space, so the Anchor2 offset, scaled like the neighbour,
		// follows the shared rotation back toward the player.
		newLink.transform.Translate (translateBy);

		//Adding link to list
		links.Insert (0, newLink);


		Collider2D[] colliders = newLink.GetComponents<Collider2D>();
		
		foreach(Collider2D c2d in colliders) {
			Physics2D.IgnoreCollision(c2d, player.collider2D);
		}
	}

	//Removes all chains from the scene. Used to cleanup
	public void DestroyChain ()
	{
		foreach (GameObject link in links) {
			DestroyObject (link);
		}
		
		links.Clear ();
		
	}

	public void Shoot (Vector2 direction)
	{
		// Ignored while already shooting or within cooldownTime seconds of the last shot. A
		// grappled hook is released before the new shot.
		if (_state != State.Shooting && Time.time - _lastShootTime > cooldownTime) {
			
			_lastShootTime = Time.time;
			
			if (_state == State.Grappled) {
				UnGrapple ();
			}
		
			//Reset everything and mark it for shooting
			_state = State.Shooting;
			hookshot.SetActive (true);
			SetPlayerCollisions (false);


			DestroyChain ();
			CreateHookshot ();
			hookshotEnd.transform.position = transform.position;
			float ang = Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg;
			hookshotEnd.transform.rotation = Quaternion.AngleAxis (ang, Vector3.forward);
			
			_shootVelocity = direction;
			
			//Can change the shoot momentum
			_shootVelocity.Scale (new Vector2 (hookshotSpeed * 1.0f, hookshotSpeed * 1.0f));

		}
	}

	public void SetPlayerCollisions(bool enabled)
	{
		Physics2D.IgnoreLayerCollision(hookshot.layer, hookshot.layer);
	}

	public void StopShooting ()
	{
		// Hooks that stop shooting can no longer damage, but can still latch.
		_state = State.Idle;
		
		//Depending now on the hookshot joint to drag the ball around
		hookshotEnd.GetComponent<Hook>().hitEnabled = false;

		foreach(GameObject link in links)
			link.rigidbody2D.velocity = Vector2.zero;

		AttachLinks ();
	}

	public void Retract ()
	{
		_state = State.Retracting;
		
		// Started by name, so renaming QuickRetract breaks this call.
		StartCoroutine ("QuickRetract");
	}

	public IEnumerator QuickRetract ()
	{

		
		yield return new WaitForSeconds(0.01f);
		
		foreach (GameObject link in links)
			link.rigidbody2D.angularDrag = 20;
		
		// Removes links from the player end and re-hangs the player on each new front link. The
		// loop stops early if the state leaves Retracting, as a new Shoot does.
		while(links.Count > 0 && _state == State.Retracting) {
			DestroyObject(links[0]);
			links.RemoveAt(0);
			if(links.Count > 0) {
				AttachPlayerToLastLink ();
				yield return new WaitForSeconds(retractTime);
			}
		}
		
		UnGrapple ();		

	}

	void Update ()
	{
		if (_state == State.Shooting) {
			
			foreach (GameObject link in links)
				link.rigidbody2D.velocity = _shootVelocity;

		
			Vector3 direction = hookshotEnd.transform.position - transform.position;

			//Assuming linkPrefab1 and 2 is the same size
			float linkSize = linkPrefab1.GetComponent<SpriteRenderer>().bounds.size.x;
			Vector2 anchor1 = linkPrefab1.GetComponent<Link> ().Anchor2.localPosition;
			Vector2 anchor2 = linkPrefab2.GetComponent<Link> ().Anchor1.localPosition;

			// Adds links until the average spacing is at most one scaled link plus both anchor
			// offsets. With scale 0.3, size 1 and anchors of 0.1, that is 0.36 per link, so a 3.6
			// gap needs 10 entries.
			while (direction.magnitude/links.Count > hookshotScale*(linkSize+anchor1.x+anchor2.x))
				AddChainLink ();
			
			// The count includes the hook. Going past linkCount ends the shot and hinges the chain
			// together.
			if (links.Count > linkCount)
				StopShooting ();
			
		} else if (_doRetract) {
			_doRetract = false;
			Retract ();
		}

	}
	

	void HandleOnHookshotGrappled ()
	{
		//The end part of the hookshot has touched an object

		if (_state == State.Shooting) {
			_state = State.Grappled;
			AttachPlayerToLastLink ();
			
			
			OnHookshotGrappled();
		}
		
	}

	//Initializing all the joints with each chain link
	void AttachLinks ()
	{
		// Each link is hinged to its neighbour toward the hook. The hook is last in the list, so
		// it gets no hinge here.
		for (int i = 0; i < links.Count - 1; ++i) {
			
			GameObject link1 = links [i];
			GameObject link2 = links [i + 1];
			Vector2 link1Anchor = link1.GetComponent<Link> ().Anchor2.localPosition;
			Vector2 link2Anchor = link2.GetComponent<Link> ().Anchor1.localPosition;
			HingeJoint2D hinge = link1.GetComponent<HingeJoint2D> ();
			hinge.connectedBody = link2.GetComponent<Rigidbody2D> ();
			hinge.anchor = link1Anchor;
			hinge.connectedAnchor = link2Anchor;
			hinge.enabled = true;
			link1.rigidbody2D.velocity = Vector2.zero;
		}

	}

	//Dragging the Player ball anchored to the last link --- Player is controlled by input
	void AttachPlayerToLastLink ()
	{
		AttachLinks ();
		// The player hangs from links[0], the link nearest it, at that link's Anchor1.
		GameObject link = links [0];
		Vector2 playerAnchor = Vector2.zero;
		Vector3 linkAnchor = link.GetComponent<Link> ().Anchor1.localPosition;

		
		_playerJoint.connectedBody = link.rigidbody2D;
		_playerJoint.anchor = playerAnchor;
		_playerJoint.connectedAnchor = linkAnchor;
		
		_playerJoint.enabled = true;
	}

	public void UnGrapple ()
	{

		
		_state = State.Idle;

		_playerJoint.connectedBody = null;
		_playerJoint.anchor = Vector2.zero;
		_playerJoint.connectedAnchor = Vector2.zero;
		
		_playerJoint.enabled = false;
		

	}
}
