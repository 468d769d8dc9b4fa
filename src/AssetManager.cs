using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The UI's prefabs, built in code: every property or call gives a new object (a text in one of the three font
	/// sizes, or a nine-sliced frame named after its prefab).
	/// </summary>
	public static class AssetManager
	{
		public static GameObject TinyFontInstance { get { return NewFont("TinyFont"); } }
		public static GameObject SmallFontInstance { get { return NewFont("SmallFont"); } }
		public static GameObject MediumFontInstance { get { return NewFont("MediumFont"); } }

		public static GameObject BuildingBackplateInstance { get { return NewBorder("Prefabs/BuildingBackplate"); } }

		/// <summary>The brown face ViewGenericButton takes in place of its usual one.</summary>
		public static GameObject BrownButtonPrefab { get { return NewBorder("Prefabs/BrownButton"); } }

		/// <summary>A dialog frame that already carries a collision helper.</summary>
		public static GameObject GenericDialogInstance
		{
			get
			{
				GameObject GO = NewBorder("Prefabs/GenericDialog");
				GO.AddComponent<exCollisionHelper>();
				return GO;
			}
		}

		/// <summary>A nine-sliced frame for the prefab at PrefabPath, named after it and showing its sprite.</summary>
		public static GameObject NewBorder(string PrefabPath)
		{
			GameObject GO = new GameObject(PrefabPath.Substring(PrefabPath.LastIndexOf('/') + 1));
			GO.AddComponent<exSpriteBorder>().spriteName = GO.name;
			return GO;
		}

		static GameObject NewFont(string Name)
		{
			GameObject GO = new GameObject(Name);
			GO.AddComponent<exSpriteFont>();
			return GO;
		}
	}
}
