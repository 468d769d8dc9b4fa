/*
 * Plain data holder: the constructor copies its five arguments into public fields, which any code
 * may change afterwards.
 */
using UnityEngine;

namespace QualeVel
{
	internal class DecorationEntry
	{
		public string Sprite;
		public string Name;
		public string Value;
		
		public Vector3 Offset;
		
		public float Scale;
		
		public DecorationEntry (string _Sprite, string _Name, string _Value, Vector3 _Offset, float _Scale)
		{
			this.Sprite = _Sprite;
			this.Name = _Name;
			this.Value = _Value;
			
			this.Offset = _Offset;
			
			this.Scale = _Scale;
		}
	}
}
