/*
 * Enums for gamepad input: button state, how the stick dead zone is applied, and which controller
 * slot is read.
 */
#pragma warning disable 0649
using XInputDotNetPure;


namespace XInputDotNetPure
{
	public enum ButtonState
	{
		Pressed,
		Released,
	}	


    public enum GamePadDeadZone
    {
        Circular,
        IndependentAxes,
        None,
    }


    public enum PlayerIndex
    {
        /// <summary>
        /// Slots start at 0, so One through Four map to indexes 0 to 3.
        /// </summary>
        One = 0,
        Two,
        Three,
        Four,
    }
}
