/*
 * Builds a shop tile for one building blueprint, entirely in the constructor. The tile is a 270 by
 * 290 collidable backplate holding the building sprite, its background and its name. For each
 * JewelCost or GoldCost tag it also gets a half-scale icon with the cost beside it. The plate and
 * its main sprites all take the name "TapCommand-BuyBuilding:" plus the building key. Costs are
 * parsed once into ResourceCosts, with their text objects kept in ResourceTexts under the same
 * key. OnEnabled uses both to recolour each readout against the player's current resources
 * whenever the tile is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace QualeVel
{
	class BuyBuildingTile :ViewControl
	{
        /// <summary>
        /// This is the shared name given to each tappable part of the tile.
        /// </summary>
        string Command;
        /// <summary>
        /// Keys are "Jewel" or "Gold". The same keys are passed to Rules.GetResource and index
        /// ResourceCosts, so both dictionaries must gain entries together.
        /// </summary>
        private Dictionary<string, exSpriteFont> ResourceTexts = new Dictionary<string, exSpriteFont>();
        private Dictionary<string, int> ResourceCosts = new Dictionary<string, int>();
        public BuyBuildingTile(string Building,ViewControlAnchor _Anchor,Vector3 _Offset)
		{
            Command = "TapCommand-BuyBuilding:" + Building;

			GameObject TilePlate = AssetManager.BuildingBackplateInstance;
            TilePlate.name = Command;
			// Commit applies the size before the collision helper builds its box, so the collider
			// matches 270 by 290.
			TilePlate.GetComponent<exSpriteBorder> ().width = 270;
			TilePlate.GetComponent<exSpriteBorder> ().height = 290;
			TilePlate.GetComponent<exSpriteBorder> ().Commit ();
			TilePlate.AddComponent<exCollisionHelper> ();
			TilePlate.GetComponent<exCollisionHelper> ().autoResizeCollision = true;
			TilePlate.GetComponent<exCollisionHelper> ().AddBoxCollider ();
			TilePlate.GetComponent<exCollisionHelper> ().UpdateCollider ();

			// The blueprint must carry an Image_Default tag, because the Tags indexer is used
			// directly here with no default.
			GameObject BuildingImage = SpriteManager.Instance.CreateSprite (ActorFactory.Factory.Blueprints[Building].Tags["Image_Default"]);
            BuildingImage.name = Command;
			BuildingImage.transform.parent = TilePlate.transform;
			BuildingImage.transform.localPosition = new Vector3 (0, 10, -2);
			// Sprites are created with their renderer off. They are added as elements or parented
			// to the plate, not shown here.
			BuildingImage.renderer.enabled = false;
			BuildingImage.GetComponent<exSprite> ().anchor = exPlane.Anchor.MidCenter;

            AddElement("ItemImage", BuildingImage, false);

			GameObject ItemBackground = SpriteManager.Instance.CreateSprite ("TownUIAtlas1,deco_bg");
            ItemBackground.name = Command;
			// The background is parented to the building sprite, so it moves with it and sits 64
			// below its centre.
			ItemBackground.transform.parent = BuildingImage.transform;
			ItemBackground.transform.localPosition = new Vector3 (0, -64, 1);
            AddElement("ItemBackground", ItemBackground, false);

			GameObject BuildingName = AssetManager.MediumFontInstance;
            BuildingName.name = Command;
			BuildingName.GetComponent<exSpriteFont>().text = Building;
			BuildingName.transform.parent = TilePlate.transform;
			// The name sits 120 above the plate centre, and the cost rows start 105 below it.
			BuildingName.transform.localPosition = new Vector3 (0, 120, -5);
			BuildingName.renderer.enabled = false;

            AddElement("ItemTitle", BuildingName, false);

			//Price text 
			float yInitialOffset = -105;

            // Jewel and gold readouts both use x -100; with both costs the gold one sits a row
            // below the jewel one.
            if (ActorFactory.Factory.Blueprints[Building].Tags.ContainsKey("JewelCost"))
            {
                GameObject JewelIcon = SpriteManager.Instance.CreateSprite("TownUIAtlas1,icon_diamond");
                JewelIcon.GetComponent<exSprite>().ppfScale = new Vector2(.5f, .5f);
                JewelIcon.transform.parent = TilePlate.transform;

                // Icons and cost texts are parented to the plate but are not registered as
                // elements.
                JewelIcon.transform.localPosition = new Vector3(-100, yInitialOffset, -10);
                JewelIcon.name = "Readout-Jewels";
                JewelIcon.renderer.enabled = false;

                // DRAW A LABEL FOR THE INFORMATION

                GameObject JewelText = AssetManager.MediumFontInstance;
                JewelText.GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
                JewelText.GetComponent<exSpriteFont>().anchor = exPlane.Anchor.BotLeft;
                JewelText.transform.parent = TilePlate.transform;
                // The text starts 24 to the right of its icon, at x -76. It is anchored
                // bottom-left, so the digits grow rightwards.
                JewelText.transform.localPosition = new Vector3(JewelIcon.transform.localPosition.x + 24, yInitialOffset, -1);

                JewelText.GetComponent<exSpriteFont>().text = ActorFactory.Factory.Blueprints[Building].GetTag("JewelCost",string.Empty);
                JewelText.renderer.enabled = false;
                ResourceTexts.Add("Jewel", JewelText.GetComponent<exSpriteFont>());
                // The tag is known to be present here, so a non-numeric value makes
                // Convert.ToInt32 throw and stops the tile from being built.
                ResourceCosts.Add("Jewel", Convert.ToInt32(ActorFactory.Factory.Blueprints[Building].GetTag("JewelCost", string.Empty)));
                // This moves the gold row 30 lower, to -135, but only when a jewel row exists.
                yInitialOffset -= 30;
            }

            if (ActorFactory.Factory.Blueprints[Building].Tags.ContainsKey("GoldCost"))
            {
                GameObject GoldIcon = SpriteManager.Instance.CreateSprite("TownUIAtlas1,icon_coin");
                GoldIcon.GetComponent<exSprite>().ppfScale = new Vector2(.5f, .5f);
            GoldIcon.transform.parent = TilePlate.transform;

                GoldIcon.transform.localPosition = new Vector3(-100, yInitialOffset, -10);
                GoldIcon.name = "Readout-Gold";
                GoldIcon.renderer.enabled = false;

                // DRAW A LABEL FOR THE INFORMATION

                GameObject GoldText = AssetManager.MediumFontInstance;
                GoldText.GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
                GoldText.GetComponent<exSpriteFont>().anchor = exPlane.Anchor.BotLeft;
                GoldText.transform.parent = TilePlate.transform;
                GoldText.transform.localPosition = new Vector3(GoldIcon.transform.localPosition.x + 24, yInitialOffset, -1);

                GoldText.GetComponent<exSpriteFont>().text = ActorFactory.Factory.Blueprints[Building].GetTag("GoldCost",string.Empty);
                GoldText.renderer.enabled = false;
                ResourceTexts.Add("Gold", GoldText.GetComponent<exSpriteFont>());
                ResourceCosts.Add("Gold", Convert.ToInt32(ActorFactory.Factory.Blueprints[Building].GetTag("GoldCost", string.Empty)));
            }


			Anchor = _Anchor;
			// The plate is registered last, after every child has been parented to it.
			AddElement ("Plate", TilePlate, false);
			// Width and Height are read back from the border, so they are 270 and 290.
			Width = TilePlate.GetComponent<exSpriteBorder> ().width;
			Height = TilePlate.GetComponent<exSpriteBorder> ().height;
			Offset = _Offset;
		}


        public override void OnEnabled()
        {
            foreach (var ID in ResourceTexts.Keys)
            {
                // The text turns red only when the amount on hand is strictly less than the cost.
                // With a cost of 50, having 49 shows red and having 50 shows white. A tile with
                // neither tag has nothing to recolour.
                if (Rules.GetResource(ID) < ResourceCosts[ID])
                {
                    ResourceTexts[ID].topColor = new Color(.8f, 0.2f, 0.2f);
                    ResourceTexts[ID].botColor = new Color(.8f, 0.2f, 0.2f);
                }
                else
                {
                    ResourceTexts[ID].topColor = new Color(1f, 1f, 1f);
                    ResourceTexts[ID].botColor =  new Color(1f, 1f, 1f);
                }
            }
        }
	}
}
