public class Rotator : Level
{
	public void Pecked()
	{
		spin = -spin;
	}
}
