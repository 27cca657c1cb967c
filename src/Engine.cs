/// <summary>
/// A service wrapper of the game, named by its tag.
/// </summary>
public interface Engine
{
	string getTag();
}
