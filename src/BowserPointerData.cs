/*
 * Empty MonoBehaviour with no members and no behaviour of its own.
 */
using UnityEngine;

namespace Bowser.Legacy
{
	public class BowserPointerData : MonoBehaviour
	{
	}
}
