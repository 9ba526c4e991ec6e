// Stand-in for the engine's UI components (UnityEngine.UI), which these machines lack.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;

		public Sprite sprite { get; set; }
	}

	public class Button : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}
}
