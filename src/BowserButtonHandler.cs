/*
 * Runs the press, return and hover effects for registered buttons from a per-frame Tick.
 * RegisterBowserButton snapshots each effect's default visuals and hooks the button's enable and
 * disable callbacks, so activeButtons follows the active buttons. TryToPress, ForcePress and
 * TryToPressFromRemote start a press through EnterState. Tick then counts down stateTimer and
 * blends positions for the Translate and Mechanical effects. It raises the pressed event at the
 * end of a local press and moves the button through ReturningToIdle back to Idle. Unregistered
 * buttons are queued and removed after Tick's loop, so unregistering does not shrink the lists
 * mid-loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bowser.Legacy
{
	public class BowserButtonHandler
	{
		/// <summary>
		/// Receives click sounds from EnterState and hover notifications from AddHover.
		/// </summary>
		private readonly IBowserButtonTriggerHandler triggerHandler;

		/// <summary>
		/// allButtonInstances holds every registered button for Stop, and activeButtons holds the
		/// subset Tick updates. removeButtonInstances holds buttons waiting for removal at the end
		/// of Tick.
		/// </summary>
		private readonly List<BowserButtonData> allButtonInstances;

		private readonly List<BowserButtonData> activeButtons;

		private readonly List<BowserButtonData> removeButtonInstances;

		private readonly IBowserButtonHaptics haptics;

		/// <summary>
		/// Optional; every call to it is null-conditional.
		/// </summary>
		private IBowserButtonRegistrationListener registrationListener;

		public BowserButtonHandler(IBowserButtonTriggerHandler triggerHandler, IBowserButtonHaptics haptics)
		{
			this.triggerHandler = triggerHandler;

			allButtonInstances = new List<BowserButtonData>();
			activeButtons = new List<BowserButtonData>();
			removeButtonInstances = new List<BowserButtonData>();
			this.haptics = haptics;
		}

		public void SetRegistrationListener(IBowserButtonRegistrationListener newRegistrationListener)
		{
			registrationListener = newRegistrationListener;
		}

		/// <summary>
		/// Stop later removes onButtonPressed together with any other subscribers.
		/// </summary>
		public void RegisterBowserButton(BowserButtonData button, BowserButtonData.OnButtonPressedHandler onButtonPressed)
		{
			RegisterBowserButton(button);
			button.OnButtonPressed += onButtonPressed;
		}

		/// <summary>
		/// A duplicate call adds the button twice to allButtonInstances, and to activeButtons if it
		/// is active. Tick would then advance its timers twice per frame.
		/// </summary>
		public void RegisterBowserButton(BowserButtonData button)
		{
			allButtonInstances.Add(button);
			registrationListener?.OnButtonRegistered(button);

			// Snapshots the defaults each effect later restores, so the component that effect
			// reads must be assigned. GameObjectSwap, GameObjectSwapToggle and HoverGameObjectSwap
			// take no snapshot.
			switch (button.pressEffect)
			{
				case BowserButtonData.PressEffect.Translate:
					button.visualsIdlePosition = button.buttonVisuals.transform.localPosition;

					break;
				case BowserButtonData.PressEffect.ColorChange:
					button.defaultColor = button.image.color;

					break;
				case BowserButtonData.PressEffect.ImageSwap:
					button.defaultImage = button.image.sprite;

					break;
				case BowserButtonData.PressEffect.MeshSwapToggle:
					button.defaultMesh = button.meshFilter.mesh;

					break;
				case BowserButtonData.PressEffect.HoverSizeAndColor:
					button.defaultColor = button.image.color;
					button.defaultScale = button.image.transform.localScale;

					break;
				case BowserButtonData.PressEffect.HoverSize:
					button.defaultScale = button.buttonVisuals.transform.localScale;

					break;
				case BowserButtonData.PressEffect.HoverMatAndGradientSwap:
					button.defaultMaterial = button.buttonRenderer.sharedMaterial;
					button.defaultScale = button.buttonVisuals.transform.localScale;

					break;
				case BowserButtonData.PressEffect.Mechanical:
					button.visualsIdlePosition = button.mechanicalButtonVisuals.transform.localPosition;
					button.canBePressedDown = true;

					break;
			}

			// Installed before the activeInHierarchy check, so later OnEnable and OnDisable calls
			// keep activeButtons in step.
			button.SetCallbacks(OnButtonEnabled, OnButtonDisabled);

			// An inactive button is left out here and added by OnButtonEnabled once its object is
			// enabled.
			if (button.gameObject.activeInHierarchy)
			{
				activeButtons.Add(button);
			}
		}

		/// <summary>
		/// Only queues the button, which stays in both lists until the end of the next Tick.
		/// </summary>
		public void UnregisterBowserButton(BowserButtonData button)
		{
			removeButtonInstances.Add(button);
			registrationListener?.OnButtonUnregistered(button);
		}

		/// <summary>
		/// Appended at the end, so a button enabled during Tick is still reached by the running
		/// loop, whose bound is read on each pass.
		/// </summary>
		private void OnButtonEnabled(BowserButtonData button)
		{
			activeButtons.Add(button);
		}

		/// <summary>
		/// An interrupted press never raises the pressed event. The button is put in
		/// ReturningToIdle, but it is no longer in activeButtons, so its return finishes only after
		/// it is enabled again.
		/// </summary>
		private void OnButtonDisabled(BowserButtonData button)
		{
			activeButtons.Remove(button);

			if (button.state == BowserButtonData.State.BeingPressed)
			{
				EnterState(button, BowserButtonData.State.ReturningToIdle);
			}
		}

		public void Tick()
		{
			// Read once, so every button advances by the same frame time.
			float deltaTime = Time.deltaTime;

			for (int i = 0; i < activeButtons.Count; ++i)
			{
				BowserButtonData button = activeButtons[i];

				// The last decrement can take the timer below zero, and it is not decreased
				// further.
				if (button.stateTimer > 0)
				{
					button.stateTimer -= deltaTime;
				}

				// Example: after DelayedActivation(button, 0.5) at 60 fps, about 30 frames pass
				// before canPress turns true. A timer at NO_DELAY or zero is ignored, leaving
				// canPress false.
				if (!button.canPress &&
				    button.delayedActivationTimer > 0)
				{
					button.delayedActivationTimer -= deltaTime;

					if (button.delayedActivationTimer <= 0)
					{
						button.canPress = true;
					}
				}

				// The seconds left in the current state. The blend used is 1 - remaining/duration.
				// For example, with pressTime 0.05 and 0.02 left, t = 0.6. Lerp clamps t, so
				// overshooting past zero stays at the end position.
				float timeRemaining = button.stateTimer;

				// Idle has no case, so an idle button only has its timers advanced.
				switch (button.state)
				{
					// Effects without a position animation just wait out pressTime here, because
					// EnterState already set their pressed visuals.
					case BowserButtonData.State.BeingPressed:
					{
						switch (button.pressEffect)
						{
							case BowserButtonData.PressEffect.Translate:
							{
								// Example: with idle (0,0,0), pressedPosition (0,-0.01,0) and the
								// offset flag set, the target is (0,-0.01,0). At t = 0.6 the
								// visuals sit at (0,-0.006,0).
								Vector3 targetPosition = button.pressedPositionIsOffset
									? button.visualsIdlePosition + button.pressedPosition
									: button.pressedPosition;

								button.buttonVisuals.transform.localPosition =
									Vector3.Lerp(button.visualsIdlePosition, targetPosition, 1 - (timeRemaining / button.pressTime));

								break;
							}
							
							case BowserButtonData.PressEffect.Mechanical:
							{
								// canBePressedDown picks the starting point, originalPosition when
								// true and pressedInPosition when false. Both paths end at
								// pressedDownPosition.
								if (button.canBePressedDown)
								{
									button.buttonVisuals.transform.localPosition =
										Vector3.Lerp(button.originalPosition, button.pressedDownPosition, 1 - (timeRemaining / button.pressTime));
								}
								else
								{
									button.buttonVisuals.transform.localPosition =
										Vector3.Lerp(button.pressedInPosition, button.pressedDownPosition, 1 - (timeRemaining / button.pressTime));
								}

								break;
							}
						}

						// Only local presses raise OnButtonPressed. Remote presses still animate
						// and still reached triggerHandler and haptics in EnterState.
						if (timeRemaining <= 0)
						{
							if (button.isLocalPress)
							{
								button.SendPressedEvent(button.latestInputDevice);
							}

							EnterState(button, BowserButtonData.State.ReturningToIdle);
						}

						break;
					}
					// Translate blends back over returnTime. The Mechanical branch divides by
					// pressTime even though stateTimer starts at returnTime. With the defaults of
					// 0.15 and 0.05, t stays clamped at 0 for the first 0.1 s, and the motion
					// happens in the last 0.05 s.
					case BowserButtonData.State.ReturningToIdle:
					{
						switch (button.pressEffect)
						{
							case BowserButtonData.PressEffect.Translate:
							{
								Vector3 targetPosition = button.pressedPositionIsOffset
									? button.visualsIdlePosition + button.pressedPosition
									: button.pressedPosition;

								button.buttonVisuals.transform.localPosition =
									Vector3.Lerp(targetPosition, button.visualsIdlePosition, 1 - (timeRemaining / button.returnTime));

								break;
							}
							case BowserButtonData.PressEffect.Mechanical:
							{
								if (button.canBePressedDown)
								{
									button.buttonVisuals.transform.localPosition =
										Vector3.Lerp(button.pressedDownPosition, button.pressedInPosition, 1 - (timeRemaining / button.pressTime));
								}

								if (!button.canBePressedDown)
								{
									button.buttonVisuals.transform.localPosition =
										Vector3.Lerp(button.pressedDownPosition, button.originalPosition, 1 - (timeRemaining / button.pressTime));
								}

								break;
							}
						}

						if (timeRemaining <= 0)
						{
							EnterState(button, BowserButtonData.State.Idle);
							// Flips the latch: a press that started at originalPosition leaves the
							// button resting at pressedInPosition, and the next press brings it
							// back to originalPosition.
							if (button.pressEffect == BowserButtonData.PressEffect.Mechanical)
							{
								button.canBePressedDown = !button.canBePressedDown;
							}
						}

						break;
					}

					// EnterState sets no timer for Disabled, so the blend runs on whatever time
					// the previous state left. Once that is at or below zero, the button holds
					// pressedInPosition.
					case BowserButtonData.State.Disabled:
					{
						if (button.pressEffect == BowserButtonData.PressEffect.Mechanical)
						{
							button.buttonVisuals.transform.localPosition =
								Vector3.Lerp(button.originalPosition, button.pressedInPosition, 1 - (timeRemaining / button.pressTime));
						}

						break;
					}
					// Enabled lasts one Tick: the position is set once, and the button goes
					// straight to Idle.
					case BowserButtonData.State.Enabled:
					{
						if (button.pressEffect == BowserButtonData.PressEffect.Mechanical)
						{
							button.buttonVisuals.transform.localPosition =
									Vector3.Lerp(button.pressedInPosition, button.originalPosition, 1 - (timeRemaining / button.pressTime));

						}

						EnterState(button, BowserButtonData.State.Idle);

						break;
					}
				}

				// A callback that disabled this button or an earlier one shifted the next button to i.
				if (i < activeButtons.Count && activeButtons[i] != button)
				{
					// Example: disabling button 0 from its own pressed callback moves button 1 to
					// index 0. Stepping back makes the loop visit index 0 again instead of
					// skipping button 1.
					--i;
				}
			}

			//Remove the buttons that were marked for removal during the iteration
			if (removeButtonInstances.Count > 0)
			{
				foreach (BowserButtonData button in removeButtonInstances)
				{
					allButtonInstances.Remove(button);
					activeButtons.Remove(button);
				}

				removeButtonInstances.Clear();
			}
		}

		/// <summary>
		/// Sets the state and applies its entry effects. Only BeingPressed and ReturningToIdle load
		/// stateTimer, and entering Disabled or Enabled changes nothing else here.
		/// </summary>
		private void EnterState(BowserButtonData button, BowserButtonData.State newState)
		{
			button.state = newState;

			switch (newState)
			{
				// Undoes what BeingPressed changed; Mechanical positions are left to Tick.
				case BowserButtonData.State.Idle:
				{
					switch (button.pressEffect)
					{
						case BowserButtonData.PressEffect.Translate:
							button.buttonVisuals.transform.localPosition = button.visualsIdlePosition;
							break;
						case BowserButtonData.PressEffect.ColorChange:
							button.image.color = button.defaultColor;
							break;
						case BowserButtonData.PressEffect.ImageSwap:
							button.image.sprite = button.defaultImage;
							break;
						case BowserButtonData.PressEffect.GameObjectSwap:
							button.buttonVisuals.SetActive(true);
							button.pressedButtonVisuals.SetActive(false);
							break;
					}

					break;
				}
				case BowserButtonData.State.BeingPressed:
				{
					button.stateTimer = button.pressTime;

					switch (button.pressEffect)
					{
						case BowserButtonData.PressEffect.ColorChange:
							button.image.color = button.pressedColor;
							break;
						case BowserButtonData.PressEffect.ImageSwap:
							button.image.sprite = button.pressedImage;
							break;
						case BowserButtonData.PressEffect.GameObjectSwap:
							button.buttonVisuals.SetActive(false);
							button.pressedButtonVisuals.SetActive(true);
							break;
					}

					// Every press, local or remote, reaches triggerHandler and haptics here,
					// before any animation frame runs.
					triggerHandler.OnButtonClicked(button.transform.position, button.pressSound);

					PlayHaptics(button.latestInputDevice, button.pressHaptic);

					break;
				}
				case BowserButtonData.State.ReturningToIdle:
				{
					button.stateTimer = button.returnTime;

					break;
				}
			}
		}

		/// <summary>
		/// None plays nothing. Mini and Tiny differ only in amplitude, 0.12 against 0.2, and both
		/// last 0.1.
		/// </summary>
		private void PlayHaptics(RGXR_Device device, BowserButtonData.HapticEffect hapticEffect)
		{
			switch (hapticEffect)
			{
				case BowserButtonData.HapticEffect.Mini:
					haptics.PlayHaptics(device, 0.12f, 0.1f);

					break;

				case BowserButtonData.HapticEffect.Tiny:
					haptics.PlayHaptics(device, 0.2f, 0.1f);

					break;
			}
		}

		/// <summary>
		/// Only the hover effects change visuals, but every button raises OnHoverStart and notifies
		/// triggerHandler. The scale is always computed from defaultScale, so a repeated call gives
		/// 1.05 × default again rather than compounding.
		/// </summary>
		public void AddHover(BowserButtonData button, RGXR_Device device)
		{
			switch (button.pressEffect)
			{
				case BowserButtonData.PressEffect.HoverSizeAndColor:
					button.image.transform.localScale = button.defaultScale * button.hoverScaleFactor;
					button.image.color = button.hoverColor;
					PlayHaptics(device, button.hoverHaptics);

					break;
				case BowserButtonData.PressEffect.HoverSize:
					button.buttonVisuals.transform.localScale = button.defaultScale * button.hoverScaleFactor;
					PlayHaptics(device, button.hoverHaptics);

					break;
				case BowserButtonData.PressEffect.HoverMatAndGradientSwap:
					button.buttonRenderer.sharedMaterial = button.hoverMat;
					button.buttonVisuals.transform.localScale = button.defaultScale * button.hoverScaleFactor;

					if (button.buttonText != null)
					{
						button.buttonText.enableVertexGradient = false;
					}

					if (button.buttonTextUGUI != null)
					{
						button.buttonTextUGUI.enableVertexGradient = false;
					}

					PlayHaptics(device, button.hoverHaptics);

					break;
				case BowserButtonData.PressEffect.HoverGameObjectSwap:
					button.buttonVisuals.SetActive(false);
					button.hoverButtonVisuals.SetActive(true);
					PlayHaptics(device, button.hoverHaptics);

					break;
			}

			button.SendOnHoverStartEvent();

			triggerHandler.OnButtonHover(button.transform.position);
		}

		/// <summary>
		/// Restores the values snapshotted at registration. Unlike AddHover, it does not notify
		/// triggerHandler.
		/// </summary>
		public void RemoveHover(BowserButtonData button)
		{
			switch (button.pressEffect)
			{
				case BowserButtonData.PressEffect.HoverSizeAndColor:
					button.image.transform.localScale = button.defaultScale;
					button.image.color = button.defaultColor;

					break;
				case BowserButtonData.PressEffect.HoverSize:
					button.buttonVisuals.transform.localScale = button.defaultScale;

					break;
				case BowserButtonData.PressEffect.HoverMatAndGradientSwap:
					button.buttonRenderer.sharedMaterial = button.defaultMaterial;
					button.buttonVisuals.transform.localScale = button.defaultScale;

					if (button.buttonText != null)
					{
						button.buttonText.enableVertexGradient = true;
					}

					if (button.buttonTextUGUI != null)
					{
						button.buttonTextUGUI.enableVertexGradient = true;
					}

					break;
				case BowserButtonData.PressEffect.HoverGameObjectSwap:
					button.buttonVisuals.SetActive(true);
					button.hoverButtonVisuals.SetActive(false);

					break;
			}

			button.SendOnHoverEndEvent();
		}

		/// <summary>
		/// A press needs Idle, canPress and an active, enabled component. Presses during an
		/// animation are dropped, not queued.
		/// </summary>
		public void TryToPress(BowserButtonData button, RGXR_Device inputDevice)
		{
			if (button.state == BowserButtonData.State.Idle && button.canPress && button.isActiveAndEnabled)
			{
				ForcePress(button, inputDevice);
			}
		}

		/// <summary>
		/// Skips every check, so a call mid-animation restarts the press and resets stateTimer to
		/// pressTime.
		/// </summary>
		public void ForcePress(BowserButtonData button, RGXR_Device inputDevice)
		{
			button.isLocalPress = true;
			button.latestInputDevice = inputDevice;

			EnterState(button, BowserButtonData.State.BeingPressed);
		}

		public void TryToPressFromRemote(BowserButtonData button)
		{
			// In C#, && binds before ||. A Mechanical button therefore passes whatever its state
			// or canPress, while other effects need Idle and canPress.
			if (button.state == BowserButtonData.State.Idle && button.canPress || button.pressEffect == BowserButtonData.PressEffect.Mechanical)
			{
				button.isLocalPress = false;
				// This device value is what EnterState then passes to haptics for the remote
				// press.
				button.latestInputDevice = unchecked((RGXR_Device) (-1));

				EnterState(button, BowserButtonData.State.BeingPressed);
			}
		}

		/// <summary>
		/// Sets the toggle visuals directly, without touching state or timers. Any effect other
		/// than the two toggles only logs a warning.
		/// </summary>
		public void Toggle(BowserButtonData button, bool toggled)
		{
			switch (button.pressEffect)
			{
				case BowserButtonData.PressEffect.GameObjectSwapToggle:
					button.buttonVisuals.SetActive(!toggled);
					button.pressedButtonVisuals.SetActive(toggled);

					break;

				case BowserButtonData.PressEffect.MeshSwapToggle:
					button.meshFilter.mesh = toggled ? button.pressedMesh : button.defaultMesh;

					break;

				default:
					Debug.LogWarning($"[BowserButtonHandler] trying to toggle button {button} on game object {button.gameObject.name} but there is no toggle effect defined for press effect {button.pressEffect}!");

					break;
			}
		}

		/// <summary>
		/// Pressing stays blocked until Tick counts the delay down. A delay of zero or less never
		/// re-enables the button.
		/// </summary>
		public void DelayedActivation(BowserButtonData button, float delay)
		{
			button.canPress = false;
			button.delayedActivationTimer = delay;
		}

		/// <summary>
		/// Only acts on Mechanical buttons. With changePosition, canBePressedDown is set to match,
		/// so an enabled button's next press starts from originalPosition.
		/// </summary>
		public void ForceToggle(BowserButtonData button, bool canBePressed, bool changePosition)
		{
			if (button.pressEffect == BowserButtonData.PressEffect.Mechanical)
			{
				button.canPress = canBePressed;
				if (changePosition)
				{
					button.canBePressedDown = canBePressed;
					if (canBePressed)
					{
						EnterState(button, BowserButtonData.State.Enabled);
					}
					else
					{
						EnterState(button, BowserButtonData.State.Disabled);
					}
				}
			}
		}

		/// <summary>
		/// Clears any pending delayed activation, so Tick cannot later set canPress back to true.
		/// </summary>
		public void SetButtonCanBePressed(BowserButtonData button, bool canBePressed)
		{
			button.canPress = canBePressed;
			button.delayedActivationTimer = BowserButtonData.NO_DELAY;
		}

		/// <summary>
		/// Matches objects tagged BowserButton, or whose name contains "button" in any case, such
		/// as "PlayButton".
		/// </summary>
		public bool CheckIfButton(GameObject target)
		{
			return target.CompareTag("BowserButton") || target.name.IndexOf("button", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Detaches the callbacks and events of every registered button, then forgets all of them.
		/// </summary>
		public void Stop()
		{
			foreach (BowserButtonData buttonInstance in allButtonInstances)
			{
				buttonInstance.Stop();
			}

			allButtonInstances.Clear();
			activeButtons.Clear();
		}
	}
}
