/// <summary>
/// Unlocks the video videoId of the world map: it is listed for display.
/// </summary>
public class VideoUnlockReward : Reward
{
	public string videoId;

	public VideoUnlockReward(string videoId)
	{
		this.videoId = videoId;
	}

	public override string description
	{
		get { return Localization.Localize("reward_video"); }
	}

	public override string icon
	{
		get { return "icon_video"; }
	}

	public override void OnReward()
	{
		AchievementsMgr.videoToDisplay.Add(videoId);
	}
}
