/*
 * Stores two scene transforms as anchors; it has no behaviour of its own.
 */
using UnityEngine;

public class Link : MonoBehaviour {

	public Transform Anchor1;
	public Transform Anchor2;
}
