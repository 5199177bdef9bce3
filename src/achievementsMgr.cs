/*
 * Loads achievement definitions from the bundled achievements XML resource into the shared
 * achievements list, building one Achievement per element with its conditions and rewards and
 * restoring saved progress. Conditions subscribed at load then drive completion inside
 * Achievement, which calls back here through Complete, fills the display queues and raises the
 * display and completion events. Progress goes to Amazon GameCircle or Google Play Game Services
 * through ReportAchievementProgress, gated by the hasProgress flag that conditions set and
 * reporting clears. LoadAchievements must run before lookups, saves or reports, and running it
 * again disposes the old achievements first.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public static class AchievementsMgr
{
    /// <summary>
    /// Raised by Complete after the progress report has been attempted, with the achievement that
    /// just finished.
    /// </summary>
    public delegate void AchievementDelegate(Achievement achievement);
    public static event AchievementDelegate EventAchievementCompleted;

    /// <summary>
    /// Raised by DisplayReward; only achievements containing a DistanceCondition send their rewards
    /// through it, at the moment the rewards are granted.
    /// </summary>
    public delegate void RewardDelegate(Reward reward);
    public static event RewardDelegate EventDisplayReward;

    /// <summary>
    /// Every achievement parsed from the XML, in file order; rebuilt by LoadAchievements, and
    /// elements whose id was missing or repeated are still added, with a null id.
    /// </summary>
    public static List<Achievement> achievements = new List<Achievement>();

    /// <summary>
    /// Rewards granted by completed achievements that contain a LevelUpCondition, kept for later
    /// display; emptied by LoadAchievements.
    /// </summary>
    public static List<Reward> rewardToDisplay = new List<Reward>();

    /// <summary>
    /// Rewards of completed achievements that contain a LevelCompletedCondition, except level,
    /// world and video unlock rewards, which are granted but not put in this queue.
    /// </summary>
    public static List<Reward> stageRewardToDisplay = new List<Reward>();

    /// <summary>
    /// Reset together with the other display queues at the start of LoadAchievements.
    /// </summary>
    public static List<Custom> customsUnlockToDisplay = new List<Custom>();

    public static List<Level> levelUnlockToDisplay = new List<Level>();

    public static List<World> worldUnlockToDisplay = new List<World>();

    public static List<string> videoToDisplay = new List<string>();

    public static void DisplayReward(Reward reward)
    {
        // With no subscriber the reward is not shown, and the distance path in Achievement puts it
        // in no queue either.
        if (EventDisplayReward != null)EventDisplayReward(reward);
    }

    private static void HandleAchievementReport(bool success)
    {
        if (success)
        {
            Debug.Log("Achievement Report Success");
        }
        else
        {
            Debug.Log("Achievement Report Failed");
        }
    }

    /// <summary>
    /// Achievement calls this after setting _completed and hasProgress, so the unforced report
    /// below goes through and Progress reads 100.
    /// </summary>
    public static void Complete(Achievement achievement)
    {
        ReportAchievementProgress(achievement);
        if (EventAchievementCompleted != null)EventAchievementCompleted(achievement);
    }

    /// <summary>
    /// Unforced report: nothing is sent unless hasProgress is set.
    /// </summary>
    public  static void ReportAchievementProgress(Achievement achievement)
    {
        ReportAchievementProgress(achievement, false, true);
    }

    public static void ReportAchievementProgress(Achievement achievement, bool bForce, bool bAllowGetMetadata)
    {
        // Returns without reporting whenever DeviceInfo.AndroidVersion is 2 or lower, even when
        // bForce is set.
        if (DeviceInfo.AndroidVersion <= 2) return;
        // bForce skips the dirty check so ReportAllAchievementsProgress(true) resends achievements
        // that have not changed.
        if (!achievement.hasProgress && !bForce) return;

        // Only ids starting with "A" are reported, and only while signed in; otherwise hasProgress
        // stays set so a later call can still send the change.
        if (GameCenterMgr.isAuthenticated && achievement.id != null && achievement.id.StartsWith("A"))
        {
            // Cleared before the service call, so repeated unforced reports are skipped until a
            // condition moves progress again; SaveAchievements tests the same flag, so an
            // achievement reported before saving is skipped by that save loop.
            achievement.hasProgress = false;

            if (DeviceInfo.IsAmazon)
            {
                // Amazon receives the Progress percentage, the average of the condition
                // completions, e.g. 75 for two conditions at half and full completion.
                AGSAchievementsClient.UpdateAchievementProgress(achievement.id, (float)achievement.Progress);
            }
            else if (!DeviceInfo.IsAmazon  && !String.IsNullOrEmpty(achievement.gpgs_id))
            {
                // Incremental achievements send a step delta; all others go through
                // unlockAchievement once completed.
                if (achievement.isIncremantal)
                {
                    // Metadata is fetched on first need and cached in achievementsMetadata; an
                    // empty result is fetched again on the next call.
                    if (AchievementsMgr.achievementsMetadata == null || AchievementsMgr.achievementsMetadata.Count == 0)
                    {
                        AchievementsMgr.achievementsMetadata = PlayGameServices.getAllAchievementMetadata();
                    }

                    //increment
                    GPGAchievementMetadata achievementMetadata = AchievementsMgr.achievementsMetadata.Find(am => am.achievementId == achievement.gpgs_id);
                    // When the cached metadata has no entry for gpgs_id, nothing is sent for this
                    // achievement.
                    if (achievementMetadata != null)
                    {
                        // Sends only the gap between local and service steps: StepProgress 7
                        // against 5 completed steps increments by 2; the cached steps then take
                        // the sent total, so repeated reports don't count steps twice.
                        PlayGameServices.incrementAchievement(achievement.gpgs_id, achievement.StepProgress - achievementMetadata.completedSteps);
                        achievementMetadata.completedSteps = achievement.StepProgress;
                    }
                }
                else if (achievement._completed)
                {
                    PlayGameServices.unlockAchievement(achievement.gpgs_id, true);
                }

            }
        }
    }


    /// <summary>
    /// Google Play achievement metadata shared by both report methods; reused while it holds
    /// entries.
    /// </summary>
    static private List<GPGAchievementMetadata> achievementsMetadata;

    public static void ReportAllAchievementsProgress(bool force)
    {
        if (DeviceInfo.AndroidVersion <= 2) return;

        // Fetches metadata once before the loop so each per-achievement report can reuse the
        // cache.
        if (AchievementsMgr.achievementsMetadata == null || AchievementsMgr.achievementsMetadata.Count == 0)
        {
            AchievementsMgr.achievementsMetadata = PlayGameServices.getAllAchievementMetadata();
        }

        foreach (var achievement in achievements)
        {
            // With force false, only achievements whose hasProgress is set are sent.
            ReportAchievementProgress(achievement, force, false);
        }
    }

    /// <summary>
    /// Writes condition progress only for achievements flagged by hasProgress; the flag itself is
    /// left set.
    /// </summary>
    public static void SaveAchievements()
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            if (achievements[i].hasProgress)
            {
                achievements[i].Save();
            }
        }
    }


    /// <summary>
    /// Returns null when no achievement has this id; achievements whose XML id was missing or
    /// repeated keep a null id and cannot be found by that id.
    /// </summary>
    public static Achievement GetAchievementByID(string id)
    {
        return achievements.Find(a => a.id == id);
    }

    /// <summary>
    /// Returns false when the resource is missing or the XML cannot be parsed, and true otherwise,
    /// even when the root is not achievements and the list stays empty. A missing required
    /// attribute or a non-numeric value throws out of this method instead of returning false.
    /// </summary>
    public static bool LoadAchievements()
    {
        levelUnlockToDisplay.Clear();
        worldUnlockToDisplay.Clear();
        stageRewardToDisplay.Clear();
        customsUnlockToDisplay.Clear();
        rewardToDisplay.Clear();
        videoToDisplay.Clear();
        
        // Disposing detaches every old condition from its game event before the list is dropped;
        // without it, discarded achievements would still react to gameplay and write saves.
        foreach (Achievement a in achievements)
        {
            a.Dispose();
        }

        achievements.Clear();
        UnityEngine.Object xmlFile = Resources.Load("xml/achievements");

        if (xmlFile != null)
        {
            TextAsset txt = xmlFile as TextAsset;
            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver stops XmlDocument from fetching external DTDs or entities while
            // parsing.
            xmlDocument.XmlResolver = null;

            try
            {
                xmlDocument.LoadXml(txt.text);
            }
            catch (Exception exc)
            {
                Debug.LogError("achievements : achievements XML file could not be read!");
                Debug.LogError(exc.Message);
                return false;
            }

            // Ids seen so far in this load; the first element with a given id keeps it.
            List<string> IDlist = new List<string>();

            // Any other root name skips parsing but still returns true below.
            if (xmlDocument.DocumentElement.Name == "achievements")
            {
                foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Comment)
                        continue;

                    Achievement a = new Achievement();

                    // Every element needs a type attribute; without it the indexer returns null
                    // and reading Value throws.
                    string type = node.Attributes["type"].Value;


                    // Only the exact lowercase text "true" makes the achievement incremental.
                    if (node.Attributes["incremental"] != null)
                    {
                        a.isIncremantal = node.Attributes["incremental"].Value == "true";
                    }
                    else
                    {
                        a.isIncremantal = false;
                    }

                    if (node.Attributes["gpgs_id"] != null)
                    {
                        a.gpgs_id = node.Attributes["gpgs_id"].Value;
                    }

                    // Each type builds one condition class from value and type-specific
                    // attributes, and RegisterCondition subscribes it to its game event at once;
                    // an unrecognised type registers no condition.
                    if (type == "levelup")
                    {
                        int value = int.Parse(node.Attributes["value"].Value);
                        a.RegisterCondition(new LevelUpCondition(value));
                    }
                    else if (type == "distance")
                    {
                        int value = int.Parse(node.Attributes["value"].Value);
                        a.RegisterCondition(new DistanceCondition(value));
                    }
                    else if (type == "levelcompleted")
                    {
                        a.RegisterCondition(new LevelCompletedCondition(node.Attributes["value"].Value));
                    }
                    else if (type == "medals")
                    {
                        a.RegisterCondition(new MedalsCondition(
                                node.Attributes["worldId"].Value,
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "boostCollect")
                    {
                        a.RegisterCondition(new BoostCollectCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["target"].Value));
                    }
                    else if (type == "enterShop")
                    {
                        a.RegisterCondition(new ShopCondition(
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "distanceCustom")
                    {
                        a.RegisterCondition(new DistanceCustomCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["customID"].Value));
                    }
                    else if (type == "flowerCollect")
                    {
                        a.RegisterCondition(new CollecteCondition(
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "followingVictories")
                    {
                        a.RegisterCondition(new FollowingVictoryCondition(
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "selrorixMenu")
                    {
                        a.RegisterCondition(new SelrorixMenuCondition(
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "fullLevelCompleted")
                    {
                        a.RegisterCondition(new FullLevelCompletedCondition(
                                int.Parse(node.Attributes["value"].Value)));

                    }
                    else if (type == "levelCompletedWithPet")
                    {
                        a.RegisterCondition(new LevelCompletedWithPetCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["petID"].Value));
                    }
                    else if (type == "purchase")
                    {
                        a.RegisterCondition(new PurchaseCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["purchaseID"].Value));
                    }
                    else if (type == "levelCompletedWithHeart")
                    {
                        a.RegisterCondition(new CompleteStageWithHeartCondition(
                            int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "itemUsed")
                    {
                        a.RegisterCondition(new UseItemCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["itemID"].Value));
                    }
                    else if (type == "goodBought")
                    {
                        a.RegisterCondition(new BuyShopGoodCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["goodID"].Value));
                    }
                    else if (type == "goodCategoryBought")
                    {
                        a.RegisterCondition(new BuyShopGoodCategoryCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["goodCategory"].Value));
                    }
                    else if (type == "currencySpent")
                    {
                        // Currency names are matched against ECurrency ignoring case; an unknown
                        // name throws ArgumentException.
                        ECurrency currency = (ECurrency)Enum.Parse(typeof(ECurrency), node.Attributes["currency"].Value, true);
                        a.RegisterCondition(new CurrencySpentCondition(
                                int.Parse(node.Attributes["value"].Value),
                                currency));
                    }
                    else if (type == "missionCompleted")
                    {
                        a.RegisterCondition(new CompletedMissionCondition(
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "kill")
                    {
                        a.RegisterCondition(new KillCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["target"].Value));
                    }
                    else if (type == "boostCollectWithCustom")
                    {
                        a.RegisterCondition(new BoostCollectWithCustomCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["target"].Value,
                                node.Attributes["customID"].Value));
                    }
                    else if(type== "levelCompletedByWorldWithCustom")
                    {
                        a.RegisterCondition(new CompleteStageByWorldWithCustomCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["worldID"].Value,
                                node.Attributes["customID"].Value));
                    }
                    else if(type == "vampire")
                    {
                         a.RegisterCondition(new VampireCondition(
                                int.Parse(node.Attributes["value"].Value)));
                    }
                    else if (type == "distancePetAndCustom")
                    {
                        a.RegisterCondition(new DistancePetAndCustomCondition(
                                int.Parse(node.Attributes["value"].Value),
                                node.Attributes["customID"].Value,
                                node.Attributes["petID"].Value));
                    }
                        

                    // Each non-comment child becomes one reward through Reward.GetRewardFromXml,
                    // in document order, which is also the order OnReward runs on completion.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.NodeType == XmlNodeType.Comment)
                            continue;

                        a.AddReward(Reward.GetRewardFromXml(childNode));

                         
                    }

                    //unique id
                    if (node.Attributes["id"] != null)
                    {
                        string id = node.Attributes["id"].Value;
                        // A repeated id is logged and not assigned, so the achievement is still
                        // added below with a null id.
                        if (!IDlist.Contains(id))
                        {
                            IDlist.Add(id);
                            a.id = id;
                        }
                        else
                        {
                            Debug.LogError("Duplicate id  : " + id);
                        }
                    }
                    else
                    {
                        Debug.LogError("Achievement doesn't have an id");
                    }

                    // Load must follow id assignment because the save keys include the id; it
                    // restores progress, reapplies unlocks of finished level achievements and
                    // disposes them so they stop listening.
                    achievements.Add(a);
                    a.Load();
                }
            }

            return true;
        }

        Debug.LogWarning("Achievements xml File not found");

        return false;
    }

    /// <summary>
    /// Returns true when an achievement that requires completing levelId grants a level or world
    /// unlock whose target is still locked.
    /// </summary>
    public static bool HasNextLockedLevels(string levelId)
    {
        List<Achievement> achievementList = new List<Achievement>();

        foreach (Achievement ac in AchievementsMgr.achievements)
        {
            AchievementCondition condition = ac.GetConditions().Find(c => c is LevelCompletedCondition && (c as LevelCompletedCondition).levelId == levelId);
            if (condition != null)
            {
                achievementList.Add(ac);
            }
        }

        for (int i = 0; i < achievementList.Count; i++)
        {
            // Each unlock target is looked up through LevelsMgr and its Locked flag read; other
            // reward kinds never match.
            Reward reward = achievementList[i].GetRewards().Find(r => (r is LevelUnlockReward && LevelsMgr.GetLevelById((r as LevelUnlockReward).levelId).Locked) ||
                    (r is WorldUnlockReward && LevelsMgr.GetWorldById((r as WorldUnlockReward).worldId).Locked));

            if (reward != null)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Calls OnReward on every level, world and video unlock reward of each achievement with a
    /// LevelCompletedCondition for levelId, without checking whether that achievement or condition
    /// is complete; other reward kinds are not granted here.
    /// </summary>
    public static void GiveLevelReward(string levelId)
    {
        List<Achievement> achievementList = new List<Achievement>();

        foreach (Achievement ac in AchievementsMgr.achievements)
        {
            List<AchievementCondition> conditions = ac.GetConditions().FindAll(c => c is LevelCompletedCondition && (c as LevelCompletedCondition).levelId == levelId);
            if (conditions.Count > 0)
            {
                achievementList.Add(ac);
            }
        }



        foreach (Achievement ac in achievementList)
        {
            List<Reward> rewardUnlockLevelWorld = ac.GetRewards().FindAll(r => r is LevelUnlockReward ||
                    r is WorldUnlockReward || r is VideoUnlockReward);

            rewardUnlockLevelWorld.ForEach(reward =>
            {
                reward.OnReward();
            });
        }
    }
}
