using UnityEngine;

namespace Bowser.Legacy
{
	/// <summary>
	/// Base component of the per-hand data. It has no members of its own.
	/// </summary>
	public class BowserPhysicalHandData : MonoBehaviour
	{
	}
}
