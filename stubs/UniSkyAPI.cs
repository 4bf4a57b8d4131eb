// Stand-in for UniSkyAPI, the third-party sky asset. It draws nothing: it makes the sky's objects
// that the scripts look up by name, and keeps the target and duration of each call.
using System.Collections.Generic;
using UnityEngine;

public class UniSkyAPI : MonoBehaviour
{
	/// <summary>
	/// Each setting's target value(s), and " over " its duration where it has one.
	/// </summary>
	public SortedDictionary<string, string> m_Targets = new SortedDictionary<string, string>();

	void Keep(string setting, string duration, params object[] values)
	{
		m_Targets[setting] = string.Join(", ", values) + duration;
	}

	void Lerp(string setting, float milliseconds, params object[] values)
	{
		Keep(setting, " over " + milliseconds, values);
	}

	public void InstantiateUniSky()
	{
		new GameObject("Sky Handler");
		new GameObject("Moon Entity");
		new GameObject("Cloud Handler").transform.position = new Vector3(0, 400, 0);
	}

	public void SetTime(float time) { Keep("Time", "", time); }
	public void SetAmbientLighting(Color color) { Keep("AmbientLighting", "", color); }
	public void SetStormCenter(Vector3 center) { Keep("StormCenter", "", center); }
	public void SetSunShadows(LightShadows shadows) { Keep("SunShadows", "", shadows); }
	public void LerpCloudCover(float cover, float milliseconds) { Lerp("CloudCover", milliseconds, cover); }
	public void LerpPrecipitationLevel(float level, float milliseconds) { Lerp("PrecipitationLevel", milliseconds, level); }
	public void LerpStormCloudCover(float cover, float milliseconds) { Lerp("StormCloudCover", milliseconds, cover); }
	public void LerpRainLevel(float level, float speed, float milliseconds) { Lerp("RainLevel", milliseconds, level, speed); }
	public void LerpStormLevel(float level, float speed, float milliseconds) { Lerp("StormLevel", milliseconds, level, speed); }
	public void LerpSunIntensity(float intensity, float milliseconds) { Lerp("SunIntensity", milliseconds, intensity); }
	public void LerpFogLevel(float level, float milliseconds) { Lerp("FogLevel", milliseconds, level); }
	public void LerpAmbientLighting(Color color, float milliseconds) { Lerp("AmbientLighting", milliseconds, color); }
	public void LerpDropletLevel(float level, float milliseconds) { Lerp("DropletLevel", milliseconds, level); }

	/// <summary>
	/// Drops the droplets: the droplet level is 0 until the next LerpDropletLevel.
	/// </summary>
	public void ClearDropletBuffer() { Keep("DropletLevel", "", 0); }
}
