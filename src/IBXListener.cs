/// <summary>
/// Implemented by the game and handed to IxviRo.AddListener; IxviRo forwards the plugin's ad and
/// Google Play Games callbacks to every listener.
/// </summary>
public interface IBXListener {

	void onAdLoadClosed();
	void onAdWinClosed();
	void onAdLoseClosed();
	void onAdExitClosed();
	void onAdRewardedClosed();
	void onGPGLogin();
	void onGPGLogout();
}
