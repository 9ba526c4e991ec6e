/*
 * Receives click positions with their sound effect, and hover positions, from both button
 * handlers.
 */
using UnityEngine;

namespace Bowser.Legacy
{
    public interface IBowserButtonTriggerHandler
    {
	    void OnButtonClicked(Vector3 position, BowserButtonData.SoundEffect pressSound);
	    void OnButtonHover(Vector3 position);
    }
}
