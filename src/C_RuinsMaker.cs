/*
 * Builds a grid map of square plateaus joined by doorways and two-cell corridor steps, with a
 * matching height map, then asks C_RuinsChunkManager to rebuild from it. Awake registers the
 * singleton and keeps it across scene loads. Start copies grid size and scale from C_WorldManager,
 * derives the parameters from the completion count and calls Init, which allocates the arrays and
 * runs Regenerate. Regenerate clears the grid, then raises towers, places rooms, cuts doorways,
 * grows corridors and flattens a central block, in that order, because each step reads the cells
 * the one before wrote. In the first scene OnGUI exposes the parameters, and "See Changes" reruns
 * Regenerate on the same arrays.
 */
using UnityEngine;

public class C_RuinsMaker : MonoBehaviour {
	
	public bool		m_ShowTools;
	
	/// <summary>
	/// Generation parameters. Start overwrites them from the completion count when C_Persist
	/// exists, and the OnGUI sliders or RandRegenerate can change them before the next Regenerate.
	/// </summary>
	public int 		m_NumRoomsRequired 	= 20;
	public int 		m_CorridorBranch 	= 5;
	public int 		m_MaxRoomSize 		= 5;
	public int 		m_MinRoomSize 		= 2;
	public int 		m_CorridorType 		= 1;
	public int 		m_RoomLayout 		= 2;
	public float 	m_MinTowerHeight 	= 1;
	public float 	m_MaxTowerHeight 	= 10;
	public int 		m_MinTowerX 		= 1;
	public int 		m_MaxTowerX 		= 10;
	public int 		m_MinTowerZ 		= 1;
	public int 		m_MaxTowerZ 		= 10;
	public int 		m_NumTowers 		= 50;

	/// <summary>
	/// Grid size, copied from C_WorldManager in Start. Every array and loop bound uses these
	/// values, and Regenerate marks rows 0 and m_DimX-1 / m_DimZ-1 as the border.
	/// </summary>
	public int		m_DimX;
	public int		m_DimZ;

	public Texture2D	m_PixMapTexture;
	/// <summary>
	/// Holds one code per cell: -1 for border, 255 for empty, a room's index for its interior, 100
	/// for its perimeter, 101 for a doorway and 102 for a corridor.
	/// </summary>
	public int[,]		m_MapArray;
	/// <summary>
	/// Holds a tower, room or corridor height per cell. -1 marks a cell nothing has raised yet, and
	/// SetBuildingHeights relies on that to pick tower sites.
	/// </summary>
	public float[, ]	m_HeightMapArray;

	/// <summary>
	/// Number of rooms placed so far, which is also the slot in m_RoomArray that TryRoom fills
	/// next.
	/// </summary>
	public int 		m_NumRoomsAdded;
	/// <summary>
	/// Room interiors store their index counted up from room (0), so any value from 0 to 99 means a
	/// room interior. The tests in AddCorridors and TryRoom rely on perimeter being the first code
	/// above that range.
	/// </summary>
	private int 	blocked 	= -1;
	private int 	empty 		= 255;
	private int		perimeter 	= 100;
	private int		doorway		= 101;
	private int		corridor	= 102;
	private int 	room 		= 0;

	/// <summary>
	/// Stores a room's centre rx, rz and half-extents sx, sz. The square spans rx-sx..rx+sx, and
	/// its outer ring is marked perimeter.
	/// </summary>
	public class C_Room
	{
		public int rx;
		public int rz;
		public int sx;
		public int sz;
	}
	
	public C_Room[] m_RoomArray;
	public float m_Scale;

	/// <summary>
	/// Set in Awake, so other classes reach the most recently awakened instance.
	/// </summary>
	public static C_RuinsMaker m_Instance { get; private set; }

	public bool m_Done;
	public Texture2D m_pMenuTex;
	public bool	m_PlayThisWorld = false;

	/// <summary>
	/// DontDestroyOnLoad keeps the generator and its arrays alive when another scene loads.
	/// </summary>
	void Awake()
	{
		m_Instance = this;
		m_Done = false;
		DontDestroyOnLoad( this.transform.gameObject );
	}
	
	/// <summary>
	/// The order matters. Dimensions must be copied before Init sizes the arrays, and settings must
	/// be derived before Regenerate reads them.
	/// </summary>
	void Start () 
	{
		m_PlayThisWorld = false;
		m_Scale = C_WorldManager.m_Instance.m_Scale;
		m_DimX = C_WorldManager.m_Instance.m_DimX;
		m_DimZ = C_WorldManager.m_Instance.m_DimZ;

		MakeSettingsFromCompletionCount();
		Init();
	}
	
	void Update () {

		// Hides the tool panel once any scene other than the first is loaded.
		if(Application.loadedLevel > 0)
		{
			m_ShowTools = false;
		}
	}
	/// <summary>
	/// Merges the meshes of every MeshFilter under this object, using their world matrices, into a
	/// new mesh on this object's MeshFilter. It then destroys the children and gives the combined
	/// mesh to the MeshCollider, so this object needs both components.
	/// </summary>
	void CombineScenery()
	{
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		
		Debug.Log(filters.Length);
		
		CombineInstance[] combine = new CombineInstance[filters.Length];
		
		for(int i = 0; i < filters.Length; i++)
		{
			combine[i].mesh = filters[i].sharedMesh;
			combine[i].transform = filters[i].transform.localToWorldMatrix;
		}
		
		
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);
		
		for(int i=0;i<transform.childCount;i++)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		gameObject.active = true;
		MeshCollider mc = gameObject.GetComponent<MeshCollider>();
		mc.sharedMesh = transform.GetComponent<MeshFilter>().mesh;
	}
	/// <summary>
	/// Lookups outside the grid return -99, which is below the -1 used for unraised cells, so
	/// callers can tell the two cases apart; GetHeight(-1, 3) returns -99.
	/// </summary>
	public float GetHeight(int x, int z)
	{
		if(x < 0 || x >= m_DimX){return -99;}
		if(z < 0 || z >= m_DimZ){return -99;}
		return m_HeightMapArray[x, z];
	}
	void Regenerate()
	{
		int x, z;
		m_RoomArray = new C_Room[m_NumRoomsRequired];
		// Each pass resets its own cell and rewrites the four border lines. When the loops end,
		// every edge cell is blocked and every inner cell is empty with height -1.
		for(x=0;x<m_DimX;x++)
		{
			for(z=0;z<m_DimZ;z++)
			{
				m_MapArray[x,z] = empty;
				m_MapArray[0, z] = blocked;
				m_MapArray[x, 0] = blocked;
				m_MapArray[m_DimX - 1, z] = blocked;
				m_MapArray[x, m_DimZ - 1] = blocked;				
				m_HeightMapArray[x, z] = -1;
			}
		}
		// Towers go in first, while every height is still -1. Rooms and corridors written later
		// overwrite tower heights where they overlap.
		SetBuildingHeights();
		// Forces an odd count with a minimum of 2, so 20 becomes 19. The array is then reallocated
		// at the adjusted size.
		if(m_NumRoomsRequired % 2 == 0){m_NumRoomsRequired -= 1;}
		if(m_NumRoomsRequired < 2){m_NumRoomsRequired = 2;}
		m_RoomArray = new C_Room[m_NumRoomsRequired];
		m_NumRoomsAdded = 0;
		AddRooms();
		AddExits();
		AddCorridors();
		// Sets a 12 by 12 block around the centre (offsets -5 to 6) to height 1 without changing
		// the map codes. This needs each dimension to be at least 13.
		for(x = -5; x <= 6; x++)
		{
			for(z = -5; z <= 6; z++)
			{
				m_HeightMapArray[(m_DimX / 2) + x, (m_DimZ / 2) + z] = 1;
			}
		}
		// m_Done is set before the chunk manager rebuilds, so it already reads true during that
		// call.
		m_Done = true;
		C_RuinsChunkManager.m_Instance.Regenerate();
	}

	/// <summary>
	/// With C_Persist present, cnt = (completions + 5) * 2, so 0 completions gives cnt 10. Integer
	/// Random.Range has an exclusive upper bound, so this yields 20..29 rooms, a max room size of
	/// 10..19 and a min of 1..4, corridor type and layout 1..3, 20..29 towers, a min tower height
	/// of 0..9 and a max of 10..29. Without C_Persist the inspector values stay.
	/// </summary>
	public void MakeSettingsFromCompletionCount()
	{
		if(C_Persist.m_Instance != null)
		{
			int cnt = C_Persist.m_Instance.m_TimesCompleted;
			Debug.Log("making settings from completion loops " + cnt);

			cnt += 5;
			cnt *= 2;
			m_NumRoomsRequired = Random.Range(cnt * 2, cnt * 3) ;
			m_CorridorBranch   = 5;
			m_MaxRoomSize      = Random.Range(cnt, cnt * 2);
			m_MinRoomSize      = Random.Range(1, cnt / 2);
			m_CorridorType     = Random.Range(1, 4);
			m_RoomLayout       = Random.Range(1, 4); 
			m_NumTowers        = Random.Range(cnt * 2, cnt * 3);
			m_MinTowerHeight   = Random.Range(0, cnt);
			m_MaxTowerHeight   = Random.Range(cnt, cnt * 3);
			m_MinTowerX        = Random.Range(1, cnt / 2);
			m_MaxTowerX        = Random.Range(cnt / 2, cnt);
			m_MinTowerZ        = Random.Range(1, cnt / 2);
			m_MaxTowerZ        = Random.Range(cnt / 2, cnt);
		}
	}
	
	/// <summary>
	/// Creates the point-filtered texture that MakeTexture paints into, and the two grids, then
	/// builds the first map. Later rebuilds reuse these arrays.
	/// </summary>
	void Init()
	{
		m_Done = false;
		m_PixMapTexture = new Texture2D(m_DimX, m_DimZ, TextureFormat.RGB24, false);
		m_PixMapTexture.filterMode = FilterMode.Point;
		
		m_MapArray = new int[m_DimX, m_DimZ];
		m_HeightMapArray = new float[m_DimX, m_DimZ];
		Regenerate();
	}
	/// <summary>
	/// Picks m_NumTowers random inner cells, and only cells still at -1 start a tower. A tower
	/// fills rx-sx..rx+sx-1 by rz-sz..rz+sz-1 with one random height, so rx 10 with sx 3 covers
	/// columns 7..12. Cells are clipped to x, z &gt; 0 and below the grid size. A later tower can
	/// overwrite part of an earlier one if its own centre is still at -1.
	/// </summary>
	void SetBuildingHeights()
	{
		int rx,rz,sx,sz;
		float h;
		for(int loop = 0; loop < m_NumTowers; loop++)
		{
			rx = Random.Range(1, m_DimX - 1);
			rz = Random.Range(1, m_DimZ - 1);
			if(m_HeightMapArray[rx, rz] == -1)
			{
				h = Random.Range(m_MinTowerHeight, m_MaxTowerHeight);
				sx = Random.Range(m_MinTowerX, m_MaxTowerX);
				sz = Random.Range(m_MinTowerZ, m_MaxTowerZ);
				for(int x = rx - sx; x < rx + sx; x++)
				{
					for(int z = rz - sz; z < rz + sz; z++)
					{
						if(x > 0 && x < m_DimX && z > 0 && z < m_DimZ)
						{
							m_HeightMapArray[x, z] = h;
						}
					}
				}
			}
		}		
	}
	/// <summary>
	/// For each inner doorway whose diagonal neighbour (x+1, z+1) is still unraised, calls
	/// FillSpace with height 20. The loop bounds keep that neighbour inside the grid.
	/// </summary>
	void FloodFill()
	{
		for(int x = 1; x < m_DimX - 1; x++)
		{
			for(int z = 1; z < m_DimZ - 1; z++)
			{
				if(m_MapArray[x, z] == doorway)
				{
					if(m_HeightMapArray[x + 1, z + 1] == -1)
					{
						FillSpace(x + 1, z + 1, 20);						
					}
				}
			}
		}		
	}
	void FillSpace(int x, int z, float h)
	{
	}

	/// <summary>
	/// A doorway sits in a room's perimeter, so the side facing an interior cell shows which way
	/// the room lies. The corridor starts on the opposite cell at the doorway's height, which
	/// TryRoom set to the room height.
	/// </summary>
	void AddCorridors()
	{
		for(int x=0;x<m_DimX;x++)
		{
			for(int z=0;z<m_DimZ;z++)
			{
				// test for doorway
				if(m_MapArray[x, z] == doorway)
				{
					// A value from room up to perimeter is a plateau cell, so the path starts on the
					// other side.
					if(m_MapArray[x - 1, z] >= room && m_MapArray[x - 1, z] < perimeter)
					{
						m_HeightMapArray[x + 1, z] = m_HeightMapArray[x, z];
						TryAddCorridor(x + 1, z, -1);
						// The start cell is marked only after TryAddCorridor returns. AddCorridor
						// never tests its own start cell, so that cell cannot block the first
						// step.
						m_MapArray[x + 1, z] = corridor;
					}				
					if(m_MapArray[x + 1, z] >= room && m_MapArray[x + 1, z] < perimeter)
					{
						m_HeightMapArray[x - 1, z] = m_HeightMapArray[x, z];
						TryAddCorridor(x - 1, z, -1);
						m_MapArray[x - 1, z] = corridor;
					}					
					if(m_MapArray[x, z - 1] >= room && m_MapArray[x, z - 1] < perimeter)
					{
						m_HeightMapArray[x, z + 1] = m_HeightMapArray[x, z];
						TryAddCorridor(x, z + 1, -1);
						m_MapArray[x, z + 1] = corridor;
					}
					if(m_MapArray[x, z + 1] >= room && m_MapArray[x, z + 1] < perimeter)
					{
						m_HeightMapArray[x, z - 1] = m_HeightMapArray[x, z];
						TryAddCorridor(x, z - 1, -1);
						m_MapArray[x, z - 1] = corridor;
					}					
				}
			}			
		}
	}

	/// <summary>
	/// Grows a corridor two cells per call from (x, z). When lastdir is -1 it picks a random
	/// direction on each attempt; otherwise it keeps lastdir. It gives up after 51 failed attempts.
	/// Directions are 0 = -x, 1 = +x, 2 = -z and 3 = +z. The recursion ends because each success
	/// turns two empty cells into corridor.
	/// </summary>
	void TryAddCorridor(int x, int z, int lastdir)
	{
		int test 	= -1;
		bool flag 	= false;
		int cnt 	= 0;
		int dirtofill = Random.Range(0, 4); 
		int clength = Random.Range(1, 5);
		if(clength % 2 == 0){clength += 1;}
		while(test < 0 && !flag)
		{
			flag = false;
			if(lastdir == -1)
			{
				dirtofill = Random.Range(0, 4);
			}
			if(lastdir > -1)
			{
				dirtofill = lastdir;
			}
			clength = Random.Range(1, 3);
			// The length is fixed at 2 for every step, and nx, nz below assume the same value.
			clength = 2;
			test = AddCorridor(x, z, dirtofill, clength);
			cnt += 1;
			if(cnt > 50)
			{
				flag = true;
			}
		}
		if(test > -1 && !flag)
		{
			// The far end of the segment becomes the start of the next step; from (10, 6) in
			// direction 1 it is (12, 6).
			int nx = x, nz = z;
			if(dirtofill == 0){nx = x - clength;}
			if(dirtofill == 1){nx = x + clength;}
			if(dirtofill == 2){nz = z - clength;}
			if(dirtofill == 3){nz = z + clength;}
			
			// Type 1 mostly keeps its direction and turns at random only when Random.Range(0,100)
			// gives 96..99, which is 4 in 100.
			if(m_CorridorType == 1)
			{
                if (Random.Range(0,100) > 95)
                    TryAddCorridor(nx, nz, -1);
                else
				TryAddCorridor(nx, nz, test);
			}
			// Type 2 picks a fresh random direction at every step.
			if(m_CorridorType == 2)
			{
				TryAddCorridor(nx, nz, -1);
			}
			// Type 3 turns at random on 51..99, which is 49 in 100, and otherwise keeps going
			// straight.
			if(m_CorridorType == 3)
			{
                if (Random.Range(0, 100) > 50)
                {
                    TryAddCorridor(nx, nz, -1);
                }
                else
                TryAddCorridor(nx, nz, test);
			}
			// Type 4 always continues straight and also starts a side path toward -x, toward +x or
			// in a random direction.
			if(m_CorridorType == 4)
			{
				if(Random.Range(0, 100) > 50){TryAddCorridor(nx, nz, 0);}
				else
					if(Random.Range(0, 100) > 50){TryAddCorridor(nx, nz, 1);}
					else
						TryAddCorridor(nx, nz, -1);
				TryAddCorridor(nx, nz, test);
			}
			// Type 5 continues straight and, on 81..99 (19 in 100), also sprouts paths in all four
			// directions.
			if(m_CorridorType == 5)
			{
                if (Random.Range(0, 100) > 80)
                {
                    TryAddCorridor(nx, nz, 0);
                    TryAddCorridor(nx, nz, 1);
                    TryAddCorridor(nx, nz, 2);
                    TryAddCorridor(nx, nz, 3);
                }
                TryAddCorridor(nx, nz, test);
			}
			// Whatever the type, m_CorridorBranch is the percent chance of an extra branch in a
			// random direction; the default 5 matches draws of 0..4.
			if(Random.Range(0,100) < m_CorridorBranch)
			{
				TryAddCorridor(nx, nz, -1);
			}
		}
	}
	/// <summary>
	/// Checks that every cell of the run is inside the grid (row or column 0 counts as outside) and
	/// empty before writing any, so a failed try leaves the map unchanged. On success it marks the
	/// cells as corridor and returns wall; on failure it returns -1. Heights start from the start
	/// cell and drop 0.3 per cell while still above 0. From 1.0 the run gets 0.7 and 0.4; from 0.1
	/// it gets -0.2 and then stays there.
	/// </summary>
	int AddCorridor(int x, int z, int wall, int clength)
	{
		int test;
		int i;
		float height = m_HeightMapArray[x, z];
		float incriment = .3f;
		
		if(wall == 0)
		{
			for(i=1;i<=clength;i++)
			{
				if(x - i <= 0)
					return -1;
				test = m_MapArray[x - i, z];
				if(test != empty)
				{
					return -1;
				}
			}
			for(i=1;i<=clength;i++)
			{
				m_MapArray[x - i, z] = corridor;	
				if(height > 0){height -= incriment;}
				m_HeightMapArray[x - i, z] = height;				
			}
		}
		if(wall == 1)
		{
			for(i=1;i<=clength;i++)
			{
				if(x + i >= m_DimX)
					return -1;
				test = m_MapArray[x + i, z];
				if(test != empty)
				{
					return -1;
				}
			}
			for(i=1;i<=clength;i++)
			{
				m_MapArray[x + i, z] = corridor;				
				if(height > 0){height -= incriment;}
				m_HeightMapArray[x + i, z] = height;				
			}
		}
		if(wall == 2)
		{
			for(i=1;i<=clength;i++)
			{
				if(z - i <= 0)
					return -1;
				test = m_MapArray[x, z - i];
				if(test != empty)
				{
					return -1;
				}
			}
			for(i=1;i<=clength;i++)
			{
				m_MapArray[x, z - i] = corridor;				
				if(height > 0){height -= incriment;}
				m_HeightMapArray[x, z - i] = height;				
			}
		}
		if(wall == 3)
		{
			for(i=1;i<=clength;i++)
			{
				if(z + i >= m_DimZ)
					return -1;
				test = m_MapArray[x, z + i];
				if(test != empty)
				{
					return -1;
				}
			}
			for(i=1;i<=clength;i++)
			{
				m_MapArray[x, z + i] = corridor;	
				if(height > 0){height -= incriment;}
				m_HeightMapArray[x, z + i] = height;				
			}
		}
		return wall;
	}
	/// <summary>
	/// Tries up to 4 × m_NumRoomsRequired placements in one of four layouts; layout 4 raises the
	/// limit to 10× on its first pass. A value outside 1..4 matches no branch, so no rooms are
	/// placed.
	/// </summary>
	void AddRooms()
	{
		int rx, rz, sx, sz;
		int tries = m_NumRoomsRequired;
		int x,z;
		int maxtries = tries * 4;
		
		Debug.Log("AddRooms");
		x = z = 0;
		for(int loop = 0; loop < maxtries; loop++)
		{
			// Layout 1 scatters rooms at even centres, with both ranges taken from m_DimX. Even
			// sizes are bumped to odd (4 becomes 5), so every room edge lies on an odd coordinate.
			if(m_RoomLayout == 1)
			{
				rx = Random.Range(1, m_DimX / 2);
				rz = Random.Range(1, m_DimX / 2);
				rx *= 2;
				rz *= 2;
				sx = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				sz = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				if(sx % 2 == 0){sx += 1;}
				if(sz % 2 == 0){sz += 1;}
				TryRoom(rx, rz, sx, sz);
				if(m_NumRoomsAdded == m_NumRoomsRequired)
					return;
			}
			// Layout 4 walks a cursor along x by a random room size and tries a room at each
			// cursor spot. When the cursor passes m_DimX it wraps to x 0 and steps z.
			if(m_RoomLayout == 4)
			{
				maxtries = tries * 10;
                x += Random.Range(m_MinRoomSize, m_MaxRoomSize);
				if(x > m_DimX)
				{
					x = 0;
                    z += Random.Range(m_MinRoomSize, m_MaxRoomSize);
				}
				rx = x;
				rz = z;
				sx = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				sz = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				if(sx % 2 == 0){sx += 1;}
				if(sz % 2 == 0){sz += 1;}
				TryRoom(rx, rz, sx, sz);
				if(m_NumRoomsAdded == m_NumRoomsRequired)
					return;
			}
			// Layout 2 places rooms in the left half only, setting rx to -100 to make TryRoom fail
			// when rx+sx would cross m_DimX/2 - 1. Each success is mirrored to m_DimX - rx - 1, so
			// with m_DimX 64, rx 10 mirrors to 53. It stops one short of the target because rooms
			// arrive in pairs.
			if(m_RoomLayout == 2)
			{
				rx = Random.Range(1, m_DimX / 4);
				rz = Random.Range(1, m_DimX / 2);
				rx *= 2;
				rz *= 2;
				sx = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				sz = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				if(sx % 2 == 0){sx += 1;}
				if(sz % 2 == 0){sz += 1;}
				if(rx + sx > (m_DimX / 2) - 1)
				{
					rx = -100;
				}
				
				if(TryRoom(rx, rz, sx, sz))
				{
					rx = m_DimX - rx - 1;
					TryRoom(rx, rz, sx, sz);
					if(m_NumRoomsAdded >= m_NumRoomsRequired - 1)
						return;
				}
			}
			// Layout 3 keeps rooms in one quadrant and mirrors each success into the other three.
			// Stopping at the target minus 4 keeps the up to four rooms added per pass inside
			// m_RoomArray.
			if(m_RoomLayout == 3)
			{
				if(m_NumRoomsAdded >= m_NumRoomsRequired - 4)
					return;
				rx = Random.Range(1, m_DimX / 4);
				rz = Random.Range(1, m_DimX / 4);
				rx *= 2;
				rz *= 2;
				sx = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				sz = Random.Range(m_MinRoomSize, m_MaxRoomSize);
				if(sx % 2 == 0){sx += 1;}
				if(sz % 2 == 0){sz += 1;}
				if(rx + sx > (m_DimX / 2) - 1)
				{
					rx = -100;
				}
				if(rz + sz > (m_DimX / 2) - 1)
				{
					rz = -100;
				}
				if(TryRoom(rx, rz, sx, sz))
				{
					x = m_DimX - rx - 1;
					TryRoom(x, rz, sx, sz);
					z = m_DimX - rz - 1;
					TryRoom(rx, z, sx, sz);
					TryRoom(x, z, sx, sz);
				}
			}
		}
	}
	/// <summary>
	/// Runs once per placed room after all rooms exist, so the perimeter checks in TryExit see
	/// every neighbour.
	/// </summary>
	void AddExits()
	{
		for(int i = 0; i < m_NumRoomsAdded; i++)
		{
			TryExit(m_RoomArray[i].rx, m_RoomArray[i].rz, m_RoomArray[i].sx, m_RoomArray[i].sz);
		}
	}
	void TryExit(int rx, int rz, int sx, int sz)
	{
		bool flag = true;
		int cnt = 0;
		int maxtries = 3;
		int x = 0, z = 0;
		int px = 0, pz = 0;
		
		while(cnt < maxtries)
		{
			int oldx = Random.Range(rx - sx, rx + sx);
			int oldz = Random.Range(rz - sz, rz + sz);
			int w;
			
			// Doorways sit at an even offset from the centre along the side. With sx 5, px is 2
			// and the offset is -4, -2, 0 or 2, because the integer upper bound is exclusive.
			oldx = rx;
			oldz = rz;
			
			px = sx/2;
			pz = sz/2;
			
			oldx += (2 * Random.Range(-px, px ));
			oldz += (2 * Random.Range(-pz, pz ));
			
			// w chooses the side. A doorway is refused if the cell outside it is another room's
			// perimeter, or if it would touch or repeat an existing doorway. Each of the three
			// attempts is independent, so a room gets zero to three doorways.
			w = Random.Range(0, 4);
			if(w == 0){x = rx - sx; z = oldz;}
			if(w == 1){x = rx + sx; z = oldz;}
			if(w == 2){x = oldx; z = rz - sz;}
			if(w == 3){x = oldx; z = rz + sz;}
			flag = true;
			if(w == 0 && m_MapArray[x - 1,z] == perimeter){flag = false;}
			if(w == 1 && m_MapArray[x + 1,z] == perimeter){flag = false;}
			if(w == 2 && m_MapArray[x,z - 1] == perimeter){flag = false;}
			if(w == 3 && m_MapArray[x,z + 1] == perimeter){flag = false;}
				
			cnt++;
			
			if(m_MapArray[x - 1, z] == doorway){flag = false;}
			if(m_MapArray[x + 1, z] == doorway){flag = false;}
			if(m_MapArray[x, z - 1] == doorway){flag = false;}
			if(m_MapArray[x, z + 1] == doorway){flag = false;}
			if(m_MapArray[x, z] == doorway){flag = false;}
			
			if(flag)
			{
				m_MapArray[x, z] = doorway;	
			}
		}
	}	
	/// <summary>
	/// Fails at once if any cell of the square, perimeter included, lies outside the grid. It also
	/// fails if any cell is room, perimeter, corridor or blocked. On success it records the room,
	/// fills the square and returns true.
	/// </summary>
	bool TryRoom(int rx, int rz, int sx, int sz)
	{
		bool flag = true;
		int x,z,tx,tz;
		for(x=-sx;x<=sx;x++)
		{
			for(z=-sz;z<=sz;z++)
			{
				tx = rx + x;
				tz = rz + z;
				if(tz < 0)
				{
					return false;
				}
				if(tx < 0)
				{
					return false;
				}
				if(tz >= m_DimZ)
				{
					return false;
				}
				if(tx >= m_DimX)
				{
					return false;
				}
				if(m_MapArray[tx, tz] >= room && m_MapArray[tx, tz] <= perimeter)
				{
					flag = false;
				}
				if(m_MapArray[tx, tz] == corridor)
				{
					flag = false;
				}
				if(m_MapArray[tx, tz] == blocked)
				{
					flag = false;
				}
			}
		}
		if(!flag)
		{
			return false;
		}
		m_RoomArray[m_NumRoomsAdded] = new C_Room();
		m_RoomArray[m_NumRoomsAdded].rx = rx;
		m_RoomArray[m_NumRoomsAdded].rz = rz;
		m_RoomArray[m_NumRoomsAdded].sx = sx;
		m_RoomArray[m_NumRoomsAdded].sz = sz;
		
		float hei = 0;
		// Draws of 51..99 (49 in 100) give a raised plateau between 0.5 and 8; the rest stay at
		// height 0.
		if(Random.Range(0,100) > 50){hei = Random.Range(.5f, 8);}
		for(x=-sx;x<=sx;x++)
		{
			for(z=-sz;z<=sz;z++)
			{
				tx = rx + x;
				tz = rz + z;
				// Each pass writes the room index, then the four border cells on its row and
				// column, so any ring cell that got the index is overwritten with perimeter in the
				// same pass. The height covers the whole square, ring included, which is how
				// doorways inherit the room height.
				m_MapArray[rx + x, rz + z] = m_NumRoomsAdded;
				m_MapArray[rx - sx, tz] = perimeter;
				m_MapArray[tx, rz - sz] = perimeter;
				m_MapArray[rx + sx, tz] = perimeter;
				m_MapArray[tx, rz + sz] = perimeter;
				m_HeightMapArray[rx + x, rz + z] = hei;
			}
		}
		m_NumRoomsAdded++;
		return true;
	}
	/// <summary>
	/// Paints each cell code divided by 255 as a shade of grey, so empty (255) is white and room 3
	/// is nearly black. It then applies the texture and binds it as "_pixelmap" on this object's
	/// material.
	/// </summary>
	void MakeTexture()
	{
		Color col;
		float cc = 0;
		
		for(int x=0; x < m_DimX; x++)
		{
			for(int z=0; z < m_DimZ; z++)
			{
				cc = m_MapArray[x,z];
				cc /= 255;
				col = new Color(cc,cc,cc);
				m_PixMapTexture.SetPixel(x, z, col);
			}
		}
		
		m_PixMapTexture.Apply();
		renderer.material.SetTexture("_pixelmap", m_PixMapTexture);
	}
	/// <summary>
	/// Only randomizes the parameters; the map changes when Regenerate next runs, for example
	/// through "See Changes". Each minimum and maximum is drawn independently.
	/// </summary>
	void RandRegenerate()
	{
		m_NumRoomsRequired 	= Random.Range(2, 50);
		m_MaxRoomSize 		= Random.Range(2, 10);
		m_MinRoomSize 		= Random.Range(1, 10);
		m_CorridorBranch 	= Random.Range(1, 100);
		m_CorridorType 		= Random.Range(1, 5);
		m_RoomLayout 		= Random.Range(1, 5);
		m_NumTowers 		= Random.Range(1, 200);
		m_MinTowerHeight 	= Random.Range(0, 10);
		m_MaxTowerHeight 	= Random.Range(1, 20);

		m_MinTowerX 		= Random.Range(1, 50);
		m_MaxTowerX 		= Random.Range(1, 50);
		m_MinTowerZ 		= Random.Range(1, 50);
		m_MaxTowerZ 		= Random.Range(1, 50);
	}
	/// <summary>
	/// Sets the flag before calling Play on the C_MenuHandler of the object named "MenuHandler".
	/// </summary>
	void PlayThisWorld()
	{
		m_PlayThisWorld = true;
		GameObject.Find("MenuHandler").GetComponent<C_MenuHandler>().Play();
	}
	/// <summary>
	/// Draws only in the first scene, and the toggle button appears only after at least one
	/// completion. The left column holds the plateau, path and button controls; topval and xpos
	/// then reset for the tower column. Slider values are truncated to int, except the tower
	/// heights.
	/// </summary>
	void OnGUI()
	{
		float topval = 170;
		float xpos = Screen.width - 240;
		if(Application.loadedLevel > 0)
		{
			return;
		}
		if(C_Persist.m_Instance != null)
		{
			if(C_Persist.m_Instance.m_TimesCompleted >= 1)
			{
				if(GUI.Button(new Rect(xpos + 10, topval - 22, 200, 20), "Toggle Tools"))
					m_ShowTools = !m_ShowTools;
			}
		}
		if(!m_ShowTools)
			return;
		
		GUI.Label(new Rect(xpos - 12, topval - 5, 300, 500), m_pMenuTex);
		
		GUI.Label(new Rect(xpos, topval, 200, 30), "Generator Parameters");
		GUI.Label(new Rect(xpos, topval + 2, 200, 30), "________________________________");
		
		topval += 30;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Plateaus");
		topval += 30;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Number " + m_NumRoomsRequired);
		m_NumRoomsRequired = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_NumRoomsRequired, 2, 100);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Max Size " + m_MaxRoomSize);
		m_MaxRoomSize = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MaxRoomSize, 1, 10);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Min Size " + m_MinRoomSize);
		m_MinRoomSize = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MinRoomSize, 1, 10);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Layout " + m_RoomLayout);
		m_RoomLayout = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_RoomLayout, 1, 5);
		
		topval += 50;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Pathways");
		topval += 30;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Branch Chance " + m_CorridorBranch);
		m_CorridorBranch = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_CorridorBranch, 1, 100);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Path Type " + m_CorridorType);
		m_CorridorType = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_CorridorType, 1, 5);
		
		topval += 40;
		topval += 10;
		if(GUI.Button(new Rect(xpos, topval, 200, 20), "Randomize Values"))
		{
			RandRegenerate();
		}
		topval += 40;
		if(GUI.Button(new Rect(xpos, topval, 200, 20), "See Changes"))
		{
			Regenerate();
		}
		topval += 40;
		if(GUI.Button(new Rect(xpos, topval, 200, 20), "Play This World"))
		{
			PlayThisWorld();
		}		
		topval = 170;
		xpos += 120;
		topval += 30;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Towers");
		topval += 30;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Number " + m_NumTowers);
		m_NumTowers = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_NumTowers, 0, 200);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Min Height " + m_MinTowerHeight);
		m_MinTowerHeight = GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MinTowerHeight, 0, 10);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Max Height " + m_MaxTowerHeight);
		m_MaxTowerHeight = GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MaxTowerHeight, 0, 20);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Min Size X " + m_MinTowerX);
		m_MinTowerX = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MinTowerX, 1, 50);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Max Size X " + m_MaxTowerX);
		m_MaxTowerX = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MaxTowerX, 1, 50);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Min Size Z " + m_MinTowerZ);
		m_MinTowerZ = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MinTowerZ, 1, 50);
		topval += 40;
		GUI.Label(new Rect(xpos, topval, 200, 30), "Max Size Z " + m_MaxTowerZ);
		m_MaxTowerZ = (int) GUI.HorizontalSlider(new Rect(xpos, topval + 20,100, 10), m_MaxTowerZ, 1, 50);
		topval += 40;
	}
}
