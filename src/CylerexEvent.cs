/// <summary>
/// Carries only the name CylerexActivity uses to pick which handlers to call.
/// </summary>
public class CylerexEvent
{
	public string name;
	
	public CylerexEvent(string name)
	{
		this.name = name;
	}
}
