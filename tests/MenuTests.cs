/*
 * Checks the menus through Play sessions in the same way as ChapterTests, and reuses its
 * startLevel1 and winLevel1 to get into a level or through it. The checks look at the screen text,
 * the log and the flags kept by GameManager. Where a test looks at the log, play.logged() is
 * called once before the steps of interest, so that the next call holds only what those steps
 * logged. Two tests set StoreKitBinding.paying to true partway through, so that the store
 * purchases that were refused before that point go through after it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>The shop, settings, the store, ads, leaderboards, sharing, progress, anti-cheat, pause and quit.</summary>
public class MenuTests
{
	[Fact]
	public void shopRefusesWithoutCoinsBuysWithThemAndSelectsOnlyAnOwnedChopper()
	{
		// The player starts with 200 coins and owns only the first chopper.
		using (var play = Play.withProgress("money\t200"))
		{
			play.run("button showShop", "wait 0.5");
			// Chopper 2 costs more than the 200 coins, so the purchase is refused, the money stays
			// the same and the shop stays open.
			string refused = play.run("button Circle2", "wait 1");
			Assert.Contains("Circle0:owned Circle1:locked Circle2:locked", refused);
			Assert.Contains("money: $200", refused);
			Assert.Contains("GameEngine plays locked", refused);
			Assert.Contains("[Shop]", refused);
			Assert.Contains("menu chopper: Blue Bird", refused);
			// Chopper 1 is bought: 200 coins less its price leaves the 50 shown.
			string bought = play.run("button Circle1", "wait 1");
			Assert.Contains("Circle0:owned Circle1:owned Circle2:locked", bought);
			Assert.Contains("money: $50", bought);
			Assert.Contains("GameEngine plays bought", bought);
			// Buying a chopper does not select it; the menu still shows the first one.
			Assert.Contains("menu chopper: Blue Bird", bought);
			// Pressing a chopper that is already owned selects it and closes the shop.
			string selected = play.run("button Circle1", "wait 0.5");
			Assert.DoesNotContain("[Shop]", selected);
			Assert.Contains("menu chopper: Tough Nut", selected);
		}
	}

	[Fact]
	public void settingsSwitchMusicAndSoundAndKeepThemAfterConfirm()
	{
		using (var play = new Play())
		{
			Assert.Contains("[Settings] Music:on Sound:on", play.run("button showSettings"));
			string off = play.run("button switchMusicOff", "button switchSoundOff");
			Assert.Contains("[Settings] Music:off Sound:off", off);
			// With music off, the menu music does not start again.
			Assert.DoesNotContain("GUI plays main music", off);
			Assert.DoesNotContain("[Settings]", play.run("button confirmSettings"));
			Assert.False(GameManager.getGameManager().isPlayingMusic());
			Assert.False(GameManager.getGameManager().isPlayingSound());
			// With sound off, the level plays no game sounds at all.
			Assert.DoesNotContain("GameEngine plays", play.run("button playChapters", "wait 1", "button level1", "wait 1"));
		}
	}

	[Fact]
	public void storeShowsPricesRefusesUnpaidPaysOnceTheStorePaysRemovesAdsAndRestores()
	{
		using (var play = new Play())
		{
			string store = play.run("button getMoreMoney");
			Assert.Contains("Price1=\"$500\" Description1=\"0.99 USD\" Price2=\"$1500\" Description2=\"2.99 USD\" Price3=\"$5000\" Description3=\"7.99 USD\"", store);
			// Before paying is switched on, a purchase fails with the retry message.
			Assert.Contains("Message=\"OPERATION FAILED, PLEASE, TRY LATER\"", play.run("button product1"));
			// The failed purchase adds no money, even after 2 seconds.
			Assert.Contains("money: $0", play.run("wait 2"));
			Assert.Contains("RemoveAdsMessage=\"TRY AGAIN LATER...\"", play.run("button backFromInApps", "button removeAds"));
			Assert.Throws<System.ArgumentException>(() => play.run("button GameManager removeAds"));
			Assert.True(GameManager.getGameManager().adsActive);

			// From here on the store completes purchases.
			StoreKitBinding.paying = true;
			string paid = play.run("button getMoreMoney", "button product2", "wait 1");
			// Product 2 adds the 1500 coins shown in its price.
			Assert.Contains("Message=\"MONEY PUCHASED! YOU HAVE $1500 MORE\"", paid);
			Assert.Contains("money: $1500", paid);
			string removed = play.run("button backFromInApps", "button removeAds");
			Assert.Contains("RemoveAdsMessage=\"ADS REMOVED!\"", removed);
			// Once ads are removed, the remove-ads button leaves the screen.
			Assert.DoesNotContain("<removeAds>", removed);
			Assert.False(GameManager.getGameManager().adsActive);

			string restored = play.run("button showSettings", "button restoreTransactions");
			// Restoring reports success and leaves the money at 1500, so the coins bought before
			// are not added a second time.
			Assert.Contains("RemoveAdsMessage=\"RESTORE DONE\"", restored);
			Assert.Contains("money: $1500", restored);
		}
	}

	[Fact]
	public void aVideoPays100CoinsAndInterstitialsShowOnlyWhileAdsAreOn()
	{
		using (var play = new Play())
		{
			string paid = play.run("button getMoreMoney", "button watchVideo", "wait 1");
			// A watched video closes the store panel and pays 100 coins.
			Assert.DoesNotContain("[InApps]", paid);
			Assert.Contains("money: $100", paid);
			play.logged();
			ChapterTests.winLevel1(play);
			play.run("button playNext", "wait 1");
			// With ads on, going on to the next level after a win shows an interstitial.
			Assert.Contains("interstitial shown", play.logged());

			StoreKitBinding.paying = true;
			// These steps remove the ads, then repeat startLevel1 and winLevel1 (hold right 1.8
			// seconds, wait 3) and go on to the next level again.
			play.run("button backFromLevelSelect", "wait 1", "button removeAds", "button playChapters", "wait 1", "button level1", "wait 1.5", "hold right 1.8", "wait 3", "button playNext", "wait 1");
			// The log was last read above, so it holds only this second win, which showed no
			// interstitial.
			Assert.DoesNotContain("interstitial shown", play.logged());
		}
	}

	[Fact]
	public void leaderboardsAndAchievementsAreReportedAndShown()
	{
		// Both level 0 and level 1 are seeded with three stars.
		using (var play = Play.withProgress("stars_0\t3", "stars_1\t3"))
		{
			ChapterTests.winLevel1(play);
			play.run("button backToMainMenu", "wait 1", "button playEndless", "wait 1");
			// One point is collected in endless mode, and the 12 second wait lets the run end with
			// that result as the best.
			play.collect(1);
			play.run("wait 12", "button backToMainMenu", "wait 1");
			play.logged();
			play.run("button showAchievements", "button showEndlessLeaderboard");
			string shown = play.logged();
			// The three-star achievement is reported as complete.
			Assert.Contains("Game Center achievements: ALL_3_STARS 100%", shown);
			Assert.Contains("Game Center scores: endless_best 1", shown);
		}
	}

	[Fact]
	public void sharingAChapterResultAndAnEndlessResult()
	{
		using (var play = new Play())
		{
			ChapterTests.winLevel1(play);
			SocialHandler social = GameManager.getGameManager().socialHandler;
			play.logged();
			play.run("button shareChaptersResult", "wait 0.1");
			// The message is built from the gameTitle and hashtag of the social handler, so the
			// test reads them from it. The level number in the text counts from 1.
			Assert.Contains("Share: " + social.gameTitle + " | Just passed level 1 in " + social.hashtag + " ! | image 1280x720", play.logged());
			play.run("button backToMainMenu", "wait 1", "button playEndless", "wait 1", "hold right 0.1", "wait 12");
			play.run("button shareEndlessResult", "wait 0.1");
			// No points were collected in this endless run, so the shared score is 0.
			Assert.Contains("Share: " + social.gameTitle + " | Wow, just scored 0 in " + social.hashtag + " ! | image 1280x720", play.logged());
		}
	}

	[Fact]
	public void progressIsKeptAcrossARestart()
	{
		string prefs;
		using (var play = new Play())
		{
			ChapterTests.winLevel1(play);
			// The saved preferences are taken while the session is still open and are then given
			// to a new session.
			prefs = play.prefs;
		}
		using (var play = new Play(prefs))
		{
			string map = play.run("button playChapters", "wait 1");
			Assert.Contains("level 1 *** level 2 ...", map);
			// The 46 coins won on level 1 are still there after the restart.
			Assert.Contains("money: $46", map);
		}
	}

	[Fact]
	public void aValueChangedInMemoryIsNoticedAndPenalised()
	{
		using (var play = new Play())
		{
			ChapterTests.startLevel1(play);
			// A memory editor finds the points in the clear and raises them.
			ChopperLevel level = Object.FindObjectsOfType<ChopperLevel>()[0];
			var pointsField = typeof(ChopperLevel).GetField("currentPointResult", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			object points = pointsField.GetValue(level);
			// fakeValue is set to 5 inside the level's ObscuredInt points value.
			typeof(ObscuredInt).GetField("fakeValue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(points, 5);
			// ObscuredInt is a struct, so GetValue returned a boxed copy; writing that box back is
			// what puts the changed value into the level.
			pointsField.SetValue(level, points);
			string caught = play.run("hold right 0.9");
			Assert.Contains("Cheating detected", play.logged());
			// Once cheating is detected, the time is shown starting at 1000.
			Assert.Contains("Time=\"1000:", caught);
			Assert.Equal(1, GameManager.getGameManager().getBestResult());
		}
	}

	[Fact]
	public void pauseWithPAndEscapeQuitsFromTheMenu()
	{
		using (var play = new Play())
		{
			ChapterTests.startLevel1(play);
			// A press of p pauses the game.
			play.run("hold right 0.3", "hold p");
			Vector3 before = play.engine.currentChopper.transform.position;
			play.run("hold right 0.5");
			// While paused, holding right does not move the chopper, and the time scale is 0.
			Assert.Equal(before, play.engine.currentChopper.transform.position);
			Assert.Equal(0, Time.timeScale);
			// A second press of p resumes the game, and the chopper moves again.
			play.run("hold p", "hold right 0.3");
			Assert.NotEqual(before, play.engine.currentChopper.transform.position);
			play.run("hold left 0.8", "wait 3", "button backToMainMenu", "wait 1");
			// Losing and going back to the menu does not ask to quit.
			Assert.False(EngineHost.quitRequested);
			play.run("hold escape");
			// Escape on the main menu asks the host to quit.
			Assert.True(EngineHost.quitRequested);
		}
	}
}
