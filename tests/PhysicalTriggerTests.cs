/*
 * Checks how BowserButtonPhysicalTrigger turns proxy touches into presses. A right-hand trigger is
 * built over a hand proxy and an index fingertip proxy. Each test then calls a proxy's
 * OnTriggerEnter, as physics would, with a collider placed under a registered button's visuals,
 * and reads the button's state right after.
 */
using UnityEngine;
using Xunit;

namespace Bowser.Legacy.Tests
{
	public class PhysicalTriggerTests
	{
		private readonly BowserButtonHandler handler;

		private readonly BowserButtonPhysicalTriggerData triggerData;

		public PhysicalTriggerTests()
		{
			var recorder = new Recorder();
			handler = new BowserButtonHandler(recorder, recorder);
			triggerData = new GameObject("RightHand").AddComponent<BowserButtonPhysicalTriggerData>();
			triggerData.handTriggerProxy = CreateProxy("Hand");
			triggerData.indexFingerTriggerProxy = CreateProxy("IndexTip");
			// The instance is not kept. The tests rely on the constructor connecting the two
			// proxies to the handler, and Clear undoes that connection.
			new BowserButtonPhysicalTrigger(handler, RGXR_Device.RightHand, triggerData);
		}

		private static TriggerProxy CreateProxy(string name)
		{
			var proxyObject = new GameObject(name);
			proxyObject.AddComponent<Collider>();

			return proxyObject.AddComponent<TriggerProxy>();
		}

		/// <summary>
		/// A collider on a grandchild of a registered button, with the given name and tag.
		/// </summary>
		private Collider CreateButtonCollider(BowserButtonData button, string name, string tag = "Untagged")
		{
			var colliderObject = new GameObject(name) { tag = tag };
			colliderObject.transform.parent = button.buttonVisuals.transform;
			// Registers the button on every call, so each collider this helper returns belongs to
			// a button the handler has registered.
			handler.RegisterBowserButton(button);

			return colliderObject.AddComponent<Collider>();
		}

		/// <summary>
		/// A collider tagged BowserButton counts under the fingertip. An untagged one whose name
		/// holds BUTTON in capitals counts under the whole hand.
		/// </summary>
		[Theory]
		[InlineData("Cap", "BowserButton", true)]
		[InlineData("PlayBUTTONCap", "Untagged", false)]
		public void AHandOrFingertipTouchingAButtonPressesIt(string name, string tag, bool withIndexFinger)
		{
			BowserButtonData button = TestButtons.Create(BowserButtonData.PressEffect.Translate);
			Collider collider = CreateButtonCollider(button, name, tag);

			(withIndexFinger ? triggerData.indexFingerTriggerProxy : triggerData.handTriggerProxy).OnTriggerEnter(collider);

			Assert.Equal(BowserButtonData.State.BeingPressed, button.state);
			// The press is credited to the device the trigger was built with.
			Assert.Equal(RGXR_Device.RightHand, button.latestInputDevice);
		}

		[Fact]
		public void TouchesOfNonButtonsAndOfButtonsTheyMayNotPressAreIgnored()
		{
			BowserButtonData untagged = TestButtons.Create(BowserButtonData.PressEffect.Translate);
			BowserButtonData pointerOnly = TestButtons.Create(BowserButtonData.PressEffect.Translate);
			BowserButtonData indexOnly = TestButtons.Create(BowserButtonData.PressEffect.Translate);
			// Four refusals follow: an untagged collider named Cap, a pointerOnly button, a
			// collider named LooseButton with no button above it, and an indexFingerOnly button
			// touched by the hand.
			pointerOnly.pointerOnly = true;
			indexOnly.indexFingerOnly = true;
			var loose = new GameObject("LooseButton").AddComponent<Collider>();

			triggerData.indexFingerTriggerProxy.OnTriggerEnter(CreateButtonCollider(untagged, "Cap"));
			triggerData.indexFingerTriggerProxy.OnTriggerEnter(CreateButtonCollider(pointerOnly, "Cap", "BowserButton"));
			triggerData.indexFingerTriggerProxy.OnTriggerEnter(loose);
			Collider indexOnlyCollider = CreateButtonCollider(indexOnly, "Cap", "BowserButton");
			triggerData.handTriggerProxy.OnTriggerEnter(indexOnlyCollider);

			Assert.Equal(BowserButtonData.State.Idle, untagged.state);
			Assert.Equal(BowserButtonData.State.Idle, pointerOnly.state);
			Assert.Equal(BowserButtonData.State.Idle, indexOnly.state);

			// The same indexFingerOnly collider is pressed once the fingertip proxy touches it.
			triggerData.indexFingerTriggerProxy.OnTriggerEnter(indexOnlyCollider);
			Assert.Equal(BowserButtonData.State.BeingPressed, indexOnly.state);
		}

		[Fact]
		public void ClearUnsubscribesBothProxies()
		{
			BowserButtonData button = TestButtons.Create(BowserButtonData.PressEffect.Translate);
			Collider collider = CreateButtonCollider(button, "Cap", "BowserButton");

			// After Clear, neither proxy presses the button.
			triggerData.Clear();
			triggerData.handTriggerProxy.OnTriggerEnter(collider);
			triggerData.indexFingerTriggerProxy.OnTriggerEnter(collider);

			Assert.Equal(BowserButtonData.State.Idle, button.state);
		}
	}
}
