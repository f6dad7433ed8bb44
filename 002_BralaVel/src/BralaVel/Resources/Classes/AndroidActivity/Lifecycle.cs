namespace BralaVel.Resources.Classes.AndroidActivity
{
	/// <summary>
	/// The state of the screen in the foreground.
	/// </summary>
	public enum Lifecycle
	{
		STOPPED,
		PAUSED,
		RESUMED
	}
}
