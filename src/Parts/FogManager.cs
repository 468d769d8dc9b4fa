/*
 * Keeps a static registry of fog layers and of lit actors, and passes level, visibility and
 * per-frame events on to every layer in list order. CreateFogObject builds a layer of the
 * requested kind and sizes a vertex-coloured plane around the map with a border of extra quads. It
 * then adds the plane's world offset into the vertex array the layer keeps, and registers the
 * layer. ClearFogObjects destroys the layers' scene objects and starts both lists empty.
 * FrameUpdate first drops destroyed or dead lit actors, then lets each layer update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QualeVel;

namespace QualeVel.Parts
{
	public static class FogManager
	{
		public static List<FogLayer> FogObjects = new List<FogLayer>();
		public static List<Actor> LitActors = new List<Actor>();
		public static void CreateFogObject(int QuadsWide, int QuadsHigh, float ZPos, string Image, FogLayerType Type)
		{
			FogLayer F = null;
			if (Type == FogLayerType.Cloud)
			{ 
				F = new CloudLayer();
			}
			if (Type == FogLayerType.Darkness)
			{
				F = new DarknessLayer();  
				// Darkness and fog of war get 18 extra map quads of margin on each axis; a cloud
				// layer leaves Border at the layer's default.
				F.Border = 18;
			}
			if (Type == FogLayerType.FogOfWar)
			{
				F = new FogOfWarLayer();  
				F.Border = 18;
			}

			F.Size = 64;
			// Each bordered map quad becomes five fog quads. For example, a 10-wide darkness map
			// gives (10+18)*5 = 140 quads across, and the plane below is 140*16 = 2240 units wide.
			F.QW = (QuadsWide+F.Border) * 5;
			F.QH = (QuadsHigh+F.Border) * 5;
			
			Debug.Log(QuadsWide+"x"+QuadsHigh);

			Vector3[] vertices;
			F.FogObject = Geometry.CreatePlane2(out vertices, F.QW * 16, F.QH * 16, F.QW, F.QH, Geometry.Plane2AnchorPoint.BottomLeft, Geometry.Plane2Orientation.Vertical, null);
			F.FogObject.name = "__!fog";
			// Centres the bordered area on the origin. Size/2 is 32, so in the 10-wide example the
			// plane starts at x = -32*28 = -896.
			F.FogObject.transform.position = new Vector3(-(F.Size/2)*(QuadsWide+F.Border), -(F.Size/2)*(QuadsHigh+F.Border), ZPos);

			if (Type == FogLayerType.FogOfWar)
			{
				F.FogObject.transform.position += new Vector3(0, -12, 100);
			}
			// The plane's vertices are in local space, and adding the final position stores
			// world-space positions. This has to run after the fog-of-war shift so that the shift
			// is included.
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i] += F.FogObject.transform.position;	
			}
			F.Verticies = vertices;
			F.FogObject.renderer.material.mainTexture = (Texture)Resources.Load(Image);
			F.FogObject.renderer.material.shader = Shader.Find("Unlit Transparent Vertex Colored");
			F.FogMesh = F.FogObject.GetComponent<MeshFilter>().mesh;
			F.OnCreate();
			FogObjects.Add(F);
		}
		public static void BeginLevel()
		{
			foreach (FogLayer L in FogObjects)
			{
				L.BeginLevel();	
			}
		}
		public static void ClearFogObjects()
		{
			foreach (FogLayer l in FogObjects)
			{
				if (l.FogObject != null)
				{
					l.Destroy();
				}
			}
			// Fresh lists replace the old ones rather than being cleared, and lit actors are
			// forgotten along with the layers.
			FogObjects = new List<FogLayer>();
			LitActors = new List<Actor>();
		}
		public static void CellVisChange(int x, int y, bool Vis)
		{
			foreach(FogLayer L in FogObjects)
			{
				L.CellVisChange(x, y, Vis);	
			}
		}
		public static void AddObject(Actor A)
		{
			// Only actors tagged Lit are tracked, and adding the same actor again has no effect.
			if (A.HasTag("Lit") && !LitActors.Contains(A))
			{
				LitActors.Add(A);	
			}
		}
		public static void RemoveActor(Actor A)
		{
			foreach (FogLayer FL in FogObjects)
			{
				FL.ObjectRemoved(A);	
			}
			LitActors.Remove(A);
		}
		public static void FrameUpdate()
		{
			// Outside the dungeon view, neither pruning nor layer updates happen.
			if (ViewManager.Manager.CurrentView.ViewID != "Dungeon")
			{	
				return;
			}
			// RemoveActor changes LitActors, and a List can't be changed while foreach walks it.
			// So each removal breaks out, and the scan starts over until a full pass removes
			// nothing.
			bool removed = true;
			while (removed)
			{
				removed = false;
				foreach (Actor A in LitActors)
				{
					if (A.bDestroyed || A.Dead)
					{
						FogManager.RemoveActor(A);	
						removed = true;
						break;
					}
				}
			}
			foreach (FogLayer L in FogObjects)
			{
				L.FrameUpdate();	
			}
		}	 
	}
}
