using System.IO;
using UnityEngine;
using Xunit;

// Menu faults seen in use (issue 12), played through the start with MenuJobTests' driving helpers.
public class MenuFaultTests
{
	readonly MenuJobTests m = new MenuJobTests();

	[Fact]
	public void BackAfterClosingTheOptionsQuits()
	{
		m.Start();
		Assert.DoesNotContain("quit", m.Do("tap buttonGear1.png", "key esc"));
		Assert.Contains("quit", m.Do("key esc"));
	}

	[Fact]
	public void AfterTheCreditsTheClosedOptionsStayDeafAndBackQuits()
	{
		m.Start();
		string main = m.Screen("tap buttonGear1.png", "tap i", "key esc");
		Assert.DoesNotContain("audio.png", main);
		m.Do("click 128 563");
		Assert.True(UserPrefs.Boolean["Music"]);
		Assert.Contains("quit", m.Do("key esc"));
	}

	[Fact]
	public void LevelSelectAnswersItsKeysAfterACrowMartVisit()
	{
		m.Start();
		MenuJobTests.Shows(m.Screen("tap start", "tap story", "tap crowmart.png", "tap back.png", "key esc"), "Select Mode");
	}
}
