/*
 * Turns trigger contacts from a hand's two collider proxies into button presses for one input
 * device, filtering by each button's pointerOnly and indexFingerOnly flags.
 */
using UnityEngine;

namespace Bowser.Legacy
{
	public class BowserButtonPhysicalTrigger
	{
		private readonly BowserButtonHandler buttonHandler;

		private readonly RGXR_Device inputDevice;

		public BowserButtonPhysicalTrigger(
			BowserButtonHandler buttonHandler,
			RGXR_Device inputDevice,
			BowserButtonPhysicalTriggerData triggerData)
		{
			this.buttonHandler = buttonHandler;
			this.inputDevice = inputDevice;

			// These subscriptions are not removed here; BowserButtonPhysicalTriggerData.Clear
			// drops them along with any others.
			triggerData.handTriggerProxy.onTriggerEnter += OnHandTriggerEnter;
			triggerData.indexFingerTriggerProxy.onTriggerEnter += OnIndexTipTriggerEnter;
		}

		private void OnIndexTipTriggerEnter(Collider myCollider, Collider other)
		{
			CheckForButtonCollision(other, true);
		}

		private void OnHandTriggerEnter(Collider myCollider, Collider other)
		{
			CheckForButtonCollision(other, false);
		}

		private bool CheckForButtonCollision(Collider other, bool collidingWithIndex)
		{
			GameObject collidedWith = other.gameObject;

			if (!buttonHandler.CheckIfButton(collidedWith))
			{
				return false;
			}

			// Searches from the collider upward, so a collider on a child of the button still
			// finds it.
			var button = collidedWith.GetComponentInParent<BowserButtonData>();

			if (button == null)
			{
				return false;
			}

			if (button.pointerOnly)
			{
				return false;
			}

			// Index-only buttons accept only the fingertip proxy, and other buttons accept either
			// proxy. Returns true once a press is attempted, even if TryToPress ignores it.
			if ((button.indexFingerOnly && collidingWithIndex) || !button.indexFingerOnly)
			{
				buttonHandler.TryToPress(button, inputDevice);

				return true;
			}

			return false;
		}
	}
}
