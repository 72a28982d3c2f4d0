// Stand-in for the CnControls virtual-joystick plug-in: src/ only imports its namespace and reads none of its virtual axes, so all read 0.
namespace CnControls
{
	public static class CnInputManager { }
}
