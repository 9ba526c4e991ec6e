/*
 * Plays a haptic pulse of a given amplitude and duration on a device.
 */
using UnityEngine;

namespace Bowser.Legacy
{
	public interface IBowserButtonHaptics
	{
		void PlayHaptics(RGXR_Device device, float amplitude, float duration);
	}
}
