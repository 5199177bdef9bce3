/*
 * Checks the result panels against the host clock: the chest's flower count and its open, collect
 * and absorb effects, the rating prompt and its reopening through UniRate, the high-score table,
 * reward and mission widgets, and the queued reward banner. Each test opens a panel, advances time
 * with EngineHost.Wait or Step, presses buttons by object name, and then reads labels, sprite
 * names, active flags and window states. Most assertions therefore rely on how long each tween or
 * delay runs.
 */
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
		// The flower label groups thousands with a dot, so 1200 reads 1.200.
		chest.SetCurrencies(1200, 3);
		Assert.Equal("1.200", chest.flowers.text);
		chest.Open();
		EngineHost.Wait(0.5f);
		// After the half-second opening, the open sprite replaces the closed one and the loop
		// effect runs.
		Assert.True(chest.chestOpen.enabled && !chest.chestClose.enabled);
		Assert.True(chest.fxloop.activeSelf);

		int completed = 0;
		UIChest.voidDelegate onCompleted = () => completed++;
		// The event is static, so the handler is removed further down to keep it from counting in
		// later tests.
		UIChest.EventCollectFlowersCompleted += onCompleted;
		chest.CollectFlowers(100);
		EngineHost.Step(3);
		// This collect comes while the first count-up is still running and merges with it. The
		// event has not fired yet, and the label sits strictly between 1200 and the final 1350
		// (1200 + 100 + 50).
		chest.CollectFlowers(50);
		Assert.Equal(0, completed);
		Assert.InRange(int.Parse(chest.flowers.text.Replace(".", "")), 1201, 1349);
		EngineHost.Wait(1f);
		Assert.Equal("1.350", chest.flowers.text);
		// Both collects end in a single completion.
		Assert.Equal(1, completed);
		UIChest.EventCollectFlowersCompleted -= onCompleted;

		// Two absorbs five frames apart give one absorb effect that hides the loop. The absorb is
		// still shown at 0.4 s and is swapped back for the loop by 0.7 s.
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
		// Both buttons are pressed in the same frame. Only the first answer is recorded, and the
		// panel closes.
		EngineHost.Press("BtnYes", "OnClick");
		EngineHost.Press("BtnLater", "OnClick");
		EngineHost.Wait(0.5f);
		Assert.Equal(new[] { "rate" }, pressed);
		Assert.Equal(EWindowState.closed, rating.state);

		// With two events until the prompt, the first logged event leaves the panel closed and the
		// second opens it. Rating then opens exactly one URL and stops later prompts.
		UniRate.Instance.eventsUntilPrompt = 2;
		UniRate.Instance.LogEvent(true);
		Assert.Equal(EWindowState.closed, rating.state);
		UniRate.Instance.LogEvent(true);
		EngineHost.Wait(0.5f);
		EngineHost.Press("BtnYes", "OnClick");
		Assert.Single(EngineHost.OpenedUrls);
		Assert.False(UniRate.Instance.ShouldPromptForRating());
	}

	[Fact]
	public void HighScoreTableListsTheScoresInRankOrderWithTheChosenOneHighlighted()
	{
		// The reset gives a known score array. The loop fills it with 9000, 8000, 7000 and so on
		// down its length.
		GlobalConfig.Reset();
		int[] scores = GlobalConfig.Instance.highScores;
		for (int i = 0; i < scores.Length; i++) scores[i] = 9000 - i * 1000;
		UIHighScores table = UIHighScores.HighScores;
		// Index 1 is the second row, 8.000 pts, the only one highlighted among the first three.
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
		// Back closes the table and raises EventCompleted.
		EngineHost.Press("HighScorePanel", "OnBackPressed");
		EngineHost.Wait(0.5f);
		Assert.True(completed);
		Assert.Equal(EWindowState.closed, table.state);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		return EngineHost.NewObject(name, parent).AddComponent<T>();
	}

	[Fact]
	public void RewardWidgetShowsTheAmountByExactTypeAndFliesToTheChestAndMissionRowsReuseTheirWidgets()
	{
		// The chest starts at 100 so the flower reward below brings it to 1.600 (100 + 1500).
		UIChest.Chest.SetCurrencies(100, 0);
		UIRewardWidget widget = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/UI/Widget/RewardWidget"))).GetComponent<UIRewardWidget>();
		// The description follows the reward assigned: 2 for two hearts, and 1.500 with the flower
		// icon for 1500 flowers.
		widget.Reward = new ConsumableReward("pet_heart", 2);
		Assert.Equal("2", widget.description.text);
		widget.Reward = new LevelUnlockReward("1_2");
		Assert.Equal("2", widget.description.text);
		widget.Reward = new FlowerReward(1500);
		Assert.Equal("1.500", widget.description.text);
		Assert.Equal("icon_flower", widget.icon.spriteName);
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.opened, widget.state);
		// Closing flies the widget toward the chest's source, within 200 units after 0.4 s. It is
		// destroyed, and its flowers are added to the chest, by 6.4 s.
		widget.Close();
		EngineHost.Wait(0.4f);
		Assert.InRange(Vector3.Distance(widget.transform.position, UIChest.Chest.source.position), 0f, 200f);
		EngineHost.Wait(6f);
		Assert.False(widget);
		Assert.Equal("1.600", UIChest.Chest.flowers.text);

		// The mission row is built by hand with its child label and sprites. Reward widgets go
		// under Rewards, spaced offsetWidget (40) apart.
		GameObject row = EngineHost.NewObject("MissionRow");
		UIMissionWidget mission = row.AddComponent<UIMissionWidget>();
		mission.descr = Child<UILabel>(row, "Descr");
		mission.valid = Child<UISprite>(row, "Valid");
		mission.missionWorldIcon = Child<UISprite>(row, "World");
		mission.missionIcon = Child<UISprite>(row, "Icon");
		mission.newMission = Child<UISprite>(row, "New");
		mission.rewardParent = EngineHost.NewObject("Rewards", row).transform;
		mission.offsetWidget = 40;
		mission.displayProgress = true;
		EngineHost.Activate(row);
		Mission[] missions = MissionsMgr.GetActiveMissions().ToArray();
		Mission twoRewards = EngineHost.Find("MissionsMgr").GetComponents<Mission>().Last();
		// The first active mission shows its progress in the description, the world patch icon, no
		// valid mark and a single reward widget.
		mission.Mission = missions[0];
		EngineHost.Step();
		Assert.Equal("Defeat 10 enemies (0/10)", mission.descr.text);
		Assert.Equal("mission_patch_w1", mission.missionWorldIcon.spriteName);
		Assert.False(mission.valid.enabled);
		UIRewardWidget first = Assert.Single(mission.rewardParent.GetComponentsInChildren<UIRewardWidget>());
		// The valid mark only shows after the mission is assigned again with progress 10 of 10.
		missions[0].Progress = 10;
		mission.Mission = missions[0];
		EngineHost.Step();
		Assert.True(mission.valid.enabled);

		// A two-reward mission reuses the existing widget first and adds a second at x 40. Going
		// back to a one-reward mission keeps only that first widget, now reading 300.
		mission.Mission = twoRewards;
		EngineHost.Step();
		UIRewardWidget[] widgets = mission.rewardParent.GetComponentsInChildren<UIRewardWidget>();
		Assert.Equal(2, widgets.Length);
		Assert.Same(first, widgets[0]);
		Assert.Equal(new Vector3(40, 0, 0), widgets[1].transform.localPosition);
		Assert.Equal("icon_diamond", widgets[1].icon.spriteName);
		mission.Mission = missions[2];
		EngineHost.Step();
		Assert.Same(first, Assert.Single(mission.rewardParent.GetComponentsInChildren<UIRewardWidget>()));
		Assert.Equal("300", first.description.text);
	}

	[Fact]
	public void RewardUpdatePanelShowsEachAnnouncedRewardInTurn()
	{
		UIRewardUpdate panel = UIRewardUpdate.RewardUpdate;
		EngineHost.Step();
		// Two rewards are queued. The panel shows the first, moves to the second after 2.5 s, and
		// is hidden 2.5 s later.
		AchievementsMgr.DisplayReward(new FlowerReward(1000));
		AchievementsMgr.DisplayReward(new DiamondReward(2));
		EngineHost.Step();
		Assert.True(panel.GetComponent<UIPanel>().enabled);
		Assert.Equal("icon_flower", panel.icon.spriteName);
		Assert.Equal("1.000 flowers", panel.descr.text);
		EngineHost.Wait(2.5f);
		Assert.Equal("2 diamonds", panel.descr.text);
		EngineHost.Wait(2.5f);
		Assert.False(panel.GetComponent<UIPanel>().enabled);
	}
}
