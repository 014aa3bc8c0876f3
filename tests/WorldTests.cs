/*
 * Tests the world helpers that run without the shop: the season check against today or an override
 * date, the dog shadow, the snowglobe, the GUI scaling that fits a 1024 x 768 layout to the
 * screen, and the locale texts. The season and scaling cases pass worked inputs and assert the
 * exact results.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	/// <summary>
	/// Builds a manager with a fixed override date, lets one frame apply it, and asks for a season
	/// that may differ from the configured one.
	/// </summary>
	private static bool SeasonActive (Season _configured, int _year, int _month, int _day, Season _asked)
	{
		SeasonManager manager = new GameObject("SeasonManager").AddComponent<SeasonManager>();
		manager.season = _configured;
		manager.useOverrideDate = true;
		manager.overrideDate = new GameTime(new DateTime(_year, _month, _day));
		Host.Frame();
		return SeasonManager.IsSeasonActive(_asked);
	}

	[Fact]
	public void SeasonUsesTodayOrTheOverrideDate ()
	{
		Program.BuildScene();
		Host.Frame();
		Assert.Equal(DateTime.Now.Day, SeasonManager.actDate.day);
		Assert.True(SeasonManager.IsSeasonActive(Season.christmas));

		DateTime yesterday = DateTime.Now.AddDays(-1);
		// An override date outside the season makes it inactive; UpdateDate returns to today's
		// date.
		Assert.False(SeasonActive(Season.christmas, 2013, 11, yesterday.Day, Season.christmas));
		SeasonManager.UpdateDate();
		Assert.Equal(DateTime.Now.Year, SeasonManager.actDate.year);
		Assert.True(SeasonManager.IsSeasonActive(Season.christmas));
	}

	[Fact]
	public void SeasonRules ()
	{
		// A season other than the configured one is never active, even inside its range.
		Assert.False(SeasonActive(Season.christmas, 2013, 12, 24, Season.easter));
		Assert.False(SeasonActive(Season.christmas, 2013, 11, 30, Season.christmas));
		Assert.True(SeasonActive(Season.christmas, 2013, 12, 1, Season.christmas));
		// The Christmas range runs across the turn of the year.
		Assert.True(SeasonActive(Season.christmas, 2014, 1, 15, Season.christmas));

		// Each pair checks one side of a boundary; the last case expects a January date to still
		// count for Easter.
		Assert.False(SeasonActive(Season.easter, 2013, 3, 30, Season.easter));
		Assert.False(SeasonActive(Season.easter, 2013, 4, 18, Season.easter));
		Assert.True(SeasonActive(Season.easter, 2013, 4, 19, Season.easter));
		Assert.True(SeasonActive(Season.easter, 2013, 5, 2, Season.easter));
		Assert.False(SeasonActive(Season.easter, 2012, 6, 1, Season.easter));
		Assert.True(SeasonActive(Season.easter, 2014, 1, 1, Season.easter));
	}

	[Fact]
	public void ShadowTogglesTheProjectorLayerAndFollowsTheDog ()
	{
		Program.BuildScene();
		Transform dog = GameObject.Find("dog").transform;
		dog.rotation = new Quaternion(0f, 0.7071f, 0f, 0.7071f);
		GameObject.Find("dog_back").transform.position = new Vector3(2f, 0f, 3f);
		Host.Frame();

		Transform shadow = GameObject.Find("dog_shadow").transform;
		// The projector must ignore only layer 10.
		Assert.Equal(1 << 10, GameObject.Find("projector").GetComponent<Projector>().ignoreLayers);
		// The shadow takes the position of dog_back and the rotation of the dog.
		Assert.Equal(new Vector3(2f, 0f, 3f), shadow.position);
		Assert.Equal(dog.rotation, shadow.rotation);
	}

	[Fact]
	public void SnowglobeSnowsAtTheStartAndWhenShaken ()
	{
		Program.BuildScene();
		GameObject second = new GameObject("Snowglobe");
		second.AddComponent<ParticleSystem>();
		second.AddComponent<Snowglobe>();
		Host.Frame();

		GameObject globe = GameObject.Find("Snowglobe");
		ParticleSystem snow = globe.GetComponent<ParticleSystem>();
		// Only one snowglobe survives; the second loses its component.
		Assert.Null(second.GetComponent<Snowglobe>());
		Assert.Same(CamControl.instance.transform, globe.transform.parent);
		Assert.Equal(new Vector3(0f, 0f, 5f), globe.transform.localPosition);
		Assert.True(snow.enableEmission);

		Host.Run(15f);
		Assert.False(snow.enableEmission);

		// Acceleration alternating between 0 and 1 on x over ten frames counts as a shake.
		for (int i = 0; i < 10; i++)
		{
			Input.acceleration = new Vector3(i % 2, 0f, 0f);
			Host.Frame();
		}
		Assert.True(snow.enableEmission);
		Assert.InRange(snow.emissionRate, 49f, 50f);
		// Two analytics events: the opening snowfall and the shake.
		Assert.Equal(2, Logged("Analytics: SnowGlobe"));

		Host.Run(5f);
		Assert.False(snow.enableEmission);
		Input.keys.Add(KeyCode.Space);
		Host.Frame();
		Assert.True(snow.enableEmission);
	}

	[Fact]
	public void GuiScalingFitsThe1024x768LayoutIntoTheScreen ()
	{
		// On 1536 x 2048 the factor is 2, so the 1024 x 768 layout fills 2048 x 1536 with the
		// larger side as width.
		Screen.width = 1536;
		Screen.height = 2048;
		new GameObject("GuiScaling").AddComponent<GuiScaling>();
		GameObject second = new GameObject("GuiScaling2");
		second.AddComponent<GuiScaling>();
		Host.Frame();

		Assert.Null(second.GetComponent<GuiScaling>());
		Assert.Equal(2f, GuiScaling.factor);
		Assert.Equal(1024f, GuiScaling.scaledWidth);
		Assert.Equal(768f, GuiScaling.scaledHeight);
		GuiScaling.SetScaling(true);
		Assert.Equal(2f, GUI.matrix.m00);
		GuiScaling.SetScaling(false);
		Assert.Equal(1f, GUI.matrix.m00);

		Rect rect = new Rect(100f, 100f, 200f, 200f);
		// The finger's y is counted from the bottom of the 1536 high screen; scaled, the rect
		// covers 200 to 600, so x 300 is in and x 100 is out.
		Assert.True(GuiScaling.IsFingerInScaledRect(new Vector2(300f, 1536f - 300f), rect));
		Assert.False(GuiScaling.IsFingerInScaledRect(new Vector2(100f, 1536f - 300f), rect));
		// A 200 x 100 rect at the origin is centred: (1024 - 200) / 2 = 412 and (768 - 100) / 2 =
		// 334.
		Assert.Equal(new Rect(412f, 334f, 200f, 100f), GuiScaling.CreateRectScaled(0f, 0f, 200f, 100f));
		// A zero size gives the whole layout.
		Assert.Equal(new Rect(0f, 0f, 1024f, 768f), GuiScaling.CreateRectScaled(0f, 0f, 0f, 0f));
	}

	[Fact]
	public void LocaPicksTheLocaleAndFindsItsTexts ()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
		try
		{
			// The UI culture is read while the scene is built and restored afterwards so no later
			// test sees it.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
			Program.BuildScene();
		}
		finally
		{
			Thread.CurrentThread.CurrentUICulture = culture;
		}
		Assert.Equal("cn", LocaManager.GetLocale());
		Assert.Equal("小马", LocaManager.GetString("title_pony"));

		// Both calls are expected to fall back to de.
		LocaManager.SetLocale("lb");
		Assert.Equal("de", LocaManager.GetLocale());
		LocaManager.SetLocale("fr");
		Assert.Equal("de", LocaManager.GetLocale());

		Assert.Equal("Ein Pony für den Park.\nEs liebt Karotten.", LocaManager.GetString("Default.desc_pony"));
		// Keys without a prefix get Default.; unknown keys return a marked key and the empty key
		// returns ERROR.
		Assert.Equal("UNKNOWN_LOCA_Default.unicorn", LocaManager.GetString("unicorn"));
		Assert.Equal("ERROR", LocaManager.GetString(string.Empty));
		Assert.True(LocaManager.Exists("title_goat"));
		Assert.False(LocaManager.Exists("unicorn"));
	}
}
