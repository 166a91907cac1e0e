/*
 * Turns touch or mouse drags, InControl controller input, and arrow and space keys into Unity UI
 * events for the currently selected object. Each UpdateModule call measures the drag from where
 * the press began, smooths it and scales it to a tilt. It publishes the tilt through CurButtonTilt
 * and passes it to the selected object's TiltableSprite. It then sends an update-selected event.
 * Only if no handler used that event does it send a move event from the stick, D-pad, arrow keys
 * or a long enough drag, and only if that also went unused does it send submit or cancel. Process
 * is empty, so all of this work happens in UpdateModule.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using InControl;

[AddComponentMenu("Event/ATV Remote Input Module")]
public class ATVRemoteInputModule : PointerInputModule
{
	/// <summary>
	/// Drag distance in pixels beyond which touchMoved is set; it is compared squared, so 32 means
	/// a squared length above 1024.
	/// </summary>
	public static float ksTouchMoveThreshold = 32.0f;
	/// <summary>
	/// Pixels of horizontal drag that give a tilt of 1; a drag past this fires one move and shifts
	/// the touch anchor by the same amount, so each further 768 px of drag is one more step.
	/// </summary>
	public static float ksTiltTouchFactX = 768.0f;
	/// <summary>
	/// Vertical counterpart of ksTiltTouchFactX, so a vertical step needs only 384 px of drag.
	/// </summary>
	public static float ksTiltTouchFactY = 384.0f;
	public static float ksStickValueThreshold = 0.9f;
	/// <summary>
	/// Weight of the new sample in the Lerp smoothing: with a last delta of (0,0) and a raw delta
	/// of (100,0), the smoothed delta is (90,0).
	/// </summary>
	public static float ksSmooth = 0.9f;

	/// <summary>
	/// Static, so every instance shares it; x is stored negated relative to the tilt sent to
	/// TiltableSprite and the move logic.
	/// </summary>
	private static Vector2 curTilt = Vector2.zero;	// vertical and horizontal tilt
	public static Vector2 CurButtonTilt		{ get { return curTilt; } }

	private float	m_NextAction;

	private bool touchPressed;
	private bool touchMoved;
	private Vector2 lastDeltaPos;
	/// <summary>
	/// Anchor that deltas are measured from; it is set when a press starts and moved by whole tilt
	/// steps when a drag fires a move.
	/// </summary>
	private Vector2 touchStartPos;

	InputControlType firstDpadButton;

	/// <summary>
	/// Latch that stops the stick from firing another move until it returns to the centre.
	/// </summary>
	bool stickValueProcessed = false;

	protected ATVRemoteInputModule()
	{
	}

	public override void UpdateModule()
	{
		Vector2 deltaPos = Vector2.zero;

		// In the editor the left mouse button stands in for the touch; elsewhere only the first
		// touch counts.
		if (Application.isEditor)
		{
			if (!Input.GetMouseButton(0))
			{
				// Resetting lastDeltaPos on release makes the smoothing of the next press start
				// from rest.
				touchPressed = false;
				touchMoved = false;
				lastDeltaPos = Vector2.zero;
			}
			else
			{
				if (!touchPressed)
				{
					touchStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
					touchPressed = true;
					touchMoved = false;
				}

				deltaPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - touchStartPos;
			}
		}
		else if (Input.touchCount == 0)
		{
			touchPressed = false;
			touchMoved = false;
			lastDeltaPos = Vector2.zero;
		}
		else
		{
			Touch touch = Input.touches[0];

			if (!touchPressed)
			{
				touchStartPos = touch.position;
				touchPressed = true;
				touchMoved = false;
			}

			deltaPos = touch.position - touchStartPos;
		}

		deltaPos = Vector2.Lerp(lastDeltaPos, deltaPos, ksSmooth);

		lastDeltaPos = deltaPos;

		if (deltaPos.sqrMagnitude > ksTouchMoveThreshold*ksTouchMoveThreshold)
		{
			touchMoved = true;
		}

		Vector2 tilt = new Vector2(
			deltaPos.x / ksTiltTouchFactX,
			deltaPos.y / ksTiltTouchFactY);

		curTilt = new Vector2(-tilt.x, tilt.y);

		// Order matters: a used update event suppresses moves and submit, and a used move
		// suppresses submit.
		bool usedEvent = SendUpdateEventToSelectedObject(tilt);
		if (eventSystem.sendNavigationEvents)
		{
			if (!usedEvent) {
				usedEvent |= SendMoveEventToSelectedObject(tilt);
			}

			if (!usedEvent)
				SendSubmitEventToSelectedObject();
		}
	}

	public override bool IsModuleSupported()
	{
		return false;
	}

	public override void ActivateModule()
	{
		base.ActivateModule();

		// Keeps the existing selection on activation, falling back to the event system's first
		// selected object.
		var toSelect = eventSystem.currentSelectedGameObject;
		if (toSelect == null)
			toSelect = eventSystem.firstSelectedGameObject;

		eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
	}

	public override void DeactivateModule()
	{
	    base.DeactivateModule();
	    ClearSelection();
	}

	public override void Process()
	{
	}

	/// <summary>
	/// Process submit keys.
	/// </summary>
	private bool SendSubmitEventToSelectedObject()
	{
		if (eventSystem.currentSelectedGameObject == null)
			return false;

		var data = GetBaseEventData();
		// Both handlers share one data object, so the result is true if either submit or cancel
		// marked it used; keys act on release, not on press.
		if (InputManager.ActiveDevice.Action1.WasReleased || Input.GetKeyUp(KeyCode.Space))
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);

		if (InputManager.ActiveControllerDevice.Action2.WasReleased) {
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
		}

		return data.used;
	}

	private bool SendMoveEventToSelectedObject(Vector2 tilt)
	{
		float time = Time.unscaledTime;

		float horizontalTilt = tilt.x;
		float verticalTilt = tilt.y;

		var stickValue = InputManager.ActiveControllerDevice.LeftStick.Value;

		// I don't want to process the next event if the joystick hasn't returned to the center yet.
		if (stickValueProcessed)
		{
			if (Mathf.Approximately(stickValue.x, 0) && Mathf.Approximately(stickValue.y, 0))
			{
				stickValueProcessed = false;
			}
		}
		else
		{
			// The axis with the larger magnitude decides the direction: a stick at (0.95, 0.3)
			// moves right, while (0.6, 0.5) is below the 0.9 threshold, fires nothing and leaves
			// the latch unset.
			if (Mathf.Abs(stickValue.x) > Mathf.Abs(stickValue.y))
			{
				if (stickValue.x <= -ksStickValueThreshold)
				{
					// The latch is set even if no handler accepts the move; in that case the
					// D-pad, key and tilt checks still run.
					stickValueProcessed = true;
					if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(-1, 0, 0.6f), ExecuteEvents.moveHandler))
					{
						return true;
					}
				}
				else if (stickValue.x >= ksStickValueThreshold)
				{
					stickValueProcessed = true;
					if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(1, 0, 0.6f), ExecuteEvents.moveHandler))
					{
						return true;
					}
				}
			}
			else
			{
				if (stickValue.y <= -ksStickValueThreshold)
				{
					stickValueProcessed = true;
					if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(0, -1, 0.6f), ExecuteEvents.moveHandler))
					{
						return true;
					}
				}
				else if (stickValue.y >= ksStickValueThreshold)
				{
					stickValueProcessed = true;
					if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(0, 1, 0.6f), ExecuteEvents.moveHandler))
					{
						return true;
					}
				}
			}
		}

		// DPad Left on controller
		if (InputManager.ActiveControllerDevice.DPadLeft.WasPressed || Input.GetKeyDown(KeyCode.LeftArrow))
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(-1f, 0f, 0.6f), ExecuteEvents.moveHandler))
			{
				return true;
			}
		}

		// DPad Right on controller
		if (InputManager.ActiveControllerDevice.DPadRight.WasPressed || Input.GetKeyDown(KeyCode.RightArrow))
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(1f, 0f, 0.6f), ExecuteEvents.moveHandler))
			{
				return true;
			}
		}

		// DPad Down on controller
		if (InputManager.ActiveControllerDevice.DPadDown.WasPressed || Input.GetKeyDown(KeyCode.DownArrow))
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(0f, -1f, 0.6f), ExecuteEvents.moveHandler))
			{
				return true;
			}
		}

		// DPad Up on controller
		if (InputManager.ActiveControllerDevice.DPadUp.WasPressed || Input.GetKeyDown(KeyCode.UpArrow))
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(0f, 1f, 0.6f), ExecuteEvents.moveHandler))
			{
				return true;
			}
		}

		// A tilt beyond ±1 means the smoothed drag passed 768 px horizontally or 384 px
		// vertically; a horizontal move returns before the vertical checks run.
		if (horizontalTilt < -1f)
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(-1, 0, 0.6f), ExecuteEvents.moveHandler))
			{
				// Moving the anchor one step in the drag direction lowers the next delta by one
				// step, so a further full step of drag is needed to move again.
				touchStartPos.x -= ksTiltTouchFactX;
				return true;
			}
		}
		else if (horizontalTilt > 1f)
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(1, 0, 0.6f), ExecuteEvents.moveHandler))
			{
				touchStartPos.x += ksTiltTouchFactX;
				return true;
			}
		}

		if (verticalTilt < -1f)
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(0, -1, 0.6f), ExecuteEvents.moveHandler))
			{
				touchStartPos.y -= ksTiltTouchFactY;
				return true;
			}
		}
		else if (verticalTilt > 1f)
		{
			if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetAxisEventData(0, 1, 0.6f), ExecuteEvents.moveHandler))
			{
				touchStartPos.y += ksTiltTouchFactY;
				return true;
			}
		}


		return false;
	}

	private bool SendUpdateEventToSelectedObject(Vector2 tilt)
	{
		if (eventSystem.currentSelectedGameObject == null)
			return false;

		var data = GetBaseEventData();
		// data.used reflects only the updateSelected handlers, and SetTilt receives the tilt
		// without the x negation applied to curTilt.
		ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);

		TiltableSprite tiltable = eventSystem.currentSelectedGameObject.GetComponent<TiltableSprite>();
		if (tiltable != null)
		{
			tiltable.SetTilt(tilt.x, tilt.y);
		}

		return data.used;
	}
}
