/// <summary>
/// Places where a cross-promotion interstitial may show; the names are sent to the ad SDK.
/// </summary>
public enum CrossPromoLocation
{
	StartGame,
	EndMission,
	GameOver
}
