/*
 * Checks the sky. It covers the sun manager's day clock, freeze key, sun position and colour ramps
 * for sun, moon, fog and camera background; the sky sun's daily turn and four colour stages; the
 * sky dome following the player, scrolling and cross-fading; and the UniSky targets set at start
 * and by the storm keys. Most tests run some frames and then set a time or rotation directly. They
 * then run one more frame or call the setter and check the result. Colours are compared as printed
 * strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SkyTests
{
	static C_SunManager Sun { get { return C_SunManager.m_Instance; } }

	static void AssertColor(Color expected, Color actual)
	{
		// Compares the RGBA strings, which print three decimals, so float differences below that
		// precision don't fail.
		Assert.Equal(expected.ToString(), actual.ToString());
	}

	/// <summary>
	/// The sun manager's light, fog and camera background; the sky sun is switched off, since it
	/// colours the fog and camera after it.
	/// </summary>
	static void StartWithoutSkySun()
	{
		Scene.Build();
		// Switched off before any frame runs, so from the first frame the sun manager alone sets
		// these colours.
		GameObject.Find("SkySun").active = false;
		Scene.Do("frames:10");
	}

	static void AssertSunColours(Color sun, Color fog)
	{
		AssertColor(sun, Sun.light.color);
		AssertColor(fog, RenderSettings.fogColor);
		AssertColor(fog, C_Camera.m_Instance.camera.backgroundColor);
	}

	[Fact]
	public void TheDayClockRunsFreezesAndPlacesAndColoursTheSun()
	{
		StartWithoutSkySun();

		// Ten frames from the start reach 8.1 o'clock, already past the morning ramp, so the noon
		// colours hold and the sun sits 46125 units from the origin.
		Assert.Equal(8.1f, Sun.TIME, 4);
		Assert.Equal(46125, Vector3.Distance(Vector3.zero, Sun.transform.position), 0);
		AssertSunColours(Sun.m_SunNoonColor, Sun.m_FogNoonColor);
		Assert.Equal(0.005f, RenderSettings.fogDensity);

		// F toggles the freeze: five frames leave the clock unchanged, and a second press lets the
		// next frame advance it.
		Scene.Do("f");
		float frozen = Sun.TIME;
		Scene.Do("frames:5");
		Assert.Equal(frozen, Sun.TIME);
		Scene.Do("f");
		Scene.Do("frames:1");
		Assert.True(Sun.TIME > frozen);

		// One frame from 23.995 passes 24 and wraps to just above 0.
		Sun.TIME = 23.995f;
		Scene.Do("frames:1");
		Assert.InRange(Sun.TIME, 0, 0.01f);
	}

	[Fact]
	public void SunMoonAndFogColoursFollowTheHoursRamps()
	{
		StartWithoutSkySun();
		Color noon = Sun.m_SunNoonColor, dawn = Sun.m_SunDawnDuskColor, midnight = Sun.m_SunMidnightColor;
		Color fogNoon = Sun.m_FogNoonColor, fogDawn = Sun.m_FogDawnDuskColor, fogMidnight = Sun.m_FogMidnightColor;

		// Both moon colours lie half way between its midnight colour and black, one fading out and
		// one fading in.
		Color moonSetting = Color.Lerp(Sun.m_MoonMidnightColor, Color.black, 0.5f), moonRising = Color.Lerp(Color.black, Sun.m_MoonMidnightColor, 0.5f);

		// Each ramp at its middle; the moon changes only in its two. At 2, between the ramps, the
		// colours keep their last value.
		foreach ((float time, Color sun, Color fog, Color moon) in new[]
		{
			(5f, Color.Lerp(midnight, dawn, 0.5f), Color.Lerp(fogMidnight, fogDawn, 0.5f), moonSetting),
			(7f, Color.Lerp(dawn, noon, 0.5f), Color.Lerp(fogDawn, fogNoon, 0.5f), moonSetting),
			(18f, Color.Lerp(noon, dawn, 0.5f), Color.Lerp(fogNoon, fogDawn, 0.5f), moonSetting),
			(21f, Color.Lerp(dawn, midnight, 0.5f), Color.Lerp(fogDawn, fogMidnight, 0.5f), moonRising),
			(2f, Color.Lerp(dawn, midnight, 0.5f), Color.Lerp(fogDawn, fogMidnight, 0.5f), moonRising)
		})
		{
			Sun.TIME = time;
			// SetColor is called directly, so no frame moves the clock away from the time just
			// set.
			Sun.SetColor();
			AssertSunColours(sun, fog);
			AssertColor(moon, Sun.m_pMoonLight.color);
		}
	}

	[Fact]
	public void TheSunIsHighAtNoonAndBelowTheHorizonAtMidnight()
	{
		StartWithoutSkySun();

		// SetPosition takes the hour: at 12 the sun is within 1% of straight up at distance 46125,
		// at 0 straight down, and at 6 near the horizon.
		Sun.SetPosition(12);
		Assert.InRange(Sun.sunPosition.y, 0.99f * 46125, 46126);
		Sun.SetPosition(0);
		Assert.InRange(Sun.sunPosition.y, -46126, -0.99f * 46125);
		Sun.SetPosition(6);
		Assert.InRange(Sun.sunPosition.y, -0.1f * 46125, 0.1f * 46125);
	}

	static void AssertTurned(C_SkySun pSkySun, float degrees)
	{
		// A turn of the given degrees about x gives forward (0, −sin, cos): 3.6 degrees gives y ≈
		// −0.0628 and z ≈ 0.998.
		Vector3 forward = pSkySun.transform.rotation * new Vector3(0, 0, 1);
		Assert.Equal(-Mathf.Sin(degrees * Mathf.Deg2Rad), forward.y, 3);
		Assert.Equal(Mathf.Cos(degrees * Mathf.Deg2Rad), forward.z, 3);
	}

	[Fact]
	public void TheSkySunTurnsOnceADayAndColoursLightCameraAndFog()
	{
		Scene.Build();
		Scene.Do("frames:10");
		C_SkySun pSkySun = GameObject.Find("SkySun").GetComponent<C_SkySun>();

		// Ten frames at 0.001 each give m_Rot 0.01, a 3.6-degree turn. That is 0.01 / 0.25 = 4%
		// into the first stage, dawn to noon.
		Assert.Equal(0.01f, pSkySun.m_Rot, 5);
		AssertColor(Color.Lerp(pSkySun.m_DawnDuskColor, pSkySun.m_NoonColor, 0.04f), pSkySun.light.color);
		AssertColor(pSkySun.light.color, C_Camera.m_Instance.camera.backgroundColor);
		AssertColor(pSkySun.light.color, RenderSettings.fogColor);
		AssertTurned(pSkySun, 3.6f);

		// 0.9995 plus 0.001 passes 1, so m_Rot restarts at exactly 0 with the dawn colour.
		pSkySun.m_Rot = 0.9995f;
		Scene.Do("frames:1");
		Assert.Equal(0, pSkySun.m_Rot);
		AssertColor(pSkySun.m_DawnDuskColor, pSkySun.light.color);
	}

	[Fact]
	public void TheSkySunGoesThroughItsFourStages()
	{
		Scene.Build();
		Scene.Do("frames:1");
		C_SkySun pSkySun = GameObject.Find("SkySun").GetComponent<C_SkySun>();
		Color noon = pSkySun.m_NoonColor, dawn = pSkySun.m_DawnDuskColor, midnight = pSkySun.m_MidnightColor;

		// Each frame adds 0.001, so each stage is seen at its middle.
		foreach ((float rot, Color from, Color to) in new[] { (0.124f, dawn, noon), (0.374f, noon, dawn), (0.624f, dawn, midnight), (0.874f, midnight, dawn) })
		{
			pSkySun.m_Rot = rot;
			Scene.Do("frames:1");
			AssertColor(Color.Lerp(from, to, 0.5f), pSkySun.m_Color);
			// The turn is read after the frame's step, so it uses rot + 0.001: 0.124 gives 0.125,
			// the middle of the first quarter, 45 degrees.
			AssertTurned(pSkySun, (rot + 0.001f) * 360);
		}
	}

	[Fact]
	public void TheSkyDomeFollowsThePlayerCarriesTheCloudsScrollsAndFades()
	{
		Scene.Build();
		Scene.Do("frames:2");
		Scene.Do("player:10,20,30");
		C_SkyDome pDome = GameObject.Find("SkyDome").GetComponent<C_SkyDome>();
		Material[] materials = pDome.renderer.sharedMaterials;

		Assert.Equal(new Vector3(10, 0, 30), pDome.transform.position);
		Assert.Equal(new Vector3(10, 400, 30), GameObject.Find("Cloud Handler").transform.position);
		// The first material's offset is asserted at 3 × 0.001 × 0.1 = 0.0003; at this hour the
		// first material is fully transparent and the second opaque.
		Assert.Equal(3 * 0.001f * 0.1f, materials[0].mainTextureOffset.x, 6);
		Assert.Equal(0, materials[0].GetColor("_Color").a);
		Assert.Equal(1, materials[1].GetColor("_Color").a);

		// A uv of 0.99999 wraps after one frame into the range 0 to 0.001.
		pDome.uv = 0.99999f;
		Scene.Do("frames:1");
		Assert.InRange(pDome.uv, 0, 0.001f);
	}

	[Fact]
	public void TheDomeCrossFadesByTheSunsAlpha()
	{
		Scene.Build();
		// Freezing keeps the clock at 18 through the next frame, so the dome fades by the alpha of
		// the sun colour half way from noon to dawn: 1 − alpha on the first material and alpha on
		// the second.
		Sun.m_Freeze = true;
		Scene.Do("frames:1");
		Sun.TIME = 18;
		Scene.Do("frames:1");
		Material[] materials = GameObject.Find("SkyDome").renderer.sharedMaterials;
		float alpha = Color.Lerp(Sun.m_SunNoonColor, Sun.m_SunDawnDuskColor, 0.5f).a;

		Assert.Equal(1 - alpha, materials[0].GetColor("_Color").a, 5);
		Assert.Equal(alpha, materials[1].GetColor("_Color").a, 5);
	}

	[Fact]
	public void UniSkyStartsAtNineAndStormsAndClearsOnItsKeys()
	{
		Scene.Build();
		Scene.Do("frames:1");
		SortedDictionary<string, string> targets = GameObject.Find("UniSkyAPI").GetComponent<UniSkyAPI>().m_Targets;
		// Reads the nine lerped settings in a fixed order, each as its value or values followed by
		// " over " and the duration.
		string[] Ramps() => new[] { targets["CloudCover"], targets["PrecipitationLevel"], targets["StormCloudCover"], targets["RainLevel"], targets["StormLevel"], targets["SunIntensity"], targets["FogLevel"], targets["AmbientLighting"], targets["DropletLevel"] };

		// Only the cloud object is found after the first frame; the sky and moon objects are not.
		Assert.Null(GameObject.Find("Sky Handler"));
		Assert.Null(GameObject.Find("Moon Entity"));
		Assert.NotNull(GameObject.Find("Cloud Handler"));
		Assert.Equal(("9", "RGBA(0.300, 0.300, 0.500, 0.100)"), (targets["Time"], targets["AmbientLighting"]));

		Scene.Do("2");
		Assert.Equal(
			new[] { "0.5 over 10000", "0.6 over 10000", "-1 over 20000", "100, 0.2 over 20000", "150, 0.4 over 40000", "0.2 over 20000", "0.03 over 100000", "RGBA(0.000, 0.000, 0.000, 0.000) over 20000", "10 over 40000" },
			Ramps());
		SortedDictionary<string, string> storm = new SortedDictionary<string, string>(targets);

		// Key 0 gives the same storm values as key 2 with shorter durations, for example cloud
		// cover over 5000 rather than 10000.
		Scene.Do("0");
		Assert.Equal(
			new[] { "0.5 over 5000", "0.6 over 5000", "-1 over 10000", "100, 0.2 over 10000", "150, 0.4 over 20000", "0.2 over 10000", "0.03 over 20000", "RGBA(0.000, 0.000, 0.000, 0.000) over 5000", "10 over 20000" },
			Ramps());

		// Key 1 clears: rain and storm go to 0, 0, droplets go to 0, and the ambient colour
		// returns to its start value.
		Scene.Do("1");
		Assert.Equal(
			new[] { "-1.8 over 5000", "1.846868 over 5000", "-1 over 5000", "0, 0 over 10000", "0, 0 over 20000", "0.8553157 over 10000", "0.01 over 20000", "RGBA(0.300, 0.300, 0.500, 0.100) over 5000", "0 over 20000" },
			Ramps());

		// The storm targets were copied after key 2, so this checks that calling StartStorm
		// directly sets exactly what that key set.
		C_UniSkyManager.m_Instance.StartStorm();
		Assert.Equal(storm, targets);
	}
}
