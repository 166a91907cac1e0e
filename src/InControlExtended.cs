using InControl;

/// <summary>
/// Names for the TV remote's controls, mapped onto InControl's control types.
/// </summary>
public static class InControlExtended
{
	public static class InControlType
	{
		/// <summary>An up or down swipe on the remote's track pad, reported as the touch pad button.</summary>
		public const InputControlType TrackPadUpDown = InputControlType.TouchPadButton;

		/// <summary>The remote's select/enter button, which is the primary action button.</summary>
		public const InputControlType Enter = InputControlType.Action1;
	}
}
