/*
 * Holds the damage dice string that BlueSlimePuddle rolls on contact.
 */
using System;
using Wintellect.PowerCollections;
namespace QualeVel.Parts
{
	public class Slime : IPart
	{
		public String Damage = "0";

		public Slime() : base()
		{
		}
	}
}
