/*
 * Checks that a fresh run opens level 1, and that after solving it a restart lands in the lobby
 * without engine errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewPlayerStartsInTheFirstLevelAndAReturningOneInTheLobby()
	{
		Run.Fresh();
		Assert.Equal("Level", Run.scene);
		Assert.Equal("1", Profile.currentLevel.id);
		Assert.Equal(Profile.currentLevel.info.images.Length, Level.instance.images.Count);
		// Equal counts before and after Distinct mean no two images share a positionIndex.
		Assert.Equal(Level.instance.images.Count, Level.instance.images.Select(i => i.positionIndex).Distinct().Count());
		Assert.True(SocialManager.isAuthenticated);

		Play.Solve();
		Run.Restart();
		Assert.Equal("Lobby", Run.scene);
		Assert.Empty(Engine.errors);
	}
}
