/*
 * Drives BowserButtonUIHandler through pointer events on a shared EventTrigger and checks the
 * haptic impulses that land on the XR controllers and the sounds captured by Recorder. xUnit
 * builds a fresh instance per test, so each test starts with its own recorder and trigger and with
 * no hand connected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Bowser.Legacy.Tests
{
	public class UIHandlerTests
	{
		private readonly Recorder recorder = new Recorder();

		private readonly EventTrigger trigger = new GameObject("Settings").AddComponent<EventTrigger>();

		public UIHandlerTests()
		{
			// Controllers are engine-wide state, so both hands are dropped first and each test
			// connects only the ones it needs.
			InputDevices.Disconnect(XRNode.LeftHand);
			InputDevices.Disconnect(XRNode.RightHand);
		}

		[Fact]
		public void ClickAndEnterPlayHapticsOnTheHandPullingTheTriggerFurtherLeftOnATieAndClickPlaysTheSound()
		{
			XRController left = InputDevices.Connect(XRNode.LeftHand);
			XRController right = InputDevices.Connect(XRNode.RightHand);
			new BowserButtonUIHandler(recorder).SetUpButtonEffects(new[] { trigger });

			trigger.OnPointerClick(new PointerEventData());
			trigger.OnPointerEnter(new PointerEventData());

			// With both triggers untouched the tie goes to the left hand: the click gives (1, 0.9,
			// 0.1) and the enter gives (1, 0.3, 0.005).
			Assert.Equal(new[] { (1u, 0.9f, 0.1f), (1u, 0.3f, 0.005f) }, left.hapticImpulses);
			Assert.Empty(right.hapticImpulses);
			Assert.Equal((new Vector3(0, 0, 0), BowserButtonData.SoundEffect.Generic2d), Assert.Single(recorder.clicks));

			left.trigger = 0.1f;
			right.trigger = 1;
			// Right at 1 beats left at 0.1, so this click's impulse goes to the right hand and
			// left keeps its two.
			trigger.OnPointerClick(new PointerEventData());

			Assert.Equal(2, left.hapticImpulses.Count);
			Assert.Equal(new[] { (1u, 0.9f, 0.1f) }, right.hapticImpulses);
		}

		[Fact]
		public void RightControllerGetsTheHapticsWhenAloneAndNoControllerLeavesOnlyTheSound()
		{
			// Made before any hand connects, this handler still adds its sound on a click but no
			// impulse.
			var withoutController = new BowserButtonUIHandler(recorder);
			XRController right = InputDevices.Connect(XRNode.RightHand);
			new BowserButtonUIHandler(recorder).SetUpButtonEffects(new[] { trigger });
			withoutController.SetUpButtonEffects(new[] { trigger });

			trigger.OnPointerClick(new PointerEventData());

			Assert.Equal(new[] { (1u, 0.9f, 0.1f) }, right.hapticImpulses);
			Assert.Equal(2, recorder.clicks.Count);
		}

		[Fact]
		public void RemoveButtonEffectsTakesBackOnlyWhatSetUpAdded()
		{
			XRController left = InputDevices.Connect(XRNode.LeftHand);
			var uiHandler = new BowserButtonUIHandler(recorder);
			int ownClicks = 0;
			var ownEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
			ownEntry.callback.AddListener(_ => ownClicks++);
			// A caller's own click entry, added before setup, must survive the removal.
			trigger.triggers.Add(ownEntry);

			uiHandler.SetUpButtonEffects(new[] { trigger });
			uiHandler.RemoveButtonEffects(new[] { trigger });
			trigger.OnPointerClick(new PointerEventData());
			trigger.OnPointerEnter(new PointerEventData());

			Assert.Empty(left.hapticImpulses);
			Assert.Empty(recorder.clicks);
			// One call shows the caller's listener stayed while the handler's were taken away.
			Assert.Equal(1, ownClicks);
		}

		[Fact]
		public void EnableButtonSetsInteractable()
		{
			Button button = new GameObject("Ok").AddComponent<Button>();

			new BowserButtonUIHandler(recorder).EnableButton(button, false);

			Assert.False(button.interactable);
		}
	}
}
