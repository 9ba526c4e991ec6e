/*
 * Exercises BowserButtonHandler through its public calls. Each test registers buttons made by
 * TestButtons.Create and drives them with press, hover and toggle calls, advancing time with
 * handler.Frame. It then asserts button state, visuals and what the Recorder captured. The
 * Recorder serves at once as trigger handler, haptics sink and registration listener, so clicks,
 * hovers, impulses and registration messages all land in its lists. xUnit builds a new instance
 * per test, so the recorder and pressedBy start empty each time.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using PressEffect = Bowser.Legacy.BowserButtonData.PressEffect;
using State = Bowser.Legacy.BowserButtonData.State;

namespace Bowser.Legacy.Tests
{
	public class ButtonHandlerTests
	{
		private readonly Recorder recorder = new Recorder();

		private readonly BowserButtonHandler handler;

		/// <summary>
		/// Set by the pressed callback that Register installs; null means the pressed event has not
		/// fired yet.
		/// </summary>
		private RGXR_Device? pressedBy;

		public ButtonHandlerTests()
		{
			handler = new BowserButtonHandler(recorder, recorder);
			handler.SetRegistrationListener(recorder);
		}

		/// <summary>
		/// Creates a button, lets setUp adjust it before RegisterBowserButton, and registers it
		/// with a callback that stores the pressing device in pressedBy.
		/// </summary>
		private BowserButtonData Register(PressEffect pressEffect, Action<BowserButtonData> setUp = null)
		{
			BowserButtonData button = TestButtons.Create(pressEffect);
			setUp?.Invoke(button);
			handler.RegisterBowserButton(button, device => pressedBy = device);

			return button;
		}

		[Fact]
		public void RegisterNotifiesTheListenerAndAnInactiveButtonJoinsTheTickingOnceEnabled()
		{
			// Registered while inactive: the forced press starts, but a full pressTime frame
			// leaves it BeingPressed because an inactive button is not ticked.
			BowserButtonData button = TestButtons.Create(PressEffect.Translate);
			button.gameObject.SetActive(false);
			handler.RegisterBowserButton(button);
			handler.ForcePress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);
			Assert.Equal(State.BeingPressed, button.state);

			// Enabling it adds it to the ticking, so the same frame now finishes the press and
			// moves it to ReturningToIdle.
			button.gameObject.SetActive(true);
			handler.Frame(button.pressTime);
			Assert.Equal(State.ReturningToIdle, button.state);

			handler.UnregisterBowserButton(button);
			Assert.Equal(new[] { "registered TestButton", "unregistered TestButton" }, recorder.registrations);
		}

		[Fact]
		public void LocalPressClicksAtOnceAnimatesAndFiresThePressedEventAfterPressTime()
		{
			BowserButtonData button = Register(PressEffect.Translate, setUp =>
			{
				setUp.pressSound = BowserButtonData.SoundEffect.Generic2d;
				setUp.pressHaptic = BowserButtonData.HapticEffect.Mini;
				setUp.pressedPosition = new Vector3(0, 0, 1);
				setUp.pressedPositionIsOffset = true;
				setUp.buttonVisuals.transform.localPosition = new Vector3(0, 1, 0);
			});

			// A local press reports the click and the Mini haptic (amplitude 0.12, duration 0.1)
			// at once, before any frame runs.
			handler.TryToPress(button, RGXR_Device.RightHand);
			Assert.Equal((new Vector3(0, 1, 0), BowserButtonData.SoundEffect.Generic2d), Assert.Single(recorder.clicks));
			Assert.Equal((RGXR_Device.RightHand, 0.12f, 0.1f), Assert.Single(recorder.haptics));

			// Half of pressTime puts the visuals halfway: start (0, 1, 0) plus offset (0, 0, 1)
			// gives the target (0, 1, 1), and the midpoint is (0, 1, 0.5). The pressed event waits
			// for the full press.
			handler.Frame(button.pressTime / 2);
			Assert.Equal(new Vector3(0, 1, 0.5f), button.buttonVisuals.transform.localPosition);
			Assert.Null(pressedBy);

			handler.Frame(button.pressTime);
			Assert.Equal(new Vector3(0, 1, 1), button.buttonVisuals.transform.localPosition);
			Assert.Equal(RGXR_Device.RightHand, pressedBy);

			// After returnTime the visuals are back at their start and the button is Idle.
			handler.Frame(button.returnTime);
			Assert.Equal(State.Idle, button.state);
			Assert.Equal(new Vector3(0, 1, 0), button.buttonVisuals.transform.localPosition);
		}

		[Fact]
		public void TranslateTargetIsAbsoluteUnlessPressedPositionIsOffset()
		{
			BowserButtonData button = Register(PressEffect.Translate, setUp =>
			{
				setUp.buttonVisuals.transform.localPosition = new Vector3(0, 1, 0);
				setUp.pressedPosition = new Vector3(0, 0, 1);
			});

			// Without pressedPositionIsOffset the target replaces the start, so the visuals end at
			// (0, 0, 1), not (0, 1, 1).
			handler.TryToPress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);

			Assert.Equal(new Vector3(0, 0, 1), button.buttonVisuals.transform.localPosition);
		}

		[Theory]
		[InlineData(BowserButtonData.HapticEffect.None, 0f)]
		[InlineData(BowserButtonData.HapticEffect.Tiny, 0.2f)]
		public void PressHapticsFollowTheHapticEffect(BowserButtonData.HapticEffect hapticEffect, float amplitude)
		{
			BowserButtonData button = Register(PressEffect.Translate);
			button.pressHaptic = hapticEffect;

			handler.TryToPress(button, RGXR_Device.LeftHand);

			// None sends no impulse, so an empty list stands for amplitude 0; Tiny sends one
			// impulse of amplitude 0.2.
			Assert.Equal(amplitude, recorder.haptics.Count == 0 ? 0f : Assert.Single(recorder.haptics).amplitude);
		}

		[Fact]
		public void MechanicalButtonGoesDownAndInThenBackOutOnTheNextPress()
		{
			BowserButtonData button = Register(PressEffect.Mechanical);
			button.pressedDownPosition = new Vector3(0, 0, -2);
			button.pressedInPosition = new Vector3(0, 0, -1);

			// The first press goes down to pressedDownPosition and then rests at
			// pressedInPosition. The second press goes down again and then returns to
			// originalPosition, so successive presses alternate between in and out.
			handler.TryToPress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);
			Assert.Equal(button.pressedDownPosition, button.buttonVisuals.transform.localPosition);
			handler.Frame(button.returnTime);
			Assert.Equal(button.pressedInPosition, button.buttonVisuals.transform.localPosition);

			handler.TryToPress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);
			Assert.Equal(button.pressedDownPosition, button.buttonVisuals.transform.localPosition);
			handler.Frame(button.returnTime);
			Assert.Equal(button.originalPosition, button.buttonVisuals.transform.localPosition);
		}

		[Fact]
		public void SwapEffectsShowThePressedVisualsAndRestoreThemWhenIdle()
		{
			BowserButtonData colorButton = Register(PressEffect.ColorChange);
			BowserButtonData imageButton = Register(PressEffect.ImageSwap);
			BowserButtonData swapButton = Register(PressEffect.GameObjectSwap);
			imageButton.pressedImage = new Sprite();
			// Starting the pressed visuals inactive makes the swap to active observable.
			swapButton.pressedButtonVisuals.SetActive(false);

			foreach (BowserButtonData button in new[] { colorButton, imageButton, swapButton })
			{
				handler.TryToPress(button, RGXR_Device.LeftHand);
			}

			Assert.Equal(Color.black, colorButton.image.color);
			Assert.Same(imageButton.pressedImage, imageButton.image.sprite);
			Assert.False(swapButton.buttonVisuals.activeSelf);
			Assert.True(swapButton.pressedButtonVisuals.activeSelf);

			// One pair of frames serves all three buttons because each Frame ticks every
			// registered active button; this relies on their pressTime and returnTime matching
			// colorButton's.
			handler.Frame(colorButton.pressTime);
			handler.Frame(colorButton.returnTime);

			Assert.Equal(Color.white, colorButton.image.color);
			Assert.Null(imageButton.image.sprite);
			Assert.True(swapButton.buttonVisuals.activeSelf);
			Assert.False(swapButton.pressedButtonVisuals.activeSelf);
		}

		[Fact]
		public void OnlyAnIdlePressableActiveButtonIsPressedButForcePressSkipsTheChecks()
		{
			BowserButtonData busy = Register(PressEffect.Translate);
			BowserButtonData locked = Register(PressEffect.Translate);
			BowserButtonData hidden = Register(PressEffect.Translate);
			// Three refusals: not Idle, marked unpressable, and inactive. None of them produces a
			// click.
			busy.state = State.ReturningToIdle;
			handler.SetButtonCanBePressed(locked, false);
			hidden.gameObject.SetActive(false);

			foreach (BowserButtonData button in new[] { busy, locked, hidden })
			{
				handler.TryToPress(button, RGXR_Device.LeftHand);
			}
			Assert.Empty(recorder.clicks);

			// ForcePress ignores canBePressed and still fires the pressed event after pressTime.
			handler.ForcePress(locked, RGXR_Device.RightHand);
			handler.Frame(locked.pressTime);
			Assert.Equal(RGXR_Device.RightHand, pressedBy);
		}

		[Fact]
		public void RemotePressAnimatesAndClicksWithoutThePressedEvent()
		{
			BowserButtonData button = Register(PressEffect.Translate);
			button.pressedPosition = new Vector3(0, 0, 1);
			button.pressHaptic = BowserButtonData.HapticEffect.Tiny;
			// A full local press and return runs first, so the remote press starts from Idle;
			// pressedBy is then cleared to see whether the remote press sets it.
			handler.TryToPress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);
			handler.Frame(button.returnTime);
			pressedBy = null;

			handler.TryToPressFromRemote(button);
			handler.Frame(button.pressTime);

			Assert.Equal(new Vector3(0, 0, 1), button.buttonVisuals.transform.localPosition);
			// The remote press adds a second click and a haptic with device -1, and it animates to
			// the target. It never fires the pressed event, yet it reaches ReturningToIdle after
			// pressTime.
			Assert.Equal(2, recorder.clicks.Count);
			Assert.Equal((RGXR_Device) (-1), recorder.haptics[1].device);
			Assert.Null(pressedBy);
			Assert.Equal(State.ReturningToIdle, button.state);
		}

		[Fact]
		public void HoverEffectsApplyWithoutCompoundingAndRestore()
		{
			BowserButtonData sizeAndColor = Register(PressEffect.HoverSizeAndColor);
			BowserButtonData size = Register(PressEffect.HoverSize);
			BowserButtonData material = Register(PressEffect.HoverMatAndGradientSwap);
			BowserButtonData swap = Register(PressEffect.HoverGameObjectSwap);
			Material defaultMaterial = material.buttonRenderer.sharedMaterial;
			material.hoverMat = new Material();
			material.buttonText.enableVertexGradient = true;
			material.buttonTextUGUI.enableVertexGradient = true;
			var hovered = new Vector3(1.05f, 1.05f, 1.05f);

			// Each button is hovered twice by the same device, and the scale still reads 1.05
			// rather than 1.05 × 1.05, so repeated hovers do not compound.
			foreach (BowserButtonData button in new[] { sizeAndColor, size, material, swap })
			{
				handler.AddHover(button, RGXR_Device.LeftHand);
				handler.AddHover(button, RGXR_Device.LeftHand);
			}

			Assert.Equal(hovered, sizeAndColor.image.transform.localScale);
			Assert.Equal(Color.yellow, sizeAndColor.image.color);
			Assert.Equal(hovered, size.buttonVisuals.transform.localScale);
			Assert.Same(material.hoverMat, material.buttonRenderer.sharedMaterial);
			Assert.False(material.buttonText.enableVertexGradient || material.buttonTextUGUI.enableVertexGradient);
			Assert.False(swap.buttonVisuals.activeSelf);
			Assert.True(swap.hoverButtonVisuals.activeSelf);
			// Haptics do follow every AddHover call: 4 buttons × 2 calls = 8 impulses.
			Assert.Equal(8, recorder.haptics.Count);

			foreach (BowserButtonData button in new[] { sizeAndColor, size, material, swap })
			{
				// A single RemoveHover restores every effect despite the double hover.
				handler.RemoveHover(button);
			}

			Assert.Equal(new Vector3(1, 1, 1), sizeAndColor.image.transform.localScale);
			Assert.Equal(Color.white, sizeAndColor.image.color);
			Assert.Equal(new Vector3(1, 1, 1), size.buttonVisuals.transform.localScale);
			Assert.Same(defaultMaterial, material.buttonRenderer.sharedMaterial);
			Assert.True(material.buttonText.enableVertexGradient && material.buttonTextUGUI.enableVertexGradient);
			Assert.True(swap.buttonVisuals.activeSelf);
			Assert.False(swap.hoverButtonVisuals.activeSelf);
		}

		[Fact]
		public void HoverEventsFireForAnEffectWithoutHoverVisuals()
		{
			BowserButtonData button = Register(PressEffect.Translate);
			string events = "";
			button.OnHoverStart += () => events += "start ";
			button.OnHoverEnd += () => events += "end";

			// Translate has no hover visuals, yet both hover events fire, one hover is reported at
			// (0, 1, 0) and no haptic is sent.
			handler.AddHover(button, RGXR_Device.LeftHand);
			handler.RemoveHover(button);

			Assert.Equal("start end", events);
			Assert.Equal(new Vector3(0, 1, 0), Assert.Single(recorder.hovers));
			Assert.Empty(recorder.haptics);
		}

		[Fact]
		public void ToggleSwitchesToggleEffectsBothWaysAndWarnsForOthers()
		{
			BowserButtonData swap = Register(PressEffect.GameObjectSwapToggle);
			BowserButtonData mesh = Register(PressEffect.MeshSwapToggle);
			Mesh defaultMesh = mesh.meshFilter.mesh;
			mesh.pressedMesh = new Mesh();

			// Toggle works both ways for the two toggle effects: true shows the pressed visuals or
			// mesh, and false puts the defaults back.
			handler.Toggle(swap, true);
			handler.Toggle(mesh, true);
			Assert.False(swap.buttonVisuals.activeSelf);
			Assert.True(swap.pressedButtonVisuals.activeSelf);
			Assert.Same(mesh.pressedMesh, mesh.meshFilter.mesh);

			handler.Toggle(swap, false);
			handler.Toggle(mesh, false);
			Assert.True(swap.buttonVisuals.activeSelf);
			Assert.False(swap.pressedButtonVisuals.activeSelf);
			Assert.Same(defaultMesh, mesh.meshFilter.mesh);

			BowserButtonData other = Register(PressEffect.HoverSize);
			TextWriter console = Console.Out;
			var log = new StringWriter();
			// Debug.LogWarning writes to Console, so Console is redirected to capture the warning;
			// finally restores it so that a throw cannot leave later output redirected.
			Console.SetOut(log);
			try
			{
				handler.Toggle(other, true);
			}
			finally
			{
				Console.SetOut(console);
			}

			Assert.Contains("no toggle effect defined for press effect HoverSize", log.ToString());
			// An effect with no toggle only warns, and both visuals objects keep their active
			// state.
			Assert.True(other.buttonVisuals.activeSelf);
			Assert.True(other.pressedButtonVisuals.activeSelf);
		}

		[Fact]
		public void DelayedActivationBlocksPressesUntilCountedDownUnlessCancelled()
		{
			BowserButtonData delayed = Register(PressEffect.Translate);
			BowserButtonData cancelled = Register(PressEffect.Translate);
			// Both buttons get a 0.1 s delay; cancelled is then marked unpressable, which keeps it
			// blocked after the delay runs out.
			handler.DelayedActivation(delayed, 0.1f);
			handler.DelayedActivation(cancelled, 0.1f);
			handler.SetButtonCanBePressed(cancelled, false);

			// At 0.05 s of 0.1 s the press is still refused; after the second 0.05 s frame the
			// delay has elapsed and delayed can be pressed.
			handler.Frame(0.05f);
			handler.TryToPress(delayed, RGXR_Device.LeftHand);
			Assert.Equal(State.Idle, delayed.state);

			handler.Frame(0.05f);
			handler.TryToPress(delayed, RGXR_Device.LeftHand);
			handler.TryToPress(cancelled, RGXR_Device.LeftHand);
			Assert.Equal(State.BeingPressed, delayed.state);
			Assert.Equal(State.Idle, cancelled.state);
		}

		[Fact]
		public void ForceToggleMovesAMechanicalButtonInAndOutAndLeavesOtherEffectsAlone()
		{
			BowserButtonData button = Register(PressEffect.Mechanical);
			BowserButtonData other = Register(PressEffect.Translate);
			button.originalPosition = new Vector3(0, 0, 1);
			button.pressedInPosition = new Vector3(0, 0, -1);

			// Passing false first moves the Mechanical button to pressedInPosition and clears
			// canPress within a 0.01 s frame, while the Translate button stays Idle and pressable.
			handler.ForceToggle(button, false, true);
			handler.ForceToggle(other, false, true);
			handler.Frame(0.01f);
			Assert.Equal(button.pressedInPosition, button.buttonVisuals.transform.localPosition);
			Assert.False(button.canPress);
			Assert.True(other.canPress);
			Assert.Equal(State.Idle, other.state);

			// Passing true returns it to originalPosition, leaves it Idle, and lets it be pressed
			// down again.
			handler.ForceToggle(button, true, true);
			handler.Frame(0.01f);
			Assert.Equal(button.originalPosition, button.buttonVisuals.transform.localPosition);
			Assert.Equal(State.Idle, button.state);
			Assert.True(button.canBePressedDown);
		}

		[Fact]
		public void DisablingAButtonMidPressStopsItsTickingUntilEnabledAgain()
		{
			BowserButtonData button = Register(PressEffect.Translate);
			handler.TryToPress(button, RGXR_Device.LeftHand);

			// Disabling mid-press switches the state to ReturningToIdle at once; a 1 s frame then
			// changes nothing because an inactive button is not ticked.
			button.gameObject.SetActive(false);
			Assert.Equal(State.ReturningToIdle, button.state);
			handler.Frame(1);
			Assert.Equal(State.ReturningToIdle, button.state);

			button.gameObject.SetActive(true);
			// Once re-enabled, returnTime brings it to Idle, and the pressed event, cut off
			// mid-press, never fires.
			handler.Frame(button.returnTime);
			Assert.Equal(State.Idle, button.state);
			Assert.Null(pressedBy);
		}

		[Fact]
		public void AButtonUnregisteredFromItsOwnPressedCallbackGoesAtTheEndOfThatTick()
		{
			BowserButtonData button = TestButtons.Create(PressEffect.Translate);
			// The button unregisters itself from inside its own pressed callback, which runs
			// during a Frame.
			handler.RegisterBowserButton(button, _ => handler.UnregisterBowserButton(button));

			handler.TryToPress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);
			// The press still reaches ReturningToIdle in that frame, but the next frame no longer
			// ticks the button, so it stays there.
			Assert.Equal(State.ReturningToIdle, button.state);

			handler.Frame(button.returnTime);
			Assert.Equal(State.ReturningToIdle, button.state);
			Assert.Equal("unregistered TestButton", recorder.registrations[1]);
		}

		[Fact]
		public void StopDropsEverySubscriberAndTheEnableAndDisableHooks()
		{
			BowserButtonData button = Register(PressEffect.Translate);
			bool hovered = false;
			button.OnHoverStart += () => hovered = true;

			// After Stop, firing the button's own events reaches no subscriber, neither the
			// pressed callback nor the hover handler.
			handler.Stop();
			button.SendPressedEvent(RGXR_Device.LeftHand);
			button.SendOnHoverStartEvent();
			Assert.Null(pressedBy);
			Assert.False(hovered);

			// A disable and enable no longer brings the button back into the ticking, so a forced
			// press stays BeingPressed through a full pressTime frame.
			button.gameObject.SetActive(false);
			button.gameObject.SetActive(true);
			handler.ForcePress(button, RGXR_Device.LeftHand);
			handler.Frame(button.pressTime);
			Assert.Equal(State.BeingPressed, button.state);
		}
	}
}
