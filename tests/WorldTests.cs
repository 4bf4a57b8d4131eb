/*
 * Checks world generation. It covers the height map, room layouts, doorways beside rooms, the
 * start patch, chunk meshes and their blocks, props and powerups, the tools panel and the settings
 * taken from the completion count. Tests build the scene with Start, and some replace the height
 * map with a crafted one and regenerate the chunks. They then read the maker's arrays and the
 * meshes and transforms under the chunks. The map is 64 × 64 cells, 2 world units apart, split
 * into 16 chunks of 16 × 16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene and the game's instances are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WorldTests
{
	static C_RuinsMaker Ruins { get { return C_RuinsMaker.m_Instance; } }

	/// <summary>
	/// Builds the scene, does the actions, and runs until the chunks are built.
	/// </summary>
	public static void Start(params string[] actions)
	{
		Scene.Build();
		foreach (string action in actions)
		{
			Scene.Do(action);
		}
		Scene.Do("frames:2");
	}

	static List<Transform> Children(Transform pParent, string prefix)
	{
		// Filters children by name prefix, so "Chunk" keeps the chunk objects and skips any other
		// child.
		return Enumerable.Range(0, pParent.childCount).Select(pParent.GetChild).Where(child => child.name.StartsWith(prefix)).ToList();
	}

	static List<Transform> Chunks { get { return Children(C_RuinsChunkManager.m_Instance.transform, "Chunk"); } }

	static Mesh HolderMesh(Transform pChunk, string holder)
	{
		// Single throws on none or several, so each chunk must hold exactly one holder with that
		// prefix.
		return Children(pChunk, holder).Single().GetComponent<MeshFilter>().mesh;
	}

	/// <summary>
	/// Every item named prefix + "XzZ" under the chunks, with its cell.
	/// </summary>
	static List<(Transform item, int x, int z)> Items(string prefix)
	{
		return Chunks.SelectMany(chunk => Children(chunk, prefix)).Select(item =>
		{
			// A name such as "Scenery12z7" gives cell (12, 7): the prefix is cut and the rest
			// split at 'z'.
			string[] cell = item.name.Substring(prefix.Length).Split('z');
			return (item, int.Parse(cell[0]), int.Parse(cell[1]));
		}).ToList();
	}

	static bool Flat(int x, int z)
	{
		// A cell is flat when none of its four neighbours is lower. GetHeight gives −99 beyond the
		// map, so an edge cell is flat only at height −99 or below.
		float h = Ruins.m_HeightMapArray[x, z];
		return Ruins.GetHeight(x + 1, z) >= h && Ruins.GetHeight(x - 1, z) >= h && Ruins.GetHeight(x, z + 1) >= h && Ruins.GetHeight(x, z - 1) >= h;
	}

	static float IslandAt(Vector3 position)
	{
		Ray ray = new Ray { origin = new Vector3(position.x, 500, position.z), direction = new Vector3(0, -1, 0) };
		// Casts straight down from height 500, so the hit's y is the island surface under the
		// point.
		C_IslandBase.m_Instance.collider.Raycast(ray, out RaycastHit hit, 500);
		return hit.point.y;
	}

	/// <summary>
	/// Land for x below 48, a ridge of height 1 on every fourth column and 0 between; water beyond.
	/// </summary>
	static void RebuildOnCraftedMap(Func<int, int, float> height)
	{
		for (int x = 0; x < 64; x++)
		{
			for (int z = 0; z < 64; z++)
			{
				Ruins.m_HeightMapArray[x, z] = height(x, z);
			}
		}
		// Rebuilds the chunks from the rewritten map; the two frames let them finish before the
		// test reads them.
		C_RuinsChunkManager.m_Instance.Regenerate();
		Scene.Do("frames:2");
	}

	static float RidgesAndWater(int x, int z)
	{
		// (4, 9) gives 1, (5, 9) gives 0 and (50, 9) gives −1. Under Flat only the 0 cells between
		// ridges are flat, except column 47, which borders the water, and the z edges.
		return x >= 48 ? -1 : x % 4 == 0 ? 1 : 0;
	}

	static void SeeChanges(int layout)
	{
		Ruins.m_ShowTools = true;
		Ruins.m_RoomLayout = layout;
		Ruins.m_NumRoomsRequired = 20;
		Ruins.m_MinRoomSize = 2;
		Ruins.m_MaxRoomSize = 5;
		Scene.Do("click:See Changes");
		// Makes sure rooms were placed, so the layout checks that follow are not vacuous.
		Assert.True(Ruins.m_NumRoomsAdded > 0);
	}

	[Fact]
	public void TheWorldIsGeneratedWhenTheSceneStarts()
	{
		Start();

		Assert.True(Ruins.m_Done);
		Assert.Contains(Ruins.m_HeightMapArray.Cast<float>(), height => height > -1);
		Assert.Equal(16, Chunks.Count);
	}

	[Fact]
	public void PlateausFollowTheirLayout()
	{
		Start();
		SeeChanges(1);
		C_RuinsMaker.C_Room[] rooms = Ruins.m_RoomArray.Take(Ruins.m_NumRoomsAdded).ToArray();
		// Layout 1: each room starts on even coordinates and has odd sizes.
		Assert.All(rooms, room => Assert.True(room.rx % 2 == 0 && room.rz % 2 == 0 && room.sx % 2 == 1 && room.sz % 2 == 1));

		SeeChanges(2);
		rooms = Ruins.m_RoomArray;
		Assert.Equal(0, Ruins.m_NumRoomsAdded % 2);
		for (int i = 0; i < Ruins.m_NumRoomsAdded; i += 2)
		{
			// Layout 2 adds rooms in pairs mirrored across x, so rx 10 pairs with 53 at the same
			// rz and size.
			Assert.Equal((63 - rooms[i].rx, rooms[i].rz, rooms[i].sx), (rooms[i + 1].rx, rooms[i + 1].rz, rooms[i + 1].sx));
		}

		SeeChanges(3);
		rooms = Ruins.m_RoomArray;
		Assert.Equal(0, Ruins.m_NumRoomsAdded % 4);
		for (int i = 0; i < Ruins.m_NumRoomsAdded; i += 4)
		{
			// Layout 3 adds fours mirrored across x, z and both: (10, 4) comes with (53, 4), (10,
			// 59) and (53, 59).
			Assert.Equal((63 - rooms[i].rx, rooms[i].rz), (rooms[i + 1].rx, rooms[i + 1].rz));
			Assert.Equal((rooms[i].rx, 63 - rooms[i].rz), (rooms[i + 2].rx, rooms[i + 2].rz));
			Assert.Equal((63 - rooms[i].rx, 63 - rooms[i].rz), (rooms[i + 3].rx, rooms[i + 3].rz));
		}

		SeeChanges(4);
		rooms = Ruins.m_RoomArray;
		for (int i = 1; i < Ruins.m_NumRoomsAdded; i++)
		{
			// Layout 4 adds rooms ordered by z, then by x.
			Assert.True(rooms[i].rz > rooms[i - 1].rz || (rooms[i].rz == rooms[i - 1].rz && rooms[i].rx > rooms[i - 1].rx));
		}
	}

	[Fact]
	public void EachDoorwayOnAPlateauEdgeStartsAPathPlateauZeroIncluded()
	{
		Start();
		bool plateauZero = false;
		// Remakes up to 20 worlds until one shows a 101 cell beside plateau 0, since a single
		// world may have none.
		for (int tries = 0; tries < 20 && !plateauZero; tries++)
		{
			SeeChanges(1);
			int[,] map = Ruins.m_MapArray;
			for (int x = 1; x < 63; x++)
			{
				for (int z = 1; z < 63; z++)
				{
					if (map[x, z] != 101)
					{
						continue;
					}
					int plateauSides = 0;
					foreach ((int dx, int dz) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
					{
						int inside = map[x + dx, z + dz];
						if (inside >= 0 && inside < 100)
						{
							plateauSides++;
							plateauZero |= inside == 0;
							// Each 101 cell touches exactly one cell valued 0 to 99, and the cell
							// on its opposite side must be 102.
							Assert.Equal(102, map[x - dx, z - dz]);
						}
					}
					Assert.Equal(1, plateauSides);
				}
			}
		}
		Assert.True(plateauZero);
	}

	[Fact]
	public void TheStartPatchIsAtHeightOneAndGetHeightIsMinus99Outside()
	{
		Start();

		for (int x = 27; x <= 38; x++)
		{
			for (int z = 27; z <= 38; z++)
			{
				Assert.Equal(1, Ruins.m_HeightMapArray[x, z]);
			}
		}
		// GetHeight returns −99 one step beyond each edge and the map value inside, checked at
		// corner (63, 0).
		Assert.Equal(new float[] { -99, -99, -99, -99 }, new[] { Ruins.GetHeight(-1, 5), Ruins.GetHeight(64, 5), Ruins.GetHeight(5, -1), Ruins.GetHeight(5, 64) });
		Assert.Equal(Ruins.m_HeightMapArray[63, 0], Ruins.GetHeight(63, 0));
	}

	[Fact]
	public void ChunksBuildTheirBlocksOnceIntoOneMeshWithUpwardGrass()
	{
		Start();
		List<Transform> chunks = Chunks;
		List<Transform> holders = chunks.Select(chunk => Children(chunk, "CubeHolder").Single()).ToList();

		Assert.Equal(16, chunks.Count);
		foreach (Transform pChunk in chunks)
		{
			C_RuinsChunk pRuinsChunk = pChunk.GetComponent<C_RuinsChunk>();
			int cells = 0;
			for (int x = pRuinsChunk.m_OffsetX; x < pRuinsChunk.m_OffsetX + 16; x++)
			{
				for (int z = pRuinsChunk.m_OffsetZ; z < pRuinsChunk.m_OffsetZ + 16; z++)
				{
					cells += Ruins.m_HeightMapArray[x, z] > -1 ? 1 : 0;
				}
			}
			Mesh pBlocks = HolderMesh(pChunk, "CubeHolder");
			// Each land cell, height above −1, adds 8 vertices to its chunk's block mesh; water
			// cells add none.
			Assert.Equal(8 * cells, pBlocks.vertices.Length);
			// The collider holds the very same mesh object as the filter.
			Assert.Same(pBlocks, Children(pChunk, "CubeHolder").Single().GetComponent<MeshCollider>().sharedMesh);
			// Grass normals point straight up in y, with an x part of at most 1/6.
			Assert.All(HolderMesh(pChunk, "GrassHolder").normals, normal => Assert.True(normal.y == 1 && Math.Abs(normal.x) <= 1 / 6f));
		}
		Assert.Equal(16, chunks.Select(chunk => chunk.GetComponent<C_RuinsChunk>()).Select(c => (c.m_OffsetX, c.m_OffsetZ)).Distinct().Count());

		Scene.Do("frames:3");
		// Three more frames keep the same holder objects, so done chunks are not rebuilt.
		Assert.Equal(holders, Chunks.Select(chunk => Children(chunk, "CubeHolder").Single()));
	}

	static GameObject[] MarkedBlocks(int set)
	{
		return Enumerable.Range(0, 16).Select(mask =>
		{
			GameObject pBlock = Engine.Prefab("Marked");
			// Each of the 16 prefabs holds one vertex carrying its mask in x and its set in z:
			// mask 15 of set 2 gives (0.15, 1, 0.2).
			pBlock.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(mask / 100f, 1, set / 10f) } };
			return pBlock;
		}).ToArray();
	}

	[Fact]
	public void EachBlockIsTheMaskPickedPrefabOfOneOfThreeSetsAtItsHeight()
	{
		Start();
		C_RuinsChunk pPrefab = C_RuinsChunkManager.m_Instance.m_pChunkPrefab.GetComponent<C_RuinsChunk>();
		pPrefab.m_pCubes = MarkedBlocks(1);
		pPrefab.m_pCubes2 = MarkedBlocks(2);
		pPrefab.m_pCubes3 = MarkedBlocks(3);
		// A tower of 3 at (10, 10), water at (20, 20), and (40, 40) lower only to the east.
		Dictionary<(int, int), float> cells = new Dictionary<(int, int), float>
		{
			[(10, 10)] = 3, [(20, 20)] = -1, [(40, 40)] = 2, [(39, 40)] = 2, [(40, 41)] = 2, [(40, 39)] = 5
		};
		RebuildOnCraftedMap((x, z) => cells.GetValueOrDefault((x, z), 0));

		Dictionary<(int, int), (int mask, int set, float top)> blocks = new Dictionary<(int, int), (int, int, float)>();
		foreach (Vector3 v in Chunks.SelectMany(chunk => HolderMesh(chunk, "CubeHolder").vertices))
		{
			int x = (int)(v.x / 2), z = (int)(v.z / 2);
			// The decoding expects each vertex scaled by 2 at its cell. Mask 15 in cell 10 lands
			// at x 20.3, and (20.3 − 20) × 50 gives 15; set 2 shows as z offset 0.4. At height 3,
			// y 1 doubled plus 2 × 3 gives top 8.
			blocks.Add((x, z), ((int)Math.Round((v.x - 2 * x) * 50), (int)Math.Round((v.z - 2 * z) * 5), v.y));
		}

		// One block per cell except the water cell; Add throws on a second vertex in the same
		// cell.
		Assert.Equal(64 * 64 - 1, blocks.Count);
		Assert.False(blocks.ContainsKey((20, 20)));
		Assert.Equal((15, 8f), (blocks[(10, 10)].mask, blocks[(10, 10)].top));
		Assert.Equal((0, 2f), (blocks[(5, 5)].mask, blocks[(5, 5)].top));
		// (40, 40) has only its east neighbour lower and gets 2. Edge cells get 1 at x 0, 2 at x
		// 63, 4 at z 0 and 8 at z 63, since GetHeight gives −99 beyond the map.
		Assert.Equal(new[] { 2, 1, 2, 4, 8 }, new[] { (40, 40), (0, 5), (63, 5), (5, 0), (5, 63) }.Select(cell => blocks[cell].mask));
		Assert.Equal(new[] { 1, 2, 3 }, blocks.Values.Select(block => block.set).Distinct().OrderBy(set => set));
	}

	[Fact]
	public void PropsStandOnFlatBlocksWithinTheirCellRaisedOntoTheIsland()
	{
		Start();
		RebuildOnCraftedMap(RidgesAndWater);
		int raised = 0;
		List<(Transform item, int x, int z)> props = Items("Scenery");

		Assert.NotEmpty(props);
		foreach ((Transform pProp, int x, int z) in props)
		{
			Vector3 position = pProp.position;
			// The block top is (height + 1) × 2, so 2 at height 0; a prop stands there or on the
			// island if that is higher.
			float top = (Ruins.m_HeightMapArray[x, z] + 1) * 2;
			Assert.True(Flat(x, z));
			Assert.InRange(position.x - x * 2, -1, 1);
			Assert.InRange(position.z - z * 2, -1, 1);
			Assert.Equal(Math.Max(top, IslandAt(position)), position.y, 3);
			Assert.InRange(pProp.localScale.y, 0, 2);
			raised += position.y > top ? 1 : 0;
		}
		// Some props must be raised onto the island and some not, so both cases are exercised.
		Assert.InRange(raised, 1, props.Count - 1);
	}

	[Fact]
	public void PowerupsLieOnlyOnFlatLandRaisedOntoTheIsland()
	{
		Start();
		RebuildOnCraftedMap(RidgesAndWater);
		List<(Transform item, int x, int z)> powerups = Items("Powerup");

		Assert.NotEmpty(powerups);
		foreach ((Transform pPowerup, int x, int z) in powerups)
		{
			Assert.True(x < 48 && Flat(x, z));
			// Powerups sit exactly at the cell centre, x × 2 and z × 2, and never in the water
			// from column 48 on.
			Assert.Equal((x * 2, z * 2), (pPowerup.position.x, pPowerup.position.z));
			Assert.Equal(Math.Max((Ruins.m_HeightMapArray[x, z] + 1) * 2, IslandAt(pPowerup.position)), pPowerup.position.y, 3);
		}
	}

	static int[] Settings()
	{
		return new[] { Ruins.m_NumRoomsRequired, Ruins.m_MaxRoomSize, Ruins.m_MinRoomSize, Ruins.m_CorridorBranch, Ruins.m_CorridorType, Ruins.m_RoomLayout, Ruins.m_NumTowers, Ruins.m_MinTowerX, Ruins.m_MaxTowerX };
	}

	[Fact]
	public void TheToolsPanelRemakesTheWorldAndPlaysIt()
	{
		Start("completed:1", "click:Toggle Tools");
		Assert.Contains("label: Generator Parameters", GUI.m_Drawn);

		// Slider 0 is set on the next frame, and its value becomes the required room count.
		Scene.Do("slide:0=31");
		Assert.Equal(31, Ruins.m_NumRoomsRequired);

		int[] before = Settings();
		Scene.Do("click:Randomize Values");
		Assert.NotEqual(before, Settings());

		float[] map = Ruins.m_HeightMapArray.Cast<float>().ToArray();
		List<Transform> chunks = Chunks;
		// The player is moved first, so the assertion shows See Changes puts it back at (338, 15,
		// 338).
		Scene.Do("player:1,2,3");
		Scene.Do("click:See Changes");
		Assert.NotEqual(map, Ruins.m_HeightMapArray.Cast<float>());
		Assert.Equal(new Vector3(338, 15, 338), C_Player.m_Instance.transform.position);
		Scene.Do("frames:2");
		Assert.Equal(16, Chunks.Count);
		// None of the old chunk objects remain; all 16 are new and done after two frames.
		Assert.Empty(Chunks.Intersect(chunks));
		Assert.All(Chunks, chunk => Assert.True(chunk.GetComponent<C_RuinsChunk>().m_Done));

		Scene.Do("click:Play This World");
		Scene.Do("frames:1");
		Assert.Equal(1, Application.loadedLevel);
		// After Play This World, level 1 is loaded and neither the toggle nor the generator panel
		// is drawn.
		Assert.Empty(GUI.m_Drawn.Where(line => line.Contains("Toggle Tools") || line.Contains("Generator")));
	}

	[Fact]
	public void TheToolsToggleIsHiddenBeforeAGameIsCompleted()
	{
		// With no completions the Toggle Tools button is never drawn, so its click has nothing to
		// hit.
		Start("completed:0", "click:Toggle Tools");

		Assert.False(Ruins.m_ShowTools);
		Assert.DoesNotContain("button: Toggle Tools", GUI.m_Drawn);
	}

	[Fact]
	public void SettingsGrowWithTheCompletionCount()
	{
		Start("completed:5");
		Assert.InRange(Ruins.m_NumTowers, 40, 59);
		Assert.InRange(Ruins.m_MaxRoomSize, 20, 39);

		// Resetting the count and calling MakeSettingsFromCompletionCount draws the settings again
		// without rebuilding the scene.
		C_Persist.m_Instance.m_TimesCompleted = 0;
		Ruins.MakeSettingsFromCompletionCount();
		Assert.InRange(Ruins.m_NumTowers, 20, 29);
		Assert.InRange(Ruins.m_NumRoomsRequired, 20, 29);
		Assert.InRange(Ruins.m_MaxRoomSize, 10, 19);
	}
}
