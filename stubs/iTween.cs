// Small replacement for iTween (tweening for Unity), written from its one caller in src/: ShakePosition. As a
// component on the target, run by the engine loop, it shakes the target's localPosition by a random offset
// within +-amount on each axis that fades to zero over `time` seconds, then puts it back where it was.
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 _start;
	Vector3 _amount;
	float _from;
	float _time;

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		iTween shake = target.AddComponent<iTween>();
		shake._start = target.transform.localPosition;
		shake._amount = amount;
		shake._from = Time.time;
		shake._time = time;
	}

	void Update()
	{
		float left = 1 - (Time.time - _from) / _time;
		if (left <= 0)
		{
			transform.localPosition = _start;
			Destroy(this);
			return;
		}
		transform.localPosition = _start + new Vector3(Offset(_amount.x), Offset(_amount.y), Offset(_amount.z)) * left;
	}

	static float Offset(float amount) { return (Random.value * 2 - 1) * amount; }
}
