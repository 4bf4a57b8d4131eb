// Stand-in for the Unity engine: meshes, renderers, colliders, lights, cameras and sound. It
// renders nothing and plays nothing; it keeps what it was given for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];

		/// <summary>
		/// Appends each instance's mesh, moved by its transform; instances with no mesh are
		/// skipped.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// mergeSubMeshes is ignored, since a mesh here has no submeshes; Unity merges or keeps
			// them by that flag.
			List<Vector3> allVertices = new List<Vector3>();
			List<Vector3> allNormals = new List<Vector3>();
			List<int> allTriangles = new List<int>();
			foreach (CombineInstance instance in combine)
			{
				if (instance.mesh == null)
				{
					continue;
				}
				int first = allVertices.Count;
				foreach (Vector3 vertex in instance.mesh.vertices)
				{
					allVertices.Add(useMatrices ? instance.transform.MultiplyPoint(vertex) : vertex);
				}
				foreach (Vector3 normal in instance.mesh.normals)
				{
					allNormals.Add(useMatrices ? instance.transform.MultiplyVector(normal).normalized : normal);
				}
				foreach (int index in instance.mesh.triangles)
				{
					allTriangles.Add(first + index);
				}
			}
			vertices = allVertices.ToArray();
			normals = allNormals.ToArray();
			triangles = allTriangles.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			// Gives the shared mesh itself, so edits here reach every user of the mesh; Unity's
			// mesh getter first swaps in a copy owned by this filter.
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[1];
		public bool castShadows = true;

		public Material material
		{
			// Reads the first shared material, which is null until one is set; Unity's material
			// getter makes a copy for this renderer.
			get { return sharedMaterials[0]; }
			set { sharedMaterials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		public Vector2 mainTextureOffset;

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			return m_Colors.GetValueOrDefault(propertyName);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}
	}

	public class Texture : Object
	{
	}

	public enum TextureFormat
	{
		RGB24
	}

	public enum FilterMode
	{
		Point
	}

	public class Texture2D : Texture
	{
		int m_Width;
		Color[] m_Pixels;
		public FilterMode filterMode;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			m_Pixels[y * m_Width + x] = color;
		}

		/// <summary>
		/// Does nothing; Unity uploads the set pixels to the GPU here.
		/// </summary>
		public void Apply()
		{
		}
	}

	public class Collider : Component
	{
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>
		/// The nearest of the mesh's triangles, in world space, that the ray meets within the
		/// distance, from either side.
		/// </summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (sharedMesh == null)
			{
				return false;
			}
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3 direction = ray.direction.normalized;
			bool found = false;
			int[] triangles = sharedMesh.triangles;
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = toWorld.MultiplyPoint(sharedMesh.vertices[triangles[i]]);
				Vector3 edge1 = toWorld.MultiplyPoint(sharedMesh.vertices[triangles[i + 1]]) - a;
				Vector3 edge2 = toWorld.MultiplyPoint(sharedMesh.vertices[triangles[i + 2]]) - a;
				Vector3 p = Vector3.Cross(direction, edge2);
				float det = Vector3.Dot(edge1, p);
				if (det > -1e-7f && det < 1e-7f)
				{
					continue;
				}
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				Vector3 q = Vector3.Cross(s, edge1);
				float v = Vector3.Dot(direction, q) / det;
				float t = Vector3.Dot(edge2, q) / det;
				if (u < 0 || v < 0 || u + v > 1 || t < 0 || t > distance || (found && t >= hitInfo.distance))
				{
					continue;
				}
				found = true;
				hitInfo.distance = t;
				hitInfo.point = ray.origin + direction * t;
			}
			return found;
		}
	}

	public enum LightShadows
	{
		Soft
	}

	public class Light : Behaviour
	{
		public Color color;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Every clip played, in order.
		/// </summary>
		public List<AudioClip> m_Played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip)
		{
			m_Played.Add(clip);
		}
	}

	public static class RenderSettings
	{
		public static Color fogColor;
		public static float fogDensity;
	}
}
