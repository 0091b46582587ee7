/*
 * Checks the IxviRo bridge to the Android plugin through the AndroidJavaObject stub. Each call to
 * the plugin is recorded in Calls as a "Name(arg, arg)" string, and is answered from Answers by
 * method name. Plugin callbacks arrive through UnitySendMessage via Scene.Send. The tests fix
 * which plugin method each game event calls and in what argument order, and how answers convert
 * back. They also check that a reply reaches only the latest prompt or get-coins callback, and
 * that listener callbacks fan out in the order the listeners were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class IxviRoTests : Scene
{
	/// <summary>
	/// Records each callback as the listener's name plus the method name that CallerMemberName
	/// fills in. All listeners write to one shared list, so the order across listeners shows.
	/// </summary>
	class Listener : IBXListener
	{
		readonly string name;
		readonly List<string> heard;
		public Listener(string name, List<string> heard) { this.name = name; this.heard = heard; }
		void Hear([CallerMemberName] string callback = "") { heard.Add(name + "." + callback); }
		public void onAdLoadClosed() { Hear(); }
		public void onAdWinClosed() { Hear(); }
		public void onAdLoseClosed() { Hear(); }
		public void onAdExitClosed() { Hear(); }
		public void onAdRewardedClosed() { Hear(); }
		public void onGPGLogin() { Hear(); }
		public void onGPGLogout() { Hear(); }
	}

	[Fact]
	public void ASecondIxviRoDestroysItsGameObject()
	{
		var second = new GameObject("IxviRo");
		second.AddComponent<IxviRo>();
		// The frame is needed because Destroy only takes effect at the end of a Host frame.
		Host.Frame(Step);

		Assert.True(second == null);
		Assert.Same(ixviRo, IxviRo.GetInstance());
	}

	[Fact]
	public void GameEventsReachThePluginUnderItsNamesAndArgumentOrder()
	{
		AndroidJavaObject.Answers["GetStringProperty"] = "https://store/app";
		ixviRo.OnLose();
		ixviRo.OnEndTurn();
		ixviRo.OnExitGame();
		ixviRo.GPGReportScore(42, "board");
		ixviRo.OnPurchaseCompleted();
		ixviRo.OnShare("subject", "message");

		var calls = AndroidJavaObject.Calls;
		// OnLose becomes OnDie(1, 1), OnEndTurn becomes OnCustomEvent() and OnExitGame becomes
		// OnapplicationExit(). The score goes after the board name, and a completed purchase turns
		// ads off.
		Assert.Equal(new[] { "OnDie(1, 1)", "OnCustomEvent()", "OnapplicationExit()", "SubmitScore(board, 42)", "SetAdsEnabled(False)" }, calls.Take(5));
		// Only the prefix is checked. Share then gets the answer of GetStringProperty as its third
		// argument.
		Assert.StartsWith("GetStringProperty(market_url, ", calls[5]);
		Assert.Equal("Share(subject, message, https://store/app)", calls[6]);
	}

	[Fact]
	public void ThePluginsAnswersComeBack()
	{
		AndroidJavaObject.Answers["IsBannerShowing"] = true;
		AndroidJavaObject.Answers["GetIntProperty"] = 7;
		AndroidJavaObject.Answers["getBXvalues"] = "Jugar";
		AndroidJavaObject.Answers["GetDailyRewardId"] = "day3";
		AndroidJavaObject.Answers["GetDailyRewardValue"] = 50;
		AndroidJavaObject.Answers["GetAdReward"] = 20;

		Assert.True(ixviRo.IsBannerShowing());
		Assert.Equal(7, ixviRo.GetIntProperty("lives", 3));
		Assert.Equal("Jugar", ixviRo.GetLanguageValue("play"));
		Assert.Equal("day3", ixviRo.GetDailyRewardId());
		Assert.Equal(50, ixviRo.GetDailyRewardValue());
		Assert.Equal(20, ixviRo.GetAdReward());
		Assert.Contains("GetIntProperty(lives, 3)", AndroidJavaObject.Calls);
		// GetLanguageValue passes "-" as the second argument to getBXvalues.
		Assert.Contains("getBXvalues(play, -)", AndroidJavaObject.Calls);
	}

	[Fact]
	public void SetApplicationLanguageStoresItLowercasedAndHandsThePluginTheText()
	{
		ixviRo.SetApplicationLanguage("ES");

		Assert.Equal("es", PlayerPrefs.GetString("defaultLanguage", ""));
		// Only the stored value is lowercased; the plugin gets the text as it was given.
		Assert.Equal("Setapplicationlanguage(ES)", AndroidJavaObject.Calls.Single());
	}

	[Fact]
	public void ThePluginsReplyReachesTheLatestPromptAndGetCoinsCallback()
	{
		bool? first = null, second = null, coins = null;
		ixviRo.Prompt("title", "message", reply => first = reply);
		ixviRo.Prompt("title", "message", reply => second = reply);
		ixviRo.GetCoinsPressed(reply => coins = reply);

		Assert.Equal("ShowMsgWithCB(title, message, IxviRo, OnPromptResult)", AndroidJavaObject.Calls[0]);
		Assert.Equal("ShowGetCoinsAd()", AndroidJavaObject.Calls[2]);
		// The reply strings are parsed as booleans without regard to case, so "False" works, while
		// "yes" throws FormatException.
		Send("OnPromptResult", "true");
		Send("OnGetCoinsAdClosed", "False");
		// The second Prompt replaced the first callback, so the first callback never hears the
		// reply.
		Assert.Null(first);
		Assert.True(second);
		Assert.False(coins);
		Assert.Throws<FormatException>(() => Send("OnPromptResult", "yes"));
	}

	[Fact]
	public void ThePluginsCallbacksReachEveryListenerInOrder()
	{
		var heard = new List<string>();
		Listener a = new Listener("a", heard), b = new Listener("b", heard);
		ixviRo.AddListener(a);
		ixviRo.AddListener(b);
		foreach (var callback in new[] { "onAdLoadClosedResult", "onAdWinClosedResult", "onAdLoseClosedResult", "onAdExitClosedResult", "onAdRewardedClosedResult", "onGPGLogin", "onGPGLogout" })
			Send(callback);
		Assert.Equal(new[] { "a.onAdLoadClosed", "b.onAdLoadClosed", "a.onAdWinClosed", "b.onAdWinClosed", "a.onAdLoseClosed", "b.onAdLoseClosed",
			"a.onAdExitClosed", "b.onAdExitClosed", "a.onAdRewardedClosed", "b.onAdRewardedClosed", "a.onGPGLogin", "b.onGPGLogin", "a.onGPGLogout", "b.onGPGLogout" }, heard);

		heard.Clear();
		// Adding a again keeps both of its entries, so the next send reaches a, b, a.
		// RemoveListener then drops one entry, leaving b, a. After RemoveAllListener, nothing
		// hears. These are the five expected entries in turn.
		ixviRo.AddListener(a);
		Send("onAdWinClosedResult");
		ixviRo.RemoveListener(a);
		Send("onAdWinClosedResult");
		ixviRo.RemoveAllListener();
		Send("onAdWinClosedResult");
		Assert.Equal(new[] { "a.onAdWinClosed", "b.onAdWinClosed", "a.onAdWinClosed", "b.onAdWinClosed", "a.onAdWinClosed" }, heard);
	}
}
