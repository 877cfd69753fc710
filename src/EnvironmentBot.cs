/*
 * Shakes three child layers with iTween, found by name in Start: BG, BG2 and Tiles. Each layer
 * moves by a different fraction of one strength value, so nearer layers shake harder.
 */
using UnityEngine;

public class EnvironmentBot : MonoBehaviour
{

	Transform _bg;
	Transform _bg2;
	Transform _platforms;

	// Use this for initialization
	void Start ()
	{
	
		_bg = transform.FindChild ("BG");
		_bg2 = transform.FindChild ("BG2");
		_platforms = transform.FindChild ("Tiles");

	}

	/// <summary>
	/// Example: strength 0.3 gives per-axis shake amounts of 0.09 for BG, 0.18 for BG2 and 0.3 for
	/// Tiles, all over the same duration.
	/// </summary>
	public void Shake (float strength = 0.3f, float duration = 1.3f)
	{
	
		iTween.ShakePosition (_bg.gameObject, new Vector3 (strength * 0.3f, strength * 0.3f, strength * 0.3f), duration);
		iTween.ShakePosition (_bg2.gameObject, new Vector3 (strength * 0.6f, strength * 0.6f, strength * 0.6f), duration);
		
		iTween.ShakePosition (_platforms.gameObject, new Vector3 (strength * 1f, strength * 1f, strength * 1f), duration);

	}
	
}
