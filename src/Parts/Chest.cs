/*
 * Plain data for a chest: opened flag, amount and type.
 */
using System;
using QualeVel.Particles;

namespace QualeVel.Parts
{
	public class Chest : IPart
	{
		public bool Opened = false;
		public int Amount = 1;
		public string Type = "Normal";
		
		public Chest()
		{
		}
	}
}
