/*
 * Acts as the tip of a grappling chain. Touching a layer-13 object pins its hinge at the hook's
 * position and raises OnHookshotGrappled. Touching a Player on a layer outside ignoreLayers,
 * before any grapple, damages that Player and credits the owning player.
 */
using UnityEngine;

public class Hook : MonoBehaviour {
	
	public delegate void HookshotGrappledDelegate();

	public event HookshotGrappledDelegate OnHookshotGrappled;

	HingeJoint2D _hinge;

	public LayerMask ignoreLayers;

	public Player player;

	public bool hitEnabled;

	// Use this for initialization
	void Start () {
		
		_hinge = GetComponent<HingeJoint2D> ();
		hitEnabled = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnCollisionEnter2D(Collision2D theCollision) {
	
		if (theCollision.gameObject.layer == 13) {
			_hinge.connectedAnchor = transform.position;
			_hinge.enabled = true;
			// Clearing hitEnabled after a grapple stops later Player contacts from dealing damage.
			hitEnabled = false;
			OnHookshotGrappled();
		}else if(hitEnabled && (ignoreLayers.value & 1 << theCollision.gameObject.layer) == 0 && theCollision.gameObject.GetComponent<Player>() != null){
			Debug.Log("hingeEnabled:" + _hinge.enabled);
			theCollision.gameObject.GetComponent<Player>().Damage(player);
		}
	}

	void OnCollisionExit2D(Collision2D theCollision) {

	}

}
