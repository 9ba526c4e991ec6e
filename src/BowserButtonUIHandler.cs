/*
 * Adds haptic and sound feedback to UI event triggers for XR hand controllers. SetUpButtonEffects
 * appends click-haptics, hover-haptics and click-sound entries to each EventTrigger and records
 * them. RemoveButtonEffects takes back only those recorded entries. Haptics go to whichever
 * controller GetActiveDevice picks when the event fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;

namespace Bowser.Legacy
{
	public class BowserButtonUIHandler
	{	
		private IBowserButtonTriggerHandler triggerHandler;

		/// <summary>
		/// Looked up once, when the handler is constructed, and not refreshed afterwards.
		/// </summary>
		private InputDevice deviceLeft = InputDevices.GetDeviceAtXRNode(XRNode.LeftHand);
		private InputDevice deviceRight = InputDevices.GetDeviceAtXRNode(XRNode.RightHand);

		/// <summary>
		/// Clicks use a stronger, longer pulse than hovers: amplitude 0.9 for 0.1 s, against 0.3
		/// for 0.005 s.
		/// </summary>
		private float clickHapticsAmplitude = 0.9f;
		private float clickHapticsDuration = 0.1f;

		private float hoverHapticsAmplitude = 0.3f;
		private float hoverHapticsDuration = 0.005f;

		private BowserButtonData.SoundEffect clickSound = BowserButtonData.SoundEffect.Generic2d;

		/// <summary>
		/// The entries that AddEvents put into the triggers, until RemoveEvents takes them out.
		/// </summary>
		private readonly List<EventTrigger.Entry> addedEntries = new List<EventTrigger.Entry>();

		public BowserButtonUIHandler(IBowserButtonTriggerHandler triggerHandler)
		{
			this.triggerHandler = triggerHandler;
		}

		public void SetUpButtonEffects(EventTrigger[] triggers)
		{
			foreach (EventTrigger trigger in triggers)
			{
				AddEvents(trigger);
			}
		}

		public void RemoveButtonEffects(EventTrigger[] triggers)
		{
			foreach (EventTrigger trigger in triggers)
			{
				RemoveEvents(trigger);
			}
		}

		private void AddEvents(EventTrigger trigger)
		{
			var onClickEntry = new EventTrigger.Entry();
			var onHoverEntry = new EventTrigger.Entry();
			var onClickSoundEntry = new EventTrigger.Entry();

			//Haptics on Click
			onClickEntry.eventID = EventTriggerType.PointerClick;
			//Haptics on Hover
			onHoverEntry.eventID = EventTriggerType.PointerEnter;
			//Play SFX on Click
			onClickSoundEntry.eventID = EventTriggerType.PointerClick;

			onClickEntry.callback.AddListener((_) => { PlayClickHaptics(); });
			onHoverEntry.callback.AddListener((_) => { PlayHoverHaptics(); });
			// The lambda captures trigger, so the sound plays at that trigger's position at click
			// time.
			onClickSoundEntry.callback.AddListener((_) => { PlayClickSound(trigger.transform); });

			trigger.triggers.Add(onClickEntry);
			trigger.triggers.Add(onHoverEntry);
			trigger.triggers.Add(onClickSoundEntry);
			// Calling AddEvents twice on one trigger adds a second set of entries, so each piece
			// of feedback plays twice.
			addedEntries.AddRange(new[] { onClickEntry, onHoverEntry, onClickSoundEntry });
		}

		/// <summary>
		/// List.Remove returns true only for a recorded entry, and it also drops that entry from
		/// addedEntries.
		/// </summary>
		private void RemoveEvents(EventTrigger trigger)
		{
			// Entries that other code added to the trigger stay.
			trigger.triggers.RemoveAll(entry => addedEntries.Remove(entry));
		}

		private void PlayClickHaptics()
		{
			InputDevice? activeDevice = GetActiveDevice();

			if (activeDevice != null)
			{
				// The pulse goes to whichever stored device the chosen one equals.
				if (activeDevice == deviceLeft)
				{
					deviceLeft.SendHapticImpulse(1u, clickHapticsAmplitude, clickHapticsDuration);
				}

				if (activeDevice == deviceRight)
				{
					deviceRight.SendHapticImpulse(1u, clickHapticsAmplitude, clickHapticsDuration);
				}
			}
		}

		private void PlayHoverHaptics()
		{
			InputDevice? activeDevice = GetActiveDevice();

			if (activeDevice != null)
			{
				if (activeDevice == deviceLeft)
				{
					deviceLeft.SendHapticImpulse(1u, hoverHapticsAmplitude, hoverHapticsDuration);
				}

				if (activeDevice == deviceRight)
				{
					deviceRight.SendHapticImpulse(1u, hoverHapticsAmplitude, hoverHapticsDuration);
				}
			}
		}

		private void PlayClickSound(Transform buttonTransform)
		{
			triggerHandler.OnButtonClicked(buttonTransform.position, clickSound);
		}

		public void EnableButton(Button button, bool active)
		{
			button.interactable = active;
		}

		/// <summary>
		/// Returns the controller whose trigger is pulled further, of those that report a trigger
		/// value. On a tie, such as a hover with neither trigger pulled, the left one is returned.
		/// </summary>
		private InputDevice? GetActiveDevice()
		{
			// Example: left at 0.2 and right at 0.8 returns right. Left at 0.5 with the right not
			// reporting returns left. If neither reports, the result is null and no haptics play.
			bool rightReports = deviceRight.TryGetFeatureValue(CommonUsages.trigger, out float rightTrigger);

			if (deviceLeft.TryGetFeatureValue(CommonUsages.trigger, out float leftTrigger) &&
			    (!rightReports || leftTrigger >= rightTrigger))
			{
				return deviceLeft;
			}
			if (rightReports)
			{
				return deviceRight;
			}

			return null;
		}
	}
}
