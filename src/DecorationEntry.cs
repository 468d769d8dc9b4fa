using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Plain record holding a decoration's sprite, name, value, offset and scale.
	/// </summary>
	internal class DecorationEntry
	{
		public string Sprite;
		public string Name;
		public string Value;
		
		public Vector3 Offset;
		
		public float Scale;
		
		public DecorationEntry (string s, string n, string v, Vector3 o, float sc)
		{
			this.Sprite = s;
			this.Name = n;
			this.Value = v;
			
			this.Offset = o;
			
			this.Scale = sc;
		}
	}
}
