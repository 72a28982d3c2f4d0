using UnityEngine;
using Xunit;

public class ProgressTests
{
	[Fact]
	public void SavedProgressIsReadBackOnTheNextStart()
	{
		string data = LaunchTests.NewData();
		new Runner("--data", data);
		GameProgress p = GameProgress.instance;
		string last = LevelMetadatas.Instance.levels[LevelMetadatas.Instance.levels.Length - 1].name;
		p.orbsCollected = 4321;
		p["1-1"].completed = true;
		p["1-1"].detail.SecondPoint = true;
		p["F-1"].detail.ThirdPoint = true;
		p["S-1"].detail.FirstPoint = true;
		p[last].completed = true;
		p.AddPurchase("MenuSkin1");
		p.AddPurchase("HelperBaby", false);
		p.Save();

		new Runner("--data", data);
		GameProgress q = GameProgress.instance;
		Assert.NotSame(p, q);
		Assert.Equal(4321, q.orbsCollected);
		Assert.True(q["1-1"].completed);
		Assert.False(q["1-2"].completed);
		Assert.True(q[last].completed);
		PlatformProgress platform = Assert.IsType<PlatformProgress>(q["1-1"].detail);
		Assert.True(platform.animalCollected && !platform.allOrbsCollected);
		Assert.True(Assert.IsType<FallingProgress>(q["F-1"].detail).threeStars);
		Assert.True(Assert.IsType<SpaceProgress>(q["S-1"].detail).oneStar);
		Assert.True(q.IsPurchaseActive("MenuSkin1"));
		Assert.True(q.IsPurchaseStored("HelperBaby") && !q.IsPurchaseActive("HelperBaby"));
		Assert.False(q.IsPurchaseStored("DragonBaby"));
	}
}
