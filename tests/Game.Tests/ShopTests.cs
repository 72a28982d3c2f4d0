/*
 * Calls PurchaseUtil directly against a fresh run's GameProgress with a set orb count, covering
 * prices, refusal, failed real-money purchases, prerequisites, items no longer sold and groups
 * where one item switches off the rest.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Starts a run on an empty folder and sets the orb count before any purchase.
	/// </summary>
	static GameProgress Fresh(int orbs)
	{
		new Runner("--data", LaunchTests.NewData());
		GameProgress.instance.orbsCollected = orbs;
		return GameProgress.instance;
	}

	/// <summary>
	/// Returns whether the success callback ran, and asserts the finished callback ran before
	/// MakePurchase returned.
	/// </summary>
	static bool Buy(string id)
	{
		bool paid = false, done = false;
		PurchaseUtil.MakePurchase(id, () => paid = true, true, () => done = true);
		Assert.True(done);
		return paid;
	}

	[Fact]
	public void OrbPurchaseTakesTheOrbsAndIsSaved()
	{
		GameProgress p = Fresh(2500);
		Assert.True(Buy("ExtraHeart"));
		Assert.Equal(500, p.orbsCollected);
		Assert.True(p.IsPurchaseActive("ExtraHeart"));
		Assert.Contains("name=\"ExtraHeart\" active=\"True\"", File.ReadAllText(GameProgress.LocalPath));
	}

	[Fact]
	public void OrbPurchaseIsRefusedWithTooFewOrbs()
	{
		GameProgress p = Fresh(1999);
		Assert.False(Buy("ExtraHeart"));
		Assert.Equal(1999, p.orbsCollected);
		Assert.False(p.IsPurchaseStored("ExtraHeart"));
	}

	[Fact]
	public void RealMoneyPurchaseStaysUnpaid()
	{
		GameProgress p = Fresh(0);
		PurchaseUtil.showErrors = true;
		bool granted = false;
		PurchaseUtil.RealMoneyItemPurchased += id => granted = true;
		PurchaseUtil.PurchaseRealMoneyItem("Tome");
		Assert.False(granted);
		Assert.False(PurchaseUtil.InProgress);
		Assert.False(p.IsPurchaseStored("Tome"));
		Assert.True(UserDialog.IsOpen);
		Assert.Equal("Purchase Failed", UserDialog.Title);
	}

	[Fact]
	public void PrerequisiteMustBeOwnedFirst()
	{
		// DragonBaby is refused until HelperBaby is owned; the two together take 5000 down to 500.
		GameProgress p = Fresh(5000);
		Assert.False(Buy("DragonBaby"));
		Assert.Equal(5000, p.orbsCollected);
		Assert.True(Buy("HelperBaby"));
		Assert.True(Buy("DragonBaby"));
		Assert.Equal(500, p.orbsCollected);
	}

	[Fact]
	public void ObsoletedItemIsNoLongerSold()
	{
		GameProgress p = Fresh(5000);
		Assert.True(Buy("TempHeart"));
		// Removing the used purchase lets ExtraHeart be bought, after which TempHeart is no longer
		// sold.
		p.RemovePurchase("TempHeart");  // used up by a level, as PlatformLevel.CheckForPurchases does
		Assert.True(Buy("ExtraHeart"));
		Assert.False(Buy("TempHeart"));
		// 5000 less 100 for TempHeart and 2000 for ExtraHeart leaves 2900.
		Assert.Equal(2900, p.orbsCollected);
	}

	[Fact]
	public void ToggleSwitchesOffTheRestOfTheGroup()
	{
		GameProgress p = Fresh(1000);
		Assert.True(Buy("MenuSkin1"));
		Assert.True(Buy("MenuSkin2"));
		// Buying the second skin switched the first one off.
		Assert.False(p.IsPurchaseActive("MenuSkin1"));
		PurchaseUtil.TogglePurchase("MenuSkin1");
		Assert.True(p.IsPurchaseActive("MenuSkin1"));
		Assert.False(p.IsPurchaseActive("MenuSkin2"));
		// Toggling the active skin turns it off, but both stay owned.
		PurchaseUtil.TogglePurchase("MenuSkin1");
		Assert.False(p.IsPurchaseActive("MenuSkin1"));
		Assert.True(p.IsPurchaseStored("MenuSkin1") && p.IsPurchaseStored("MenuSkin2"));
	}
}
