using UnityEngine;
using System.Collections.Generic;


namespace QualeVel {
	// A simple sprite.  Used in the game, in a few places.  This implementation creates
	// quads.  exSprite is generally preferable.
	public class DumbSprite : MonoBehaviour {

		// Creating new meshes is an expensive operation, so reuse those that
		// we've already created.
		static Dictionary<string, Mesh> MeshCache = new Dictionary<string, Mesh>();

		// Every DumbSprite shares the same material/shader. Obviously, quite nice.
		static Material SpriteMaterial = null;

        // Holds the mesh for this dumb sprite.
        public Mesh _Mesh;

        public int Width;
        public int Height;

		// The color of this sprite.  Sets each vert in the sprite to a specific color when updated.
		public Color _Color {
			// Reads only the first vertex color; the setter keeps all four the same, so one sample
			// stands for the whole sprite.
			get {
				return _Mesh.colors[0];
			}
			set {
				Color[] cols = new Color[4];

				// A quad has exactly four vertices, so four colors match the vertex count the mesh
				// expects.
				for (int i = 0; i < 4; i++) {
					cols[i] = value;
				}

                _Mesh.colors = new Color[4];
				_Mesh.colors = cols;

			}

		}


		/// <summary>
		/// Clears only the shared static material; the next LoadImage reloads it from Resources.
		/// </summary>
		public void Dispose () {
			if (SpriteMaterial != null) {
				SpriteMaterial = null;
			}
		}





		// Loads an image, creates a mesh, etc.
		public void LoadImage(string FileName) {

			// Add the necessary mesh filter/rendering components if not already found.
			if (gameObject.GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
			if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();

			MeshFilter filter = gameObject.GetComponent<MeshFilter>();
			MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
			
			// If we've never initialized our material/shader, do that.
			if (SpriteMaterial == null) SpriteMaterial = Resources.Load("Materials/Texture") as Material;
			mr.material = SpriteMaterial;

			
			// Load our texture
            Texture tex = (Texture)Resources.Load(FileName);

            // Set our texture onto our GameObject's renderer
            mr.material.mainTexture = tex;
			// Sets the filter mode on the shared texture asset, not on a copy.
			mr.material.mainTexture.filterMode = FilterMode.Trilinear;

			Width = tex.width;
			Height = tex.height;


			// See if we have a cached mesh (do not recreate them)
			if (MeshCache.ContainsKey(FileName)) {
				filter.mesh = MeshCache[FileName];

			}

			else {
				// Quad is built in pixel units: a 64x32 texture gives X from -31.5 to 32.5 and Y
				// from -15.5 to 16.5, centred on the object with a half-pixel shift.
				Mesh m = new Mesh();

                Width = mr.material.mainTexture.width;
                Height = mr.material.mainTexture.height;
                float Xofs = 0.5f;
                float Yofs = 0.5f - (Height/2f);

						m.name = "a mesh!";
						m.vertices = new Vector3[]{
							new Vector3(-Width/2f + Xofs, Yofs,0),
							new Vector3(Width - Width/2f + Xofs,Yofs,0),
							new Vector3(-Width/2f + Xofs,Height + Yofs, 0),
							new Vector3(Width - Width/2f + Xofs,Height + Yofs, 0)
							
						};
						m.uv = new Vector2[]{
							new Vector2(0,0),
							new Vector2(1,0),
							new Vector2(0,1),
							new Vector2(1,1)

						};
						
						m.normals = new Vector3[]{
							Vector3.forward,
							Vector3.forward,
							Vector3.forward,
							Vector3.forward
						};
						
						// Two triangles (2,1,0) and (1,2,3) share the 1-2 diagonal and cover the
						// whole quad.
						m.triangles = new int[]{
							2,1,0,1,2,3
						};
						
						filter.mesh = m;

				// Cached by file name, so every later sprite with the same name shares this mesh,
				// and any edit to its colors reaches all of them.
				MeshCache.Add(FileName, m);
						
			}


			// Fill out our _mesh property.
            _Mesh = filter.mesh;



			// Default colors are pure white.
			_Color = new Color(1, 1, 1, 1);


			// And reset our GameObject's name property.
			gameObject.name = "_sprite_" + FileName;


		}


	}

}
