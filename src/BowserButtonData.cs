/*
 * Holds one button's settings and runtime state, and relays its events to subscribers.
 * BowserButtonHandler registers the button and snapshots its default visuals into the
 * NonSerialized fields. It installs enable and disable callbacks through SetCallbacks and then
 * drives state and stateTimer each frame. The button itself only forwards Unity's OnEnable and
 * OnDisable to those callbacks, and raises its press and hover events when the handler asks. Stop
 * detaches every event subscriber and both callbacks.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Bowser.Legacy
{
	public class BowserButtonData : MonoBehaviour
	{
		public delegate void OnButtonPressedHandler(RGXR_Device inputDevice);

		/// <summary>
		/// Sentinel for delayedActivationTimer meaning no countdown. Tick counts down only positive
		/// values, so a timer of -1 never re-enables the button.
		/// </summary>
		public const float NO_DELAY = -1;

		public enum HapticEffect
		{
			None,
			Mini,
			Tiny
		}

		public enum PressEffect
		{
			None,
			Translate,
			ColorChange,
			ImageSwap,
			GameObjectSwap,
			GameObjectSwapToggle,
			MeshSwapToggle,
			HoverSizeAndColor,
			HoverSize,
			HoverMatAndGradientSwap,
			HoverGameObjectSwap,
			Mechanical
		}

		public enum SoundEffect
		{
			None,
			Generic2d
		}

		/// <summary>
		/// ForceToggle uses Enabled and Disabled for Mechanical buttons. Tick moves an Enabled
		/// button to Idle on the next frame, while Disabled lasts until another state is entered.
		/// </summary>
		public enum State
		{
			Idle,
			BeingPressed,
			ReturningToIdle,
			Disabled,
			Enabled
		}

		public SoundEffect pressSound;

		public HapticEffect pressHaptic;

		[Tooltip("If this button can only be activated with the index finger, default is both with the full hand and the index finger")]
		public bool indexFingerOnly;

		[Tooltip("If this button can only be activated with a pointer")]
		public bool pointerOnly;

		/// <summary>
		/// Only the Translate effect reads this. It is an absolute local position, or an offset
		/// added to visualsIdlePosition when pressedPositionIsOffset is set.
		/// </summary>
		public Vector3 pressedPosition;

		public bool pressedPositionIsOffset;

		public GameObject buttonVisuals;

		public Image image;

		public Sprite pressedImage;

		public GameObject pressedButtonVisuals;

		public MeshFilter meshFilter;

		public Mesh pressedMesh;

		public TextMeshPro buttonText;

		public TextMeshProUGUI buttonTextUGUI;

		public Renderer buttonRenderer;

		public Material hoverMat;

		public GameObject hoverButtonVisuals;

		/// <summary>
		/// originalPosition, pressedDownPosition and pressedInPosition are the three local
		/// positions the Mechanical effect blends buttonVisuals between.
		/// </summary>
		public Vector3 originalPosition;

		public Vector3 pressedDownPosition;

		public Vector3 pressedInPosition;

		public GameObject mechanicalButtonVisuals;

		public bool canPress = true;

		/// <summary>
		/// Counts down only while canPress is false, and reaching zero sets canPress back to true.
		/// </summary>
		public float delayedActivationTimer = NO_DELAY;

		/// <summary>
		/// Divides the remaining time in Tick's blend, so it must be above zero.
		/// </summary>
		public float pressTime = 0.05f;

		public float returnTime = 0.15f;

		[Header("Effect Settings")]
		public PressEffect pressEffect = PressEffect.Translate;

		public Color pressedColor = Color.black;

		public Color hoverColor = Color.yellow;

		public float hoverScaleFactor = 1.05f;

		public HapticEffect hoverHaptics = HapticEffect.Mini;

		/// <summary>
		/// The fields from here down are written by BowserButtonHandler at registration or during
		/// presses.
		/// </summary>
		[NonSerialized]
		public State state;

		[NonSerialized]
		public float stateTimer;

		[NonSerialized]
		public Vector3 visualsIdlePosition;

		[NonSerialized]
		public Color defaultColor;

		[NonSerialized]
		public RGXR_Device latestInputDevice;

		[NonSerialized]
		public Sprite defaultImage;

		[NonSerialized]
		public Mesh defaultMesh;

		[NonSerialized]
		public bool isLocalPress;

		[NonSerialized]
		public Vector3 defaultScale;

		/// <summary>
		/// Registration sets this true for Mechanical buttons, and each completed return flips it.
		/// It chooses which pair of positions the next press blends between.
		/// </summary>
		public bool canBePressedDown;

		[NonSerialized]
		public Material defaultMaterial;

		private Action<BowserButtonData> OnEnabled;

		private Action<BowserButtonData> OnDisabled;

		public event OnButtonPressedHandler OnButtonPressed;

		public event Action OnHoverStart;

		public event Action OnHoverEnd;

		/// <summary>
		/// A second call replaces the callbacks rather than adding to them.
		/// </summary>
		public void SetCallbacks(Action<BowserButtonData> onEnabled, Action<BowserButtonData> onDisabled)
		{
			OnEnabled = onEnabled;
			OnDisabled = onDisabled;
		}

		private void OnEnable()
		{
			OnEnabled?.Invoke(this);
		}

		private void OnDisable()
		{
			OnDisabled?.Invoke(this);
		}

		public void SendPressedEvent(RGXR_Device inputDevice)
		{
			OnButtonPressed?.Invoke(inputDevice);
		}

		public void SendOnHoverStartEvent()
		{
			OnHoverStart?.Invoke();
		}

		public void SendOnHoverEndEvent()
		{
			OnHoverEnd?.Invoke();
		}

		/// <summary>
		/// Unsubscribes each handler from its event's invocation list, leaving all three events
		/// empty.
		/// </summary>
		public void RemoveAllDelegates()
		{
			if (OnHoverEnd != null)
			{
				foreach (Delegate t in OnHoverEnd.GetInvocationList())
				{
					OnHoverEnd -= (Action) t;
				}
			}
			if (OnHoverStart != null)
			{
				foreach (Delegate t in OnHoverStart.GetInvocationList())
				{
					OnHoverStart -= (Action) t;
				}
			}
			if (OnButtonPressed != null)
			{
				foreach (Delegate t in OnButtonPressed.GetInvocationList())
				{
					OnButtonPressed -= (OnButtonPressedHandler) t;
				}
			}
		}

		/// <summary>
		/// Once this has run, enabling or disabling the button no longer updates any handler's
		/// lists.
		/// </summary>
		public void Stop()
		{
			RemoveAllDelegates();
			OnEnabled = null;
			OnDisabled = null;
		}
	}
}
