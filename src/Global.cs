/// <summary>
/// Empty internal class in the global namespace with a parameterless constructor.
/// </summary>
internal class Global {
	public Global ()
	{
	}
}
