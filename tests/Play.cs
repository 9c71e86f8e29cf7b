using System.Linq;
using UnityEngine;

/// <summary>What a player does in a level: taps on pictures.</summary>
public static class Play
{
	public static void Tap(LevelImage image)
	{
		Engine.Call(image, "OnMouseDown");
		Run.Seconds(0.1f);
	}

	public static void TapIndex(int index)
	{
		Tap(Level.instance.images.First(i => i.index == index));
	}

	/// <summary>Taps the whole chain in order, then waits for the completion to settle.</summary>
	public static void Solve()
	{
		for (int i = 0; i < Level.instance.images.Count; i++) TapIndex(i);
		Run.Seconds(1f);
	}
}
