// Stand-in for Unity's UnityEngine.UI.Button: a MonoBehaviour whose animator is the Animator on its object.
namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public Animator animator { get { return GetComponent<Animator>(); } }
	}
}
