/*
 * Shows a resource counter: an icon with a backplate behind it and a small-font amount to its
 * right, all scaled by Scale. The constructor picks the icon from the resource name through
 * GetResourceSprite, which SmallViewResource also uses. It then hands the label to a
 * ViewResourceUpdater.
 */
using UnityEngine;
namespace QualeVel
{
	class ViewResource : ViewControl
	{
		public GameObject Text;
		int Amount;
		public ViewResource(string _Resource,ViewControlAnchor _Anchor,Vector3 _Offset,int _Amount = -999,float Scale = 1)
		{
			Anchor = _Anchor;
			string ResourceSprite = GetResourceSprite(_Resource);

			AddElement ("ResourceIcon", SpriteManager.Instance.CreateSprite (ResourceSprite, exPlane.Anchor.MidCenter,false), false);
			Elements ["ResourceIcon"].GetComponent<exSprite> ().ppfScale = new Vector3 (Scale, Scale, 1);

			AddElement ("ResourceBackplate", SpriteManager.Instance.CreateSprite ("TownUIAtlas1,resources_background", exPlane.Anchor.MidLeft,false),false);
			// The backplate is parented to the icon and pushed 2 back in depth so it draws behind
			// it; its own localScale repeats Scale.
			Elements["ResourceBackplate"].transform.parent = Elements ["ResourceIcon"].transform;
			Elements["ResourceBackplate"].transform.localPosition = new Vector3(0, -2, 2);
			Elements["ResourceBackplate"].transform.localScale = new Vector3 (Scale, Scale, 1);
			
			Text = AssetManager.SmallFontInstance;
			Text.renderer.enabled = false;
			Text.transform.parent = Elements ["ResourceIcon"].transform;
			// The offset and size both follow Scale: at 0.5 the text sits 25 right of the icon and
			// the control measures 50 by 32.
			Text.transform.localPosition = new Vector3 (50 * Scale, 0, 0);
			Text.transform.localScale = new Vector3(Scale, Scale, 1);
			// -999 marks that no amount was given, and the label then starts at "0".
			Text.GetComponent<exSpriteFont> ().text = _Amount == -999 ? "0" : _Amount.ToString();
			Text.GetComponent<exSpriteFont> ().anchor = exPlane.Anchor.MidLeft;

			// The updater needs the resource name before its amount, and DoUpdate runs at once so
			// the first frame does not show the placeholder "0". An amount passed in is the one
			// shown first, and the label counts on from it to the rules value.
			Text.AddComponent<ViewResourceUpdater> ().ResourceString = _Resource;
			Text.GetComponent<ViewResourceUpdater> ().ResourceAmount = _Amount;
			Text.GetComponent<ViewResourceUpdater> ().LastValue = _Amount;
			Text.GetComponent<ViewResourceUpdater>().DoUpdate();

			Width = 100 * Scale; 
			Height = 64 * Scale;
			Offset = _Offset;
		}

		public static string GetResourceSprite(string _Resource)
		{
			// Each name is checked by its own if, with exact case. Any name not listed, including
			// null, keeps the coin icon, so "Coins" or "gold" shows a coin.
			string ResourceSprite = "TownUIAtlas1,icon_coin";
			
			if(_Resource == "Gold")
			{
				ResourceSprite =  "TownUIAtlas1,icon_coin";
			}
			if(_Resource == "Jewel")
			{
				ResourceSprite =  "TownUIAtlas1,icon_diamond";
			}
			if(_Resource == "Lumber")
			{
				ResourceSprite =  "TownUIAtlas1,icon_wood";
			}
			if(_Resource == "Planks")
			{
				ResourceSprite =  "TownUIAtlas1,icon_planks";
			}
			if(_Resource == "Ore")
			{
				ResourceSprite =  "TownUIAtlas1,icon_ore";
			}
			if(_Resource == "Ingot")
			{
				ResourceSprite =  "TownUIAtlas1,icon_iron_bar";
			}
			if(_Resource == "Workers")
			{
				ResourceSprite =  "TownUIAtlas1,town";
			}
			if(_Resource == "Sundial")
			{
				ResourceSprite =  "BaseAtlas1,Sundial";
			}
			if(_Resource == "Pick")
			{
				ResourceSprite =  "BaseAtlas1,Pick";
			}
			if(_Resource == "Nock")
			{
				ResourceSprite =  "BaseAtlas1,Nock";
			}
			if(_Resource == "Skull")
			{
				ResourceSprite =  "BaseAtlas1,Skull";
			}
			if(_Resource == "Tome")
			{
				ResourceSprite =  "BaseAtlas1,Tome";
			}
			if(_Resource == "Whetstone")
			{
				ResourceSprite =  "BaseAtlas1,Whetstone";
			}
			if(_Resource == "Heart")
			{
				ResourceSprite =  "AdventureUIAtlas1,Heart";
			}
			return ResourceSprite;
		}
	}
}
