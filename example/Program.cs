/*
 * Runs one short scripted session against BowserButtonHandler, playing both the caller's and the
 * engine's part and printing each step. A fingertip touch starts PlayButton's press, and frames
 * are ticked at a fixed deltaTime until its pressed callback fires. MenuButton is then hovered,
 * and a UI EventTrigger is clicked with a right controller connected so that the haptic impulses
 * it received can be listed.
 */
using System;
using Bowser.Legacy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.XR;

namespace Bowser.Legacy.Example
{
	/// <summary>
	/// Plays the caller's and the engine's part for one short run: two buttons, a fingertip press,
	/// a hover and a click on a UI EventTrigger, each step printed.
	/// </summary>
	public static class Program
	{
		private class PrintingTriggerHandler : IBowserButtonTriggerHandler
		{
			public void OnButtonClicked(Vector3 position, BowserButtonData.SoundEffect pressSound)
			{
				Console.WriteLine($"Click sound {pressSound} at {position}");
			}

			public void OnButtonHover(Vector3 position)
			{
				Console.WriteLine($"Hover at {position}");
			}
		}

		private class PrintingHaptics : IBowserButtonHaptics
		{
			public void PlayHaptics(RGXR_Device device, float amplitude, float duration)
			{
				Console.WriteLine($"Haptics on {device}: amplitude {amplitude}, duration {duration}");
			}
		}

		public static void Main()
		{
			var triggerHandler = new PrintingTriggerHandler();
			var buttonHandler = new BowserButtonHandler(triggerHandler, new PrintingHaptics());

			BowserButtonData playButton = CreateButton("PlayButton", new Vector3(0, 1, 0));
			playButton.pressSound = BowserButtonData.SoundEffect.Generic2d;
			playButton.pressHaptic = BowserButtonData.HapticEffect.Mini;
			// With the offset flag set, the press target is the visuals' start plus this offset:
			// the visuals start at local (0, 0, 0), so they move to (0, 0, 0.01) under the root at
			// (0, 1, 0).
			playButton.pressedPosition = new Vector3(0, 0, 0.01f);
			playButton.pressedPositionIsOffset = true;
			bool pressed = false;
			buttonHandler.RegisterBowserButton(playButton, device =>
			{
				pressed = true;
				Console.WriteLine($"PlayButton pressed by {device}");
			});

			BowserButtonData menuButton = CreateButton("MenuButton", new Vector3(1, 1, 0));
			menuButton.pressEffect = BowserButtonData.PressEffect.HoverSize;
			menuButton.OnHoverStart += () => Console.WriteLine("MenuButton hover started");
			buttonHandler.RegisterBowserButton(menuButton);

			var hand = new GameObject("RightHand");
			var triggerData = hand.AddComponent<BowserButtonPhysicalTriggerData>();
			triggerData.handTriggerProxy = CreateProxy("HandTrigger", hand);
			triggerData.indexFingerTriggerProxy = CreateProxy("IndexTipTrigger", hand);
			// The instance is not kept. Its constructor connects both proxies to the handler so
			// that their touches reach it, and the trigger tests undo this with Clear.
			new BowserButtonPhysicalTrigger(buttonHandler, RGXR_Device.RightHand, triggerData);

			Console.WriteLine("Index fingertip touches PlayButton");
			Collider playCollider = playButton.buttonVisuals.GetComponent<Collider>();
			// Calls the proxy's trigger callback directly, where physics would; the trigger tests
			// show that the press state is set right here, before any Tick.
			triggerData.indexFingerTriggerProxy.OnTriggerEnter(playCollider);

			// Set once, so every Tick below sees a 0.02 second frame.
			Time.deltaTime = 0.02f;

			// Loops until the pressed callback sets pressed. The handler tests show that this
			// callback fires only once pressTime has elapsed, so the number of frames printed is
			// about pressTime divided by 0.02.
			for (int frame = 1; !pressed; frame++)
			{
				buttonHandler.Tick();
				Console.WriteLine($"Frame {frame}: PlayButton visuals at {playButton.buttonVisuals.transform.localPosition}");
			}

			Console.WriteLine("Pointer hovers MenuButton");
			buttonHandler.AddHover(menuButton, RGXR_Device.LeftHand);
			Console.WriteLine($"MenuButton visuals scaled to {menuButton.buttonVisuals.transform.localScale}");

			Console.WriteLine("Pointer clicks a UI button, right controller connected");
			// Connected before the UI handler and the click, so a device taken from the right-hand
			// node during the click records its impulses into hapticImpulses; a device taken while
			// nothing is connected records nothing.
			XRController rightController = InputDevices.Connect(XRNode.RightHand);
			var uiHandler = new BowserButtonUIHandler(triggerHandler);
			var uiButton = new GameObject("SettingsButton").AddComponent<EventTrigger>();
			uiHandler.SetUpButtonEffects(new[] { uiButton });
			uiButton.OnPointerClick(new PointerEventData());

			foreach ((uint channel, float amplitude, float duration) in rightController.hapticImpulses)
			{
				Console.WriteLine($"UI haptics on the right controller: channel {channel}, amplitude {amplitude}, duration {duration}");
			}
		}

		/// <summary>
		/// A button root at the given position, with its visuals on a child that holds the collider.
		/// </summary>
		private static BowserButtonData CreateButton(string name, Vector3 position)
		{
			var root = new GameObject(name);
			root.transform.localPosition = position;
			var button = root.AddComponent<BowserButtonData>();
			button.buttonVisuals = new GameObject(name + "Visuals");
			// Parenting makes the visuals' localPosition relative to the root, so PlayButton's
			// visuals sit at world (0, 1, 0) with local (0, 0, 0).
			button.buttonVisuals.transform.parent = root.transform;
			button.buttonVisuals.AddComponent<Collider>();

			return button;
		}

		private static TriggerProxy CreateProxy(string name, GameObject hand)
		{
			var proxyObject = new GameObject(name);
			proxyObject.transform.parent = hand.transform;
			proxyObject.AddComponent<Collider>();

			return proxyObject.AddComponent<TriggerProxy>();
		}
	}
}
