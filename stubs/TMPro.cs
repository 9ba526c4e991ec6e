// Stand-in for TextMeshPro's text components (TMPro), which these machines lack.
using UnityEngine;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		public bool enableVertexGradient { get; set; }
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
