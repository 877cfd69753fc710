using UnityEngine;

/// <summary>
/// Player teleport.
/// </summary>
public class Teleport : MonoBehaviour {

	public Transform target;
	public Vector2	 offset;
}
