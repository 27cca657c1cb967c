/// <summary>
/// The game's switches; the reward offer is on by default.
/// </summary>
public class ConfigParserManager
{
	static ConfigParserManager instance;

	public bool enableReward = true;

	public static ConfigParserManager getInstance()
	{
		if (instance == null)
		{
			instance = new ConfigParserManager();
		}
		return instance;
	}
}
