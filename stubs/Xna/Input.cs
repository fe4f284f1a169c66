// Stand-in for XNA input (Microsoft.Xna.Framework.Input, .Input.Touch): the phone's Back button
// as GamePad One, and the touch value types the project fills from its own touch source.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
	public enum ButtonState { Released, Pressed }

	public struct GamePadButtons
	{
		public GamePadButtons(ButtonState back) { Back = back; }

		public ButtonState Back { get; }
	}

	public struct GamePadState
	{
		public GamePadState(GamePadButtons buttons) { Buttons = buttons; }

		public GamePadButtons Buttons { get; }
	}

	public static class GamePad
	{
		/// <summary>No pad: the phone's Back key reaches the page instead.</summary>
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			return new GamePadState(new GamePadButtons(ButtonState.Released));
		}
	}
}

namespace Microsoft.Xna.Framework.Input.Touch
{
	public enum TouchLocationState { Invalid, Released, Pressed, Moved }

	public struct TouchLocation
	{
		readonly TouchLocationState previousState_;
		readonly Vector2 previousPosition_;

		public TouchLocation(int id, TouchLocationState state, Vector2 position)
			: this(id, state, position, TouchLocationState.Invalid, Vector2.Zero) { }

		public TouchLocation(int id, TouchLocationState state, Vector2 position, TouchLocationState previousState, Vector2 previousPosition)
		{
			Id = id;
			State = state;
			Position = position;
			previousState_ = previousState;
			previousPosition_ = previousPosition;
		}

		public int Id { get; }
		public TouchLocationState State { get; }
		public Vector2 Position { get; }

		/// <summary>False when no previous location was given (previous state Invalid).</summary>
		public bool TryGetPreviousLocation(out TouchLocation previousLocation)
		{
			previousLocation = new TouchLocation(Id, previousState_, previousPosition_);
			return previousState_ != TouchLocationState.Invalid;
		}
	}

	public struct TouchCollection : IEnumerable<TouchLocation>
	{
		readonly TouchLocation[] touches_;

		public TouchCollection(TouchLocation[] touches) { touches_ = touches; }

		public IEnumerator<TouchLocation> GetEnumerator()
		{
			return ((IEnumerable<TouchLocation>)(touches_ ?? new TouchLocation[0])).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
