// Stands in for Stan's Assets' ImmersiveMode: records that full-screen mode was asked for.
public class ImmersiveMode
{
	public bool Enabled;

	public void EnableImmersiveMode() { Enabled = true; }
}
