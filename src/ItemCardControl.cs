using System;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A card of the equipment wheel: an item's picture and name, or, once flipped, its description. The card
	/// (Elements["ButtonFace"]) takes taps and swipes as "FlipCard" + CardGUID; a tap flips it.
	/// </summary>
	public class ItemCardControl : ViewControl
	{
		public string ItemID;
		public string CardGUID = Guid.NewGuid().ToString("N");
		float Scale;
		bool bFlipped;

		public ItemCardControl(string _ItemID, Vector3 _Offset, float _Scale)
		{
			ItemID = _ItemID;
			Offset = _Offset;
			Scale = _Scale;
		}

		public override void Create()
		{
			AddElement("ButtonFace", SpriteManager.Instance.CreateCollidableSprite("TownUIAtlas1,class_card"), false);
			Elements["ButtonFace"].name = "TapCommand{nopunch}-FlipCard" + CardGUID;
			Elements["ButtonFace"].GetComponent<exSprite>().ppfScale = new Vector2(Scale, Scale);
			Width = Elements["ButtonFace"].GetComponent<exSprite>().width * Scale;
			Height = Elements["ButtonFace"].GetComponent<exSprite>().height * Scale;

			// The "NothingItem" card of an empty consumable wheel has no blueprint: it shows a blank card.
			string Image = "BaseAtlas1,Blank";
			if (ActorFactory.Factory.Blueprints.ContainsKey(ItemID))
			{
				Image = ActorFactory.Factory.Blueprints[ItemID].GetTag("Image", Image);
			}
			AddElement("Image", SpriteManager.Instance.CreateSprite(Image), false);
			Elements["Image"].transform.parent = Elements["ButtonFace"].transform;
			Elements["Image"].transform.localPosition = new Vector3(0, 16, -1);

			AddElement("Text", AssetManager.SmallFontInstance, false);
			Elements["Text"].transform.parent = Elements["ButtonFace"].transform;
			Elements["Text"].transform.localPosition = new Vector3(0, -90, -2);
			ShowSide();
		}

		void ShowSide()
		{
			exSpriteFont Text = Elements["Text"].GetComponent<exSpriteFont>();
			if (bFlipped)
			{
				Text.text = ViewChat.ClipText(Rules.GetItemDescription(ItemID), Text, 200);
			}
			else
			{
				Text.text = ActorFactory.Factory.Blueprints.ContainsKey(ItemID) ? ActorFactory.Factory.Blueprints[ItemID].GetTag("DisplayName", ItemID) : string.Empty;
			}
			Elements["Image"].renderer.enabled = !bFlipped;
		}

		public override bool OnCommand(string ID)
		{
			if (ID != "FlipCard" + CardGUID)
			{
				return false;
			}
			bFlipped = !bFlipped;
			ShowSide();
			return true;
		}
	}
}
