/*
 * Tests the offer pop-ups: building a PopUp from a dictionary, the tools that pick and reward
 * offers, the native dialog callback, offer loading, and the pay scene. On Android the host reads
 * dialog answers from Console input, so StartAndroid queues those answers before starting. Private
 * fields and methods are reached through reflection to backdate timers, set screens and call
 * Process directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class OfferTests : HostTest
{
	/// <summary>
	/// Credit and timer are passed as long values, while PopUp exposes them as the ints 2 and 60;
	/// the credit can be replaced to test a bad type.
	/// </summary>
	static Dictionary<string, object> Offer(string link, object credit = null) => new Dictionary<string, object>
	{
		["title"] = "Title", ["description"] = "Text", ["credit"] = credit ?? 2L, ["link_button_text"] = "Visit",
		["close_button_text"] = "Close", ["button_link"] = link, ["timer"] = 60L, ["screen"] = "moreHINTS"
	};

	/// <summary>
	/// Starts on Android and answers the offer dialogs with the given lines.
	/// </summary>
	void StartAndroid(string answers)
	{
		// Each line answers one dialog, in order.
		Console.SetIn(new StringReader(answers));
		Start("0", RuntimePlatform.Android);
		Do("wait 1");
	}

	static void LeftMinutesAgo<T>()
	{
		// Moves the tool's private startTime back 61 seconds, so the next resume counts as a
		// return after more than a minute.
		typeof(PopUpToolBase).GetField("startTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Engine.Live().OfType<T>().Single(), DateTime.Now.AddSeconds(-61));
	}

	[Fact]
	public void RemoveAdsRewardsOnlyAYesAndAReturnAfterAMinute()
	{
		// The answers are 2, 1, 1. The first click is refused. The second is accepted but resumed
		// at once, so ads stay on. Only the third, backdated past a minute, turns ads off.
		StartAndroid("2\n1\n1\n");
		Click("Remove Ads");
		Do("resume");
		Click("Remove Ads");
		Do("resume");
		Assert.True(RemoveAdsTool.ShouldShowAds());
		Click("Remove Ads");
		LeftMinutesAgo<RemoveAdsTool>();
		Do("resume");
		Assert.False(RemoveAdsTool.ShouldShowAds());
		Assert.DoesNotContain("Remove Ads", screen);
		// The used offer's link is stored as a PlayerPrefs key, which marks the offer as taken.
		Assert.True(PlayerPrefs.HasKey("https://example.com/remove-ads"));
	}

	[Fact]
	public void MoreHintsAddsTheCreditOnceThenHasNoPopUps()
	{
		StartAndroid("1\n");
		Click("New Game");
		Click("More Hints");
		LeftMinutesAgo<MoreHintsTool>();
		Do("resume");
		Assert.Equal(8, Hints.GetHints());
		// Captures console output around the second click: with the only offer used, the tool logs
		// "No pop ups" and opens no dialog.
		var log = new StringWriter();
		var output = Console.Out;
		Console.SetOut(log);
		Click("More Hints");
		Console.SetOut(output);
		Assert.Contains("No pop ups", log.ToString());
		Assert.DoesNotContain("[Dialog]", log.ToString());
	}

	[Fact]
	public void PopUpReadsEveryKeyAndThrowsOnAMissingKeyOrAWrongCredit()
	{
		var popup = new PopUp(Offer("link"));
		Assert.Equal(new object[] { "Title", "Text", 2, "Visit", "Close", "link", 60, "moreHINTS" },
			new object[] { popup.title, popup.description, popup.credit, popup.linkButton, popup.closeButton, popup.link, popup.timer, popup.screen });
		var missing = Offer("link");
		missing.Remove("timer");
		// A missing key fails with some exception; a non-numeric credit fails with
		// FormatException.
		Assert.ThrowsAny<Exception>(() => new PopUp(missing));
		Assert.Throws<FormatException>(() => new PopUp(Offer("link", "two")));
	}

	[Fact]
	public void ToolsTakeTheirScreensOffersAndSkipUsedOnes()
	{
		var go = new GameObject("Tool");
		// The screen field is set while the object is inactive, so it is already in place when the
		// component becomes enabled.
		go.SetActive(false);
		var tool = go.AddComponent<MoreHintsTool>();
		typeof(PopUpToolBase).GetField("screen", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tool, PopUpScreen.MoreHints);
		go.SetActive(true);
		var other = new PopUp(Offer("other"));
		other.screen = "RemoveAds";
		// The offer for another screen is ignored, and an offer whose link exists as a PlayerPrefs
		// key counts as used, so each SetString moves the tool to the next offer and finally to
		// null.
		PopUpTool.OnPopUpsLoaded(new List<PopUp> { other, new PopUp(Offer("first")), new PopUp(Offer("second")) });
		Assert.Equal("first", tool.GetActivePopUp().link);
		PlayerPrefs.SetString("first", "first");
		Assert.Equal("second", tool.GetActivePopUp().link);
		PlayerPrefs.SetString("second", "second");
		Assert.Null(tool.GetActivePopUp());
	}

	[Fact]
	public void RemoveAdsOnlyExtendsTheAdFreeTime()
	{
		var tool = new GameObject("Tool").AddComponent<RemoveAdsTool>();
		var process = typeof(RemoveAdsTool).GetMethod("Process", BindingFlags.NonPublic | BindingFlags.Instance);
		process.Invoke(tool, new object[] { new PopUp(Offer("a")) });
		// A credit of 2 gives about two hours without ads, with five seconds allowed for elapsed
		// time.
		Assert.InRange(RemoveAdsTool.DelayToShowAds(), 2 * 3600 - 5, 2 * 3600);
		process.Invoke(tool, new object[] { new PopUp(Offer("b", 10L)) });
		var tenHours = RemoveAdsTool.DelayToShowAds();
		// A later credit of 1 does not shorten the ten hours already granted.
		process.Invoke(tool, new object[] { new PopUp(Offer("c", 1L)) });
		Assert.Equal(tenHours, RemoveAdsTool.DelayToShowAds(), 0.5);
	}

	[Fact]
	public void AlertViewClickedRunsOnSuccessOnceForTheLinkButton()
	{
		var popup = new GameObject("PopUp").AddComponent<NativePopUp>();
		var runs = 0;
		popup.onSuccess = () => runs++;
		// Index "0" is the close button and does nothing; "1" runs onSuccess, but only once even
		// when it arrives twice.
		popup.SendMessage("AlertViewClicked", "0");
		Assert.Equal(0, runs);
		popup.SendMessage("AlertViewClicked", "1");
		popup.SendMessage("AlertViewClicked", "1");
		Assert.Equal(1, runs);
	}

	[Fact]
	public void AnUnreadableBaseUrlStillRaisesOnPopUpsLoaded()
	{
		List<PopUp> loaded = null;
		PopUpTool.OnPopUpsLoaded += popups => loaded = popups;
		var go = new GameObject("Tool");
		go.SetActive(false);
		// A file URL that does not exist makes the load fail, yet the event still fires with an
		// empty list.
		typeof(PopUpTool).GetField("baseUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(go.AddComponent<PopUpTool>(), "file:///no/such/offers.json");
		go.SetActive(true);
		Engine.Wait(1);
		Assert.Empty(loaded);
	}

	[Fact]
	public void PayHandsTheTypedProductOnAndShowsItUnpaid()
	{
		Start("Pay");
		Do("type coins");
		Do("press Call Pay");
		// The typed product is passed through and reported with quantity 1 and status unpaid.
		Assert.EndsWith("<Call Pay>\nResult: {\"product\":\"coins\",\"action\":\"purchaseitem\",\"quantity\":1,\"status\":\"unpaid\"}", screen);
	}
}
