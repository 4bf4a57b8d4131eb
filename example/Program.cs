// The start: builds the game's one scene as the inspector would hold it, from blank placeholders,
// runs the frame loop on the engine stand-in, does the actions of its command line and prints
// what the engine would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Seconds of game time per frame; every action runs its frames with this step, so frames:10
	/// advances one second.
	/// </summary>
	public const float m_DeltaTime = 0.1f;

	/// <summary>
	/// Each three entries of triangles index one triangle into vertices.
	/// </summary>
	static Mesh MakeMesh(Vector3[] vertices, Vector3[] normals, int[] triangles)
	{
		Mesh pMesh = new Mesh();
		pMesh.vertices = vertices;
		pMesh.normals = normals;
		pMesh.triangles = triangles;
		return pMesh;
	}

	/// <summary>
	/// A unit block standing on y 0.
	/// </summary>
	static Mesh BlockMesh()
	{
		Vector3[] corners = new Vector3[8];
		Vector3[] normals = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			// Bit 0 of i picks x, bit 1 picks y and bit 2 picks z. Corner 5 (binary 101) is
			// therefore (0.5, 0, 0.5), and the block spans -0.5 to 0.5 in x and z and 0 to 1 in y.
			corners[i] = new Vector3((i & 1) - 0.5f, (i >> 1) & 1, ((i >> 2) & 1) - 0.5f);
			// Each normal points from the block's centre out through its corner, so corner 7 gets
			// (0.5, 0.5, 0.5) normalized, about 0.577 on each axis; no face gets a flat normal.
			normals[i] = (corners[i] - new Vector3(0, 0.5f, 0)).normalized;
		}
		// Twelve triangles, two for each of the six faces; 0, 2, 1 and 1, 2, 3 use the four
		// corners with z at -0.5.
		int[] triangles = { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		return MakeMesh(corners, normals, triangles);
	}

	static GameObject Prefab(string name, Mesh pMesh)
	{
		// The prefab stays out of the scene, so the components added below neither wake nor run
		// until Instantiate clones it. A null mesh leaves it with no MeshFilter or MeshRenderer.
		GameObject pPrefab = Engine.Prefab(name);
		if (pMesh != null)
		{
			pPrefab.AddComponent<MeshFilter>().sharedMesh = pMesh;
			pPrefab.AddComponent<MeshRenderer>();
		}
		return pPrefab;
	}

	static GameObject SceneryPrefab(string name, Mesh pMesh)
	{
		GameObject pPrefab = Prefab(name, pMesh);
		pPrefab.AddComponent<C_SceneryItem>();
		return pPrefab;
	}

	static GameObject[] BlockSet(int set, Mesh pMesh)
	{
		// Sixteen prefabs, index 0 to 15, all sharing the one mesh; set 2 at index 9 is named
		// Block2_9.
		return Enumerable.Range(0, 16).Select(mask => Prefab("Block" + set + "_" + mask, pMesh)).ToArray();
	}

	/// <summary>
	/// The new object is in the scene, so AddComponent wakes T at once. Fields the caller sets
	/// afterwards are in place by Start, which runs on the first frame, but not during Awake.
	/// </summary>
	static T Add<T>(string name) where T : Component, new()
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// A new scene with the game's objects, level 0 (the menu) loaded.
	/// </summary>
	public static void Build()
	{
		// Makes float.Parse in Do and the number formatting in Report use a dot for decimals on
		// any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Must come before any object is made, since each scene object registers itself with the
		// engine when it is constructed.
		Engine.NewScene();
		// Report indexes this array with Application.loadedLevel, so level 0 shows as menu and
		// level 1 as game.
		Application.levelNames = new[] { "menu", "game" };

		C_WorldManager pWorld = Add<C_WorldManager>("WorldManager");
		pWorld.m_Scale = 2;
		pWorld.m_DimX = 64;
		pWorld.m_DimZ = 64;
		pWorld.m_ChunksX = 4;
		pWorld.m_ChunksZ = 4;

		// A sloped quad over the whole map, from height 1 at z 0 to 9 at the far side.
		GameObject pIsland = new GameObject("Island");
		// The corners reach 2 past 0 and 128 on each side. Height varies linearly along z, so at z
		// 64 the surface is at 1 + 8 × 66 / 132 = 5.
		pIsland.AddComponent<MeshCollider>().sharedMesh = MakeMesh(
			new[] { new Vector3(-2, 1, -2), new Vector3(130, 1, -2), new Vector3(-2, 9, 130), new Vector3(130, 9, 130) },
			new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up },
			new[] { 0, 2, 1, 1, 2, 3 });
		pIsland.AddComponent<C_IslandBase>();

		C_Player pPlayer = Add<C_Player>("Player");
		pPlayer.transform.position = new Vector3(64, 15, 64);
		pPlayer.m_SinkSpeed = 1;

		GameObject pCamera = new GameObject("Camera");
		pCamera.AddComponent<Camera>();
		pCamera.AddComponent<C_Camera>();

		Light pMoon = Add<Light>("Moon");
		// The Light is added first, so it already sits on the Sun object when C_SunManager wakes;
		// Report reads the sun colour through that component's light.
		C_SunManager pSun = Add<Light>("Sun").gameObject.AddComponent<C_SunManager>();
		pSun.m_pMoonLight = pMoon;
		pSun.m_CycleSpeed = 1;
		pSun.m_SunNoonColor = new Color(1, 1, 0.9f, 1);
		pSun.m_SunDawnDuskColor = new Color(0.9f, 0.5f, 0.3f, 0.6f);
		pSun.m_SunMidnightColor = new Color(0.1f, 0.1f, 0.2f, 0);
		pSun.m_FogNoonColor = new Color(0.7f, 0.8f, 0.9f);
		pSun.m_FogDawnDuskColor = new Color(0.8f, 0.5f, 0.4f);
		pSun.m_FogMidnightColor = new Color(0.05f, 0.05f, 0.1f);
		pSun.m_MoonMidnightColor = new Color(0.3f, 0.3f, 0.5f);

		C_SkySun pSkySun = Add<Light>("SkySun").gameObject.AddComponent<C_SkySun>();
		pSkySun.m_Speed = 0.01f;
		pSkySun.m_NoonColor = pSun.m_SunNoonColor;
		pSkySun.m_DawnDuskColor = pSun.m_SunDawnDuskColor;
		pSkySun.m_MidnightColor = pSun.m_SunMidnightColor;

		Add<UniSkyAPI>("UniSkyAPI");
		Add<C_UniSkyManager>("UniSkyManager");

		MeshRenderer pDome = Add<MeshRenderer>("SkyDome");
		pDome.sharedMaterials = new[] { new Material { name = "day sky" }, new Material { name = "night sky" } };
		pDome.gameObject.AddComponent<C_SkyDome>();

		GameObject pQuotes = new GameObject("Quotes");
		pQuotes.AddComponent<C_QuoteSpeaker>();
		pQuotes.AddComponent<C_QuoteManager>();

		// The AudioSource comes first on the same object; Report lists the clips it played as the
		// sounds line.
		C_StartBrazier pBrazier = Add<AudioSource>("Brazier").gameObject.AddComponent<C_StartBrazier>();
		pBrazier.transform.position = new Vector3(64, 2, 64);
		pBrazier.m_Thunder = new AudioClip { name = "thunder" };
		pBrazier.m_pParticles = new GameObject("Particles");
		pBrazier.m_pParticles.transform.parent = pBrazier.transform;

		Add<C_WaterSound>("WaterSound");
		Add<C_MenuHandler>("MenuHandler");
		Add<C_Persist>("Persist");

		C_RuinsMaker pRuins = Add<C_RuinsMaker>("RuinsMaker");
		pRuins.m_pMenuTex = new Texture2D(1, 1, TextureFormat.RGB24, false) { name = "menu panel" };

		// One block mesh is shared by all 48 block prefabs of the three sets.
		Mesh pBlock = BlockMesh();
		GameObject pChunk = Prefab("Chunk", null);
		C_RuinsChunk pRuinsChunk = pChunk.AddComponent<C_RuinsChunk>();
		pRuinsChunk.m_pCubes = BlockSet(1, pBlock);
		pRuinsChunk.m_pCubes2 = BlockSet(2, pBlock);
		pRuinsChunk.m_pCubes3 = BlockSet(3, pBlock);
		pRuinsChunk.m_pCubeMaterial = new Material { name = "stone" };
		pRuinsChunk.m_pGrassMaterial = new Material { name = "grass" };
		// Instantiate names clones Powerup(Clone), which starts with the prefix that Report counts
		// as powerups.
		pRuinsChunk.m_pPowerUp1 = Prefab("Powerup", null);
		Mesh pGrass = MakeMesh(
			new[] { new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 1, 0), new Vector3(0.5f, 1, 0) },
			new[] { new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1) },
			new[] { 0, 2, 1, 1, 2, 3 });
		pChunk.AddComponent<C_SceneryMaker>().m_pSceneryPrefabs = new[]
		{
			SceneryPrefab("Grass", pGrass), SceneryPrefab("Rock", null), SceneryPrefab("Tree", null)
		};
		Add<C_RuinsChunkManager>("ChunkManager").m_pChunkPrefab = pChunk;
	}

	/// <summary>
	/// Does one action of the command line, on a frame of its own (frames:N runs N).
	/// </summary>
	public static void Do(string action)
	{
		// Splits at the first colon only, so player:1,2,3 gives the value 1,2,3; an action with no
		// colon gets an empty value.
		string[] parts = action.Split(':', 2);
		string value = parts.Length > 1 ? parts[1] : "";
		int frames = 1;
		switch (parts[0])
		{
			case "c":
			case "f":
			case "0":
			case "1":
			case "2":
				// Keys are pressed by the whole action text, and the press counts only for the
				// first frame run below.
				Input.Press(action);
				break;
			case "click":
				GUI.Click(value);
				break;
			case "slide":
				string[] slide = value.Split('=');
				// slide:N=V moves slider N to V, as in slide:0=0.5; a value with no = throws when
				// slide[1] is read.
				GUI.Slide(int.Parse(slide[0]), float.Parse(slide[1]));
				break;
			case "frames":
				// frames:0 runs no frame at all; every other action runs one.
				frames = int.Parse(value);
				break;
			case "endgame":
				C_Player.m_Instance.m_EndGame = true;
				break;
			case "completed":
				C_Persist.m_Instance.m_TimesCompleted = int.Parse(value);
				break;
			case "player":
				// player:x,y,z moves the player at once, before the frame runs; fewer than three
				// numbers throw.
				float[] xyz = value.Split(',').Select(float.Parse).ToArray();
				C_Player.m_Instance.transform.position = new Vector3(xyz[0], xyz[1], xyz[2]);
				break;
			default:
				// Main does not catch this, so an unknown action ends the run before any report is
				// printed.
				throw new ArgumentException("unknown action: " + action);
		}
		Engine.RunFrames(frames, m_DeltaTime);
	}

	/// <summary>
	/// Counts only the chunk's direct children whose names start with the prefix, giving text such
	/// as 3 powerups.
	/// </summary>
	static string Count(Transform pChunk, string prefix, string what)
	{
		int count = 0;
		for (int i = 0; i < pChunk.childCount; i++)
		{
			if (pChunk.GetChild(i).name.StartsWith(prefix))
			{
				count++;
			}
		}
		return count + " " + what;
	}

	/// <summary>
	/// Gives the vertex count of the first direct child named holder, through its MeshFilter; with
	/// no such child it gives the word no.
	/// </summary>
	static string Vertices(Transform pChunk, string holder)
	{
		for (int i = 0; i < pChunk.childCount; i++)
		{
			if (pChunk.GetChild(i).name == holder)
			{
				return pChunk.GetChild(i).GetComponent<MeshFilter>().mesh.vertices.Length.ToString();
			}
		}
		return "no";
	}

	/// <summary>
	/// What the engine would show, a line each.
	/// </summary>
	public static List<string> Report()
	{
		List<string> lines = new List<string>();
		lines.Add("level: " + Application.loadedLevel + " (" + Application.levelNames[Application.loadedLevel] + ")");
		lines.AddRange(GUI.m_Drawn.Select(line => "gui " + line));
		// TIME is shown with two decimals, with (frozen) added while m_Freeze is set.
		lines.Add("time: " + C_SunManager.m_Instance.TIME.ToString("F2") + (C_SunManager.m_Instance.m_Freeze ? " (frozen)" : ""));
		lines.Add("sun light: " + C_SunManager.m_Instance.light.color + " at " + C_SunManager.m_Instance.transform.position);
		lines.Add("moon light: " + C_SunManager.m_Instance.m_pMoonLight.color);
		lines.Add("sky sun light: " + GameObject.Find("SkySun").light.color);
		lines.Add("camera background: " + C_Camera.m_Instance.camera.backgroundColor);
		lines.Add("fog: " + RenderSettings.fogColor + " density " + RenderSettings.fogDensity);
		List<AudioClip> played = GameObject.Find("Brazier").audio.m_Played;
		lines.Add("sounds: " + (played.Count == 0 ? "none" : string.Join(", ", played.Select(clip => clip.name))));
		UniSkyAPI pSky = GameObject.Find("UniSkyAPI").GetComponent<UniSkyAPI>();
		lines.AddRange(pSky.m_Targets.Select(target => "sky " + target.Key + ": " + target.Value));
		// Each child of the chunk manager's object is listed as one chunk, with its position, two
		// vertex counts and two child counts.
		Transform pChunks = C_RuinsChunkManager.m_Instance.transform;
		lines.Add("chunks: " + pChunks.childCount);
		for (int i = 0; i < pChunks.childCount; i++)
		{
			Transform pChunk = pChunks.GetChild(i);
			lines.Add("  " + pChunk.name + " at " + pChunk.position + ": " + Vertices(pChunk, "CubeHolder") + " block vertices, "
				+ Vertices(pChunk, "GrassHolder") + " grass vertices, " + Count(pChunk, "Powerup", "powerups") + ", " + Count(pChunk, "Scenery", "props"));
		}
		lines.Add("player: " + C_Player.m_Instance.transform.position);
		lines.Add("dome: " + GameObject.Find("SkyDome").transform.position);
		GameObject pClouds = GameObject.Find("Cloud Handler");
		lines.Add("clouds: " + (pClouds == null ? "none" : pClouds.transform.position.ToString()));
		lines.Add("water sound: " + C_WaterSound.m_Instance.transform.position);
		return lines;
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		// With no actions, no frame runs, so the report shows the scene after Awake but before any
		// Start or Update.
		Scene.Build();
		foreach (string action in args)
		{
			Scene.Do(action);
		}
		foreach (string line in Scene.Report())
		{
			Console.WriteLine(line);
		}
		return 0;
	}
}
