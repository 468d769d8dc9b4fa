// Stand-in for the game engine's (UnityEngine) assets: Resources, TextAsset, and blank placeholders for art, prefabs, materials and sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>A blank texture, named after its resource path.</summary>
	public class Texture : Object
	{
		public int width = 1, height = 1;
		public FilterMode filterMode;
	}
	public class Texture2D : Texture { }

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
		public Shader shader;
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
	}

	/// <summary>A silent clip named after its resource path.</summary>
	public class AudioClip : Object
	{
		public float length = 1;
	}

	/// <summary>
	/// The game's data: text assets are read from the Resources folder beside the program (path.xml, .txt or .json).
	/// Everything else is a blank placeholder named after its path: a prefab under Prefabs/ is an empty inactive
	/// game object, a path naming a material is a Material, anything else a Texture2D; a typed load gives that type.
	/// </summary>
	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if (TextFile(path) != null) return Load(path, typeof(TextAsset));
			if (path.StartsWith("Prefabs/")) return Load(path, typeof(GameObject));
			if (path.Contains("Material")) return Load(path, typeof(Material));
			return Load(path, typeof(Texture2D));
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (Loaded.TryGetValue(key, out o) && o != null) return o;
			if (type == typeof(TextAsset))
			{
				string file = TextFile(path);
				if (file == null) return null;
				o = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			else if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(Path.GetFileName(path));
				go.SetActive(false);
				Object.DontDestroyOnLoad(go);
				o = go;
			}
			else
			{
				o = (Object)Activator.CreateInstance(type);
				o.name = Path.GetFileName(path);
			}
			Loaded[key] = o;
			return o;
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f))).ToArray();
		}

		static string TextFile(string path)
		{
			foreach (string ext in new[] { ".xml", ".txt", ".json", ".bytes" })
			{
				string f = Path.Combine(Root, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}
	}
}
