/*
 * Builds a resource readout: a backplate, an icon chosen from the resource name, and a number
 * label whose text an attached ViewResourceUpdater keeps current. The control's size comes from
 * the backplate sprite.
 */
using UnityEngine;

namespace QualeVel
{
    class ViewAdventureResource : ViewControl
    {
        int Amount = 0;
        public ViewAdventureResource(string _Resource, ViewControlAnchor _Anchor, Vector3 _Offset, bool bBackground = true)
        {
            Anchor = _Anchor;

            string Icon = string.Empty;
            // Each known resource name maps to one icon sprite; the same name is later handed to
            // the updater to read the amount.
            if (_Resource == "Gold")
            {
                Icon = "TownUIAtlas1,icon_coin";
            }
            if (_Resource == "Jewel")
            {
                Icon = "TownUIAtlas1,icon_diamond";
            }
            if (_Resource == "Lumber")
            {
                Icon = "TownUIAtlas1,icon_wood";
            }
            if (_Resource == "Planks")
            {
                Icon = "TownUIAtlas1,icon_planks";
            }
            if (_Resource == "Ore")
            {
                Icon = "TownUIAtlas1,icon_ore";
            }
            if (_Resource == "Ingot")
            {
                Icon = "TownUIAtlas1,icon_iron_bar";
            }
            if (_Resource == "Workers")
            {
                Icon = "TownUIAtlas1,town";
            }

            string Box = "AdventureUIAtlas1,top_bar_resources_text_field";
            // Without a background, a blank sprite stands in as the plate; it still parents the
            // icon and number and supplies the control's size.
            if (bBackground == false) Box = "BaseAtlas1,Blank";

            AddElement("ResourceBackplate", SpriteManager.Instance.CreateSprite(Box, exPlane.Anchor.MidCenter, false), false);
            Elements["ResourceBackplate"].transform.localPosition = new Vector3(0, 0, 2);

            // Icon and number are parented to the plate with local offsets (-88 and -16), so they
            // move with it.
            AddElement("ResourceIcon", SpriteManager.Instance.CreateSprite(Icon, exPlane.Anchor.MidLeft, false), false);
            Elements["ResourceIcon"].transform.parent = Elements["ResourceBackplate"].transform;
            Elements["ResourceIcon"].transform.localPosition = new Vector3(-88, 0, -1);

            // The number label is parented directly rather than added as an element; its renderer
            // starts disabled and its text starts at "0".
            GameObject ResourceValue = AssetManager.SmallFontInstance;
            ResourceValue.renderer.enabled = false;
            ResourceValue.transform.parent = Elements["ResourceBackplate"].transform;
            ResourceValue.transform.localPosition = new Vector3(-16, 5, -1);
            ResourceValue.GetComponent<exSpriteFont>().text = "0";
            ResourceValue.GetComponent<exSpriteFont>().anchor = exPlane.Anchor.MidLeft;

            // The updater polls the resource by this name and rewrites the label's text.
            ResourceValue.AddComponent<ViewResourceUpdater>();
            ResourceValue.GetComponent<ViewResourceUpdater>().ResourceString = _Resource;

            Width = Elements["ResourceBackplate"].GetComponent<exSprite>().width;
            Height = Elements["ResourceBackplate"].GetComponent<exSprite>().height;
            Offset = _Offset;
        }
    }
}
