using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The fixture the host-driven tests share: a save folder of their own for the test's run, the host's
// output, and the small look-ups and commands of more than one test class.
public abstract class SaveFolderTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "savefolder-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();

	protected SaveFolderTest()
	{
		Directory.CreateDirectory(folder);
	}

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}

	protected void Run(string command)
	{
		Assert.True(Host.Command(command, output));
	}

	// A tap in the middle of the named GUITexture as it is now.
	protected void TapOn(string name)
	{
		Rect r = Texture(name).pixelInset;
		Run("tap " + (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2));
	}

	protected static GUITexture Texture(string name)
	{
		return GameObject.Find(name).GetComponent<GUITexture>();
	}

	protected static PermanentVariable Permanent()
	{
		return GameObject.Find("PermanentVariable").GetComponent<PermanentVariable>();
	}

	// A session begun 23 hours ago, so before the last midnight unless the clock is past 23:00.
	protected static void SessionOf23Hours()
	{
		Permanent().startTime = ((int)DateTime.Now.TimeOfDay.TotalSeconds + 3600) % (24 * 3600);
	}

	protected string Save(string name) { return File.ReadAllText(Path.Combine(folder, name)); }

	protected void SetLine(string name, int index, string value)
	{
		string[] lines = Save(name).Split('\n');
		lines[index] = value;
		File.WriteAllText(Path.Combine(folder, name), string.Join("\n", lines));
	}

	// Every obstacle moved far off the map: bullets stop at obstacles, enemies walk through them.
	protected static void ClearObstacles()
	{
		foreach (Obstacle obstacle in MapTiles.obstacleInfo.Where(o => o != null))
			obstacle.placeOnMap(new Vector2(5000, 5000));
	}
}
