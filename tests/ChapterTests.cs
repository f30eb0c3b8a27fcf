/*
 * Plays the chapter mode end to end through a Play session: each test sends scripted commands (a
 * button press, a wait in seconds, a key held for some seconds) to play.run and checks the screen
 * text it returns, the log, or GameManager state read directly. startLevel1 and winLevel1 are
 * shared steps that MenuTests calls too, and winLevel1 depends on startLevel1 leaving the level
 * waiting for the first press. Each test opens its own Play in a using block so that it is
 * disposed at the end. Play.withProgress seeds saved progress as strings with a tab between key
 * and value.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The chapter map and chapter levels: won, lost and retried, the next level, a skip, the tutorials.</summary>
public class ChapterTests
{
	/// <summary>Main menu, map, level 1; returns the screen when the level is waiting for the first press.</summary>
	public static string startLevel1(Play play)
	{
		return play.run("button playChapters", "wait 1", "button level1", "wait 1.5");
	}

	public static string winLevel1(Play play)
	{
		startLevel1(play);
		// Holding right for 1.8 seconds from the start reaches the landing, and the 3 second wait
		// lets the win panel come in.
		return play.run("hold right 1.8", "wait 3");
	}

	[Fact]
	public void chapterMapShowsLockedAndUnlockedLevelsAndGoesBackToTheMenu()
	{
		using (var play = new Play())
		{
			string map = play.run("button playChapters", "wait 1");
			// Three dots mark a playable level with no stars yet; level 2 stays locked until level
			// 1 is won.
			Assert.Contains("[LevelsSelect] level 1 ... level 2 locked", map);
			Assert.DoesNotContain("[MainMenu]", map);
			string menu = play.run("button backFromLevelSelect", "wait 1");
			Assert.Contains("[MainMenu]", menu);
			Assert.DoesNotContain("[LevelsSelect]", menu);
			// Back on the menu, the default chopper is the one shown.
			Assert.Contains("menu chopper: Blue Bird", menu);
		}
	}

	[Fact]
	public void chapterWonShowsTimeStarsAndCoinsUnlocksTheNextLevelAndKeepsTheBestTime()
	{
		using (var play = new Play())
		{
			string won = winLevel1(play);
			Assert.Contains("[LevelFinished] Header=\"LEVEL COMPLETED\"", won);
			Assert.Matches("Time=\"TIME 3:[0-9]{2}\" Best=\"BEST 3:[0-9]{2}\"", won);
			// 40 for three stars and 6 for a new best time, on level index 0.
			Assert.Contains("Reward=\"REWARD $46\" Total=\"TOTAL $46\" Star1:on Star2:on Star3:on", won);
			Assert.Contains("money: $46", won);
			Assert.Contains("GameEngine plays victory", won);
			int stars;
			GameManager manager = GameManager.getGameManager();
			// Level indices start at 0, so index 1 is level 2; the star count given back through
			// out is not checked.
			Assert.True(manager.isLevelUnlocked(1, LevelType.NORMAL, out stars));
			float best = manager.getBestTimeForKey("level1");
			Assert.InRange(best, 3, 4);
			// The log is read once here so that the read after the leaderboard press holds only
			// what that press logged.
			play.logged();
			play.run("button showCurrentLeaderboard");
			// The score is the best time in hundredths, cut to a whole number: a best of 3.456
			// seconds is reported as 345.
			Assert.Contains("Game Center scores: level1_time " + (long)(best * 100), play.logged());
		}
	}

	[Fact]
	public void chapterLostByAnObstacleAndByTheWaterIsRetried()
	{
		using (var play = new Play())
		{
			startLevel1(play);
			// Holding right for 3 seconds flies past the landing into the obstacle; with no win
			// yet, the best time is shown as a question mark.
			string crashed = play.run("hold right 3", "wait 1.5");
			Assert.Contains("[Lost] Header=\"LEVEL FAILED\" LevelTitle=\"EASY TAKE OFF\" Best=\"BEST ?\"", crashed);
			// A lost level offers no way on to the next one.
			Assert.DoesNotContain("<playNext>", crashed);
			string again = play.run("button playAgain", "wait 1");
			// A new copy of the chopper is placed back at the start, landed and facing right, with
			// none of the level's two points collected.
			Assert.Contains("chopper Blue Bird(Clone) at (-6.0, -2.7, 0.0) LANDED_RIGHT, points 0/2", again);
			// Holding left for 0.8 seconds takes the chopper down into the water.
			string drowned = play.run("hold left 0.8", "wait 3");
			Assert.Contains("[Lost]", drowned);
			Assert.Contains("GameEngine plays lost", drowned);
		}
	}

	[Fact]
	public void aChopperWithTwoLivesGoesOnAfterTheFirstHit()
	{
		// The seeded progress owns chopper 1 and selects it, and this chopper starts with two
		// lives.
		using (var play = Play.withProgress("chopper_1\t1", "currentChopper\t1"))
		{
			startLevel1(play);
			string hit = play.run("hold right 3");
			Assert.DoesNotContain("[Lost]", hit);
			Assert.Contains("plays crash", hit);
			// The first hit takes one life and leaves one.
			Assert.Equal(1, play.engine.currentChopper.lives);
			string flying = play.run("hold right 0.5", "wait 1");
			Assert.DoesNotContain("[Lost]", flying);
			Assert.Contains("chopper Tough Nut(Clone)", flying);
		}
	}

	[Fact]
	public void nextLevelFromTheWinPanel()
	{
		using (var play = new Play())
		{
			winLevel1(play);
			string map = play.run("button playNext", "wait 3");
			// After the win, level 1 shows three stars and level 2 is open with none.
			Assert.Contains("[LevelsSelect] level 1 *** level 2 ...", map);
			string level2 = play.run("button level2", "wait 1.5");
			Assert.Contains("Title=\"HIGHER GROUND\"", level2);
			Assert.Equal(1, GameManager.getGameManager().getCurrentLevelIndex());

			// Steam that stops within the collider's 0.5 s delay leaves no collider behind.
			ParticleSwitcher vent = Object.FindObjectsOfType<ParticleSwitcher>()[0];
			// The steam now switches every 0.3 seconds, shorter than the collider's 0.5 second
			// delay.
			vent.switchTimeout = 0.3f;
			// The check runs on every one of 240 frames, so a collider left active after the
			// emission stops fails on the first frame where that happens.
			for (int i = 0; i < 240; i++)
			{
				play.driver.frame();
				Assert.False(vent.colliderObject.activeSelf && !vent.particleSystem.enableEmission);
			}
		}
	}

	[Fact]
	public void aLevelIsSkippedByAVideoAfterRepeatedLosses()
	{
		using (var play = new Play())
		{
			startLevel1(play);
			string lost = "";
			// The level is lost six times in a row by flying into the water.
			for (int losses = 1; losses <= 6; losses++)
			{
				lost = play.run("hold left 0.8", "wait 3");
				// The skip button must be absent after losses 1 to 5 and present only after the
				// sixth.
				Assert.Equal(losses == 6, lost.Contains("<watchToSkip>"));
				if (losses < 6)
				{
					// After the sixth loss the level is skipped, not retried.
					play.run("button playAgain", "wait 1");
				}
			}
			string map = play.run("button watchToSkip", "wait 3");
			Assert.Contains("[LevelsSelect] level 1 ... level 2 ...", map);
			// A skipped level gets no stars, yet the current level moves on to index 1.
			Assert.Equal(0, GameManager.getGameManager().getStarsForLevel(0));
			Assert.Equal(1, GameManager.getGameManager().getCurrentLevelIndex());
		}
	}

	[Fact]
	public void tutorialOnTheFirstLevelAndBoostTutorialOnTheNext()
	{
		using (var play = new Play())
		{
			Assert.Contains("[Tutorial]", startLevel1(play));
			// The first press hides the tutorial.
			Assert.DoesNotContain("[Tutorial]", play.run("hold right 0.2"));
			// The 0.2 and 1.6 seconds of holding make the same 1.8 seconds as winLevel1, so level
			// 1 is won before the map opens.
			play.run("hold right 1.6", "wait 3", "button playNext", "wait 3");
			play.run("button level2");
			// play.run with no commands only gives the current screen; up to 120 frames are
			// stepped until the boost tutorial panel appears.
			for (int i = 0; i < 120 && !play.run().Contains("[BoostTutorial]"); i++)
			{
				play.driver.frame();
			}
			// The hands keep their first images until the cycle starts half a second after the panel
			// comes in.
			Assert.Contains("[BoostTutorial] LeftHand:on RightHand:on", play.run("wait 0.3"));
			string level2 = play.run("wait 1.2");
			Assert.Contains("[BoostTutorial]", level2);
			Assert.DoesNotContain("[Tutorial]", level2);
			// The first press on level 2 hides the boost tutorial, and the game records that it
			// was shown.
			Assert.DoesNotContain("[BoostTutorial]", play.run("hold right 0.2"));
			Assert.True(GameManager.getGameManager().wasBoostTutorialShown());
		}
	}
}
