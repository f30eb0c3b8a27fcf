/*
 * Checks single game rules on components created directly, each test first resetting the engine
 * state with EngineHost.Reset, with a temporary prefs file where progress is saved. Only the
 * rewards test plays the whole scene through Play. Time moves through EngineHost.Frame in steps of
 * a tenth of a second, so counts of frames turn directly into seconds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RulesTests
{
	static T make<T>() where T : Component
	{
		// The object is named after the component type, and the component is added to it.
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	[Fact]
	public void starThresholdsAndRewards()
	{
		EngineHost.Reset(null);
		var level = make<StarsLevel>();
		// 20.5 seconds earn one star, 20 and 12.5 earn two, and 12 earns three.
		Assert.Equal(new[] { 1, 2, 2, 3 }, new[] { 20.5f, 20, 12.5f, 12 }.Select(level.getStarsForTime));
		Assert.Equal(new[] { 20, 30, 40 }, new[] { 1, 2, 3 }.Select(level.getMoneyForStars));
		var endless = make<EndlessChopperLevel>();
		// In endless mode 9 pays 9, 10 pays 20 and 25 pays 53, so counts of 10 and more pay a
		// bonus on top of the count.
		Assert.Equal(new[] { 9, 10 + 10, 25 + 28 }, new[] { 9, 10, 25 }.Select(endless.getMoneyForStars));

		// A replay that is no better pays 1 plus a fifth of the stars' amount.
		using (var play = new Play())
		{
			ChapterTests.winLevel1(play);
			string again = play.run("button playAgain", "wait 1", "hold right 1.8", "wait 3");
			// $9 is 1 plus 40 / 5, the three-star amount; the total adds this to the money already
			// earned.
			Assert.Contains("Reward=\"REWARD $9\" Total=\"TOTAL $55\"", again);
		}
	}

	[Fact]
	public void levelsUnlockAfterTheOneBeforeIsCompletedOrSkipped()
	{
		EngineHost.Reset(Path.GetTempFileName());
		var manager = make<GameManager>();
		manager.levels = new GameObject[3];
		int stars;
		Assert.True(manager.isLevelUnlocked(0, LevelType.NORMAL, out stars));
		// An unlocked level that was never completed reports -1 stars.
		Assert.Equal(-1, stars);
		Assert.False(manager.isLevelUnlocked(1, LevelType.NORMAL, out stars));
		Assert.True(manager.setCurrentLevelCompleted(0));
		Assert.True(manager.isLevelUnlocked(1, LevelType.NORMAL, out stars));
		Assert.False(manager.isLevelUnlocked(2, LevelType.NORMAL, out stars));
		// The argument is the star count for the current level 0; the later, worse result of 2
		// returns false and leaves 3 stored.
		Assert.True(manager.setCurrentLevelCompleted(3));
		Assert.False(manager.setCurrentLevelCompleted(2));
		Assert.Equal(3, manager.getStarsForLevel(0));
		Assert.True(manager.setNextChapter());
		Assert.True(manager.setNextChapter());
		// With three levels the index moves 0, 1, 2 and then refuses to go further.
		Assert.False(manager.setNextChapter());
		Assert.Equal(2, manager.getCurrentLevelIndex());
	}

	[Fact]
	public void poolingReusesDespawnedCopiesOfTheSamePrefab()
	{
		EngineHost.Reset(null);
		GameObject parent = new GameObject("Prefabs");
		parent.SetActive(false);
		GameObject a = new GameObject("A"), b = new GameObject("B");
		a.transform.parent = b.transform.parent = parent.transform;
		GameObject first = PoolManager.Spawn(a);
		// Prefabs sit under an inactive parent, yet the spawned copy is active in the hierarchy.
		Assert.True(first.activeInHierarchy);
		PoolManager.Despawn(first);
		Assert.False(first.activeSelf);
		// A despawned copy of a is not handed out for prefab b, only for a again; a second
		// Spawn(a) while that copy is in use makes a new one.
		Assert.NotSame(first, PoolManager.Spawn(b));
		Assert.Same(first, PoolManager.Spawn(a));
		Assert.True(first.activeSelf);
		Assert.NotSame(first, PoolManager.Spawn(a));
		PoolManager.Despawn(first);
		Object.Destroy(first);
		EngineHost.Frame(0.1f);
		// After a frame lets the destroy take place, spawning a still gives an object.
		Assert.NotNull(PoolManager.Spawn(a));
	}

	[Fact]
	public void bezierSamplesRunThroughThePointsFromFirstToLast()
	{
		var points = new List<Vector3> { new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 0, 0) };
		var path = new BezierPath();
		path.Interpolate(points, 0.35f);
		List<Vector3> samples = path.GetDrawingPoints2();
		// Ten steps per segment between three points, plus the last point, make 21 samples, with
		// the points at 0, 10 and 20.
		Assert.Equal(21, samples.Count);
		Assert.Equal(points[0], samples[0]);
		Assert.Equal(points[1], samples[10]);
		Assert.Equal(points[2], samples[20]);
		// Symmetric points give a symmetric curve that bulges above the straight lines.
		Assert.Equal(samples[5].y, samples[15].y, 4);
		Assert.True(samples[5].y > 0.5f);
	}

	[Fact]
	public void aPathWithoutLoopGoesBackAndForthThroughEveryPoint()
	{
		EngineHost.Reset(null);
		var mover = make<PathMovingObject>();
		mover.loop = false;
		mover.path = new[] { 0, 1, 2 }.Select(x => { var p = new GameObject("Point"); p.transform.position = new Vector3(x, 0, 0); return p.transform; }).ToArray();
		// 60 frames of 0.1 s cover 6 seconds; the first 20 samples, two seconds, are skipped so
		// the minimum must come from the way back.
		var xs = new List<float>();
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Frame(0.1f);
			xs.Add(mover.transform.position.x);
		}
		// From point 0 to 2 and back at one unit a second: it comes home to point 0.
		Assert.True(xs.Skip(20).Min() < 0.2f);
	}

	[Fact]
	public void inputHandlersSplitTheScreenInHalvesAndReadTheirKeys()
	{
		EngineHost.Reset(null);
		var mouse = make<MouseInputHandler>();
		var keys = make<KeysInputHandler>();
		// On this screen x 639 counts as the left half and 640 as the right.
		Input.SetMouse(true, new Vector3(639, 100, 0));
		EngineHost.Frame(0.1f);
		Assert.True(mouse.directionPressed(Direction.LEFT) && mouse.directionHold(Direction.LEFT));
		Assert.False(mouse.directionHold(Direction.RIGHT));
		Input.SetMouse(false, new Vector3(640, 100, 0));
		Input.SetKey(KeyCode.RightArrow, true);
		EngineHost.Frame(0.1f);
		// Letting the mouse button go at x 640 reads as a release on the right.
		Assert.True(mouse.directionReleased(Direction.RIGHT));
		Assert.True(keys.directionPressed(Direction.RIGHT) && keys.directionHold(Direction.UP) && !keys.directionHold(Direction.LEFT));

		// Touches: a new finger on a side that another finger already holds is no press.
		Input.multiTouchEnabled = true;
		// Left: one new finger at 100. Right: a finger at 1000 already held and a new one at 1100,
		// so only the left side gets a press, while the right is the one held.
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(100, 0) }, new Touch { phase = TouchPhase.Stationary, position = new Vector2(1000, 0) },
			new Touch { phase = TouchPhase.Began, position = new Vector2(1100, 0) });
		Input.SetMouse(true, new Vector3(1000, 100, 0));
		EngineHost.Frame(0.1f);
		Assert.True(mouse.directionPressed(Direction.LEFT));
		Assert.False(mouse.directionPressed(Direction.RIGHT));
		Assert.True(mouse.directionHold(Direction.RIGHT) && !mouse.directionHold(Direction.LEFT));
		Assert.True(mouse.anythingPressed());
	}
}
