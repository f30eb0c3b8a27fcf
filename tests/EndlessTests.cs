using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests
{
	[Fact]
	public void endlessMountainsKeepComingSpeedRisesWithPointsAndTheEndShowsPointsBestAndCoins()
	{
		using (var play = new Play())
		{
			UnityEngine.Random.seed = 7;
			// A threshold of 0 points lets a mountain spawn from the start, as -1 does.
			foreach (DynamicMountain prefab in GameManager.getGameManager().endlessLevel.GetComponent<EndlessChopperLevel>().mountainsPrefabs)
			{
				prefab.minimalPointsToSpawn = 0;
			}
			play.run("button playEndless", "wait 1", "hold right 0.1");
			float firstTop = mountains().Max(m => m.transform.position.y);
			var speeds = new List<float>();
			for (int points = 1; points <= 4; points++)
			{
				play.collect(points);
				speeds.Add(play.engine.currentChopper.getCurrentFlySpeed());
			}
			// The first point is a WRONG result and leaves the speed; each later one adds 5%.
			Assert.Equal(new[] { 1f, 1.05f, 1.1025f, 1.157625f }, speeds.Select(s => (float)System.Math.Round(s, 6)));
			Assert.True(play.engine.cameraMoving.transform.position.y > 1);
			Assert.True(mountains().Max(m => m.transform.position.y) > firstTop);
			// Each side draws only from its own pool: the people stand on the inner side of each rock.
			Assert.All(mountains(), m => Assert.Equal(m.transform.position.x < 0 ? "Left mountain(Clone)" : "Right mountain(Clone)", m.name));

			string end = play.run("wait 12");
			Assert.Contains("[EndlessResult] Header=\"GAME OVER\" Points=\"POINTS 4\" Best=\"BEST 4\" Earned=\"EARNED $4\" Total=\"TOTAL $4\"", end);
			Assert.Equal(4, GameManager.getGameManager().getBestResult());
		}
	}

	static IEnumerable<DynamicMountain> mountains()
	{
		return Object.FindObjectsOfType<DynamicMountain>().Where(m => m.name.Contains("mountain"));
	}
}
