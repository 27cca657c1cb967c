namespace SampleClassLibrary
{
	/// <summary>
	/// UIManager holds one of these and calls nothing on it.
	/// </summary>
	public class DataStore
	{
	}
}
