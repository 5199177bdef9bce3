using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultPanelsTests : HostTest
{
	[Fact]
	public void ChestShowsItsFlowersCountsCollectedOnesInAndOpensWithItsLoop()
	{
		UIChest chest = UIChest.Chest;
		chest.SetCurrencies(1200, 3);
		Assert.Equal("1.200", chest.flowers.text);
		chest.Open();
		EngineHost.Wait(0.5f);
		Assert.True(chest.chestOpen.enabled && !chest.chestClose.enabled);
		Assert.True(chest.fxloop.activeSelf);

		int completed = 0;
		UIChest.voidDelegate onCompleted = () => completed++;
		UIChest.EventCollectFlowersCompleted += onCompleted;
		chest.CollectFlowers(100);
		EngineHost.Step(3);
		chest.CollectFlowers(50);
		Assert.Equal(0, completed);
		Assert.InRange(int.Parse(chest.flowers.text.Replace(".", "")), 1201, 1349);
		EngineHost.Wait(1f);
		Assert.Equal("1.350", chest.flowers.text);
		Assert.Equal(1, completed);
		UIChest.EventCollectFlowersCompleted -= onCompleted;

		chest.Absorb();
		EngineHost.Step(5);
		chest.Absorb();
		Assert.True(chest.fxabsorb.activeSelf && !chest.fxloop.activeSelf);
		EngineHost.Wait(0.4f);
		Assert.True(chest.fxabsorb.activeSelf);
		EngineHost.Wait(0.3f);
		Assert.True(chest.fxloop.activeSelf && !chest.fxabsorb.activeSelf);
	}

	[Fact]
	public void RatingPanelIsLocalizedAndEachButtonAnswersOnceThenCloses()
	{
		UIRating rating = UIRating.Rating;
		List<string> pressed = new List<string>();
		rating.onRatePressed = () => pressed.Add("rate");
		rating.onLaterPressed = () => pressed.Add("later");
		rating.Open();
		EngineHost.Wait(0.5f);
		Assert.Equal("Rate it now", rating.labelYes.text);
		Assert.Equal("Remind me later", rating.labelLater.text);
		EngineHost.Press("RatingPanel", "OnRatePressed");
		EngineHost.Press("RatingPanel", "OnLaterPressed");
		EngineHost.Wait(0.5f);
		Assert.Equal(new[] { "rate" }, pressed);
		Assert.Equal(EWindowState.closed, rating.state);

		UniRate.Instance.eventsUntilPrompt = 2;
		UniRate.Instance.LogEvent(true);
		Assert.Equal(EWindowState.closed, rating.state);
		UniRate.Instance.LogEvent(true);
		EngineHost.Wait(0.5f);
		EngineHost.Press("RatingPanel", "OnRatePressed");
		Assert.Single(EngineHost.OpenedUrls);
		Assert.False(UniRate.Instance.ShouldPromptForRating());
	}

	[Fact]
	public void HighScoreTableListsTheScoresInRankOrderWithTheChosenOneHighlighted()
	{
		GlobalConfig.Reset();
		int[] scores = GlobalConfig.Instance.highScores;
		for (int i = 0; i < scores.Length; i++) scores[i] = 9000 - i * 1000;
		UIHighScores table = UIHighScores.HighScores;
		table.SetScoreHighlight(1);
		table.Open();
		EngineHost.Wait(0.5f);
		UIHighScoreWidget[] rows = table.tableParent.GetComponentsInChildren<UIHighScoreWidget>();
		Assert.Equal(scores.Length, rows.Length);
		Assert.Equal(new[] { "1", "2", "3" }, rows.Take(3).Select(r => r.rank.text));
		Assert.Equal("8.000 pts", rows[1].score.text);
		Assert.Equal(new[] { false, true, false }, rows.Take(3).Select(r => r.Highlighted));
		Assert.Equal(-124f, rows[2].transform.localPosition.y);
		bool completed = false;
		table.EventCompleted += () => completed = true;
		EngineHost.Press("HighScorePanel", "OnBackPressed");
		EngineHost.Wait(0.5f);
		Assert.True(completed);
		Assert.Equal(EWindowState.closed, table.state);
	}
}
