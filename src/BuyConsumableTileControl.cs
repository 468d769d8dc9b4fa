/*
 * Builds a 270 by 290 store tile for one consumable from its blueprint, all in the constructor. A
 * backplate border is resized, given a mesh collider and named with the item's TapCommand string.
 * The item image with its background, the display name and the store price are then parented to
 * it. The blueprint's DisplayName, StorePrice and Image tags supply the text and sprite, and each
 * is empty when absent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QualeVel
{
	class BuyConsumableTileControl : ViewControl
	{
		private Dictionary<string, exSpriteFont> ResourceTexts = new Dictionary<string,exSpriteFont>();
		private Dictionary<string, int> ResourceCosts = new Dictionary<string,int>();

		private string Command;
		public ActorBlueprint Blueprint;
		public BuyConsumableTileControl(string Item, ViewControlAnchor _Anchor, Vector3 _Offset)
		{
			Blueprint = ActorFactory.Factory.Blueprints[Item];
			Command = "TapCommand-BuyConsumable:" + Item;

			// Commit applies the new size before the collider is built. ForceUpdateMesh then
			// writes the border mesh into the collider's shared mesh, so the collider uses the
			// resized shape.
			GameObject BorderSprite = AssetManager.BuildingBackplateInstance;
			BorderSprite.GetComponent<exSpriteBorder>().width = 270;
			BorderSprite.GetComponent<exSpriteBorder>().height = 290;
			BorderSprite.GetComponent<exSpriteBorder>().Commit();
			BorderSprite.AddComponent<exCollisionHelper>();
			BorderSprite.GetComponent<exCollisionHelper>().autoResizeCollision = true;
			BorderSprite.GetComponent<exCollisionHelper>().AddMeshCollider();
			BorderSprite.GetComponent<exSpriteBorder>().ForceUpdateMesh(BorderSprite.GetComponent<MeshCollider>().sharedMesh);

			string sTitle = Blueprint.GetTag("DisplayName", string.Empty);
			string sCost = Blueprint.GetTag("StorePrice", string.Empty);
			string sImage = Blueprint.GetTag("Image", string.Empty);

			// Evaluates to -105, the y of the price text's bottom edge within the plate.
			float CostPosition = -120 + (15);

			GameObject iSprite = SpriteManager.Instance.CreateSprite(sImage);
			BorderSprite.name = Command;
			iSprite.transform.parent = BorderSprite.transform;
			iSprite.transform.localPosition = new Vector3(0.0f, 10, -2.0f);
			// The item sprite, title and price each start with their renderer disabled.
			iSprite.renderer.enabled = false;
			iSprite.GetComponent<exSprite>().anchor = exPlane.Anchor.MidCenter;


			GameObject BGSprite = SpriteManager.Instance.CreateSprite("TownUIAtlas1,deco_bg");
			BGSprite.transform.parent = iSprite.transform;
			BGSprite.transform.localPosition = new Vector3(0, -64, 1.0f);
			AddElement("ItemBackground", BGSprite, false);



			GameObject txtObj = AssetManager.SmallFontInstance;
			txtObj.GetComponent<exSpriteFont>().text = sTitle;
			txtObj.transform.parent = BorderSprite.transform;
			txtObj.transform.localPosition = new Vector3(0, 120, -5);
			txtObj.renderer.enabled = false;

			AddElement("ItemTitle", txtObj, false);


			GameObject goldObj = AssetManager.MediumFontInstance;
			// Anchored bottom-left at x -100, the price text extends rightward from near the
			// plate's left edge.
			goldObj.GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
			goldObj.GetComponent<exSpriteFont>().anchor = exPlane.Anchor.BotLeft;
			goldObj.transform.parent = BorderSprite.transform;
			goldObj.transform.localPosition = new Vector3(-100, CostPosition, -10);
			goldObj.GetComponent<exSpriteFont>().text = sCost;
			goldObj.renderer.enabled = false;
			AddElement("GoldReadout", goldObj, false);

			Anchor = _Anchor;
			AddElement("Plate", BorderSprite, false);
			// Width and Height are read back from the border, so they match the 270 and 290 set
			// above.
			Width = BorderSprite.GetComponent<exSpriteBorder>().width;
			Height = BorderSprite.GetComponent<exSpriteBorder>().height;

			Offset = _Offset;
		}

		/// <summary>
		/// Same affordability tint as the ability tile: red when the player's resource is below the
		/// cost, white otherwise.
		/// </summary>
		public override void OnEnabled()
		{
			foreach (string key in ResourceTexts.Keys)
			{
				if (Rules.GetResource(key) < ResourceCosts[key])
				{
					ResourceTexts[key].topColor = new Color(0.8f, 0.2f, 0.2f);
					ResourceTexts[key].botColor = new Color(0.8f, 0.2f, 0.2f);
				}
				else
				{
					ResourceTexts[key].topColor = new Color(1f, 1f, 1f);
					ResourceTexts[key].botColor = new Color(1f, 1f, 1f);
				}
			}
		}
	}
}
