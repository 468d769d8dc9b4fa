/*
 * Shows a half-scale resource icon with a small-font amount 20 units to its right, at a fixed size
 * of 100 by 64. The label starts at "0" and gets a ViewResourceUpdater marked as a generic
 * control, whose DoUpdate runs at once to fill in the value.
 */
using UnityEngine;
namespace QualeVel
{
	class SmallViewResource : ViewControl
	{
		public GameObject Text;
		int Amount;
		public SmallViewResource(string _Resource,ViewControlAnchor _Anchor,Vector3 _Offset,int _Amount = -999)
		{
			Anchor = _Anchor;
			string ResourceSprite = ViewResource.GetResourceSprite(_Resource);
			
			AddElement ("ResourceIcon", SpriteManager.Instance.CreateSprite (ResourceSprite, exPlane.Anchor.MidCenter,false), false);
			Elements["ResourceIcon"].GetComponent<exSprite>().ppfScale = new Vector2(.5f,.5f);
			
			Text = AssetManager.SmallFontInstance;
			Text.renderer.enabled = false;
			Text.transform.parent = Elements ["ResourceIcon"].transform;
			Text.transform.localPosition = new Vector3 (20, 0, 0);
			
			Text.GetComponent<exSpriteFont> ().text = "0";
			Text.GetComponent<exSpriteFont> ().anchor = exPlane.Anchor.MidLeft;
			
			
			Text.AddComponent<ViewResourceUpdater> ().ResourceString = _Resource;
			// The -999 default is handed to the updater as ResourceAmount unchanged.
			Text.GetComponent<ViewResourceUpdater> ().ResourceAmount = _Amount;
			Text.GetComponent<ViewResourceUpdater>().GenericControl = true;
			Text.GetComponent<ViewResourceUpdater>().DoUpdate();
			
			Width = 100; 
			Height = 64;
			Offset = _Offset;
		}
	}
}
