// The start: stands in for the Unity player (filled by the host issue).
public static class Program
{
	public static int Main(string[] args) { return 0; }
}
