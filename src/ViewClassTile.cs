/*
 * Builds a class card for one class in one dungeon: a plate with the class name and either the
 * class image or a locked image, plus a small star at the bottom-left. Only an unlocked class gets
 * a "Command-PickClass:" name on its image and plate; a locked one leaves both names empty.
 * OnEnabled swaps the star between gold and empty each time the tile is enabled, depending on
 * whether the class has won the dungeon.
 */
using System;
using UnityEngine;
namespace QualeVel
{
    class ViewClassTile : ViewControl
    {
        String Class;
        String Dungeon;
        string Command;

        public ViewClassTile(String _Class,String _Dungeon,ViewControlAnchor _Anchor,Vector3 _Offset)
        {
            Class = _Class;
            Dungeon = _Dungeon;
            Anchor = _Anchor;
            Offset = _Offset;

        }

        public override void Create()
        {
            GameObject TilePlate = SpriteManager.Instance.CreateCollidableSprite("TownUIAtlas1,class_card");

            // This stays empty unless the class is unlocked, and it is applied to the plate below
            // either way.
            Command = string.Empty;

            GameObject ClassName = AssetManager.MediumFontInstance;
            ClassName.GetComponent<exSpriteFont>().text = Class;
            ClassName.transform.parent = TilePlate.transform;
            ClassName.transform.localPosition = new Vector3(0, 120, -1);
            ClassName.renderer.enabled = false;

            if (ClassManager.IsClassUnlocked(Class))
            {
                GameObject ClassImage = SpriteManager.Instance.CreateCollidableSprite(ClassManager.Class[Class].Image);
                ClassImage.GetComponent<exSprite>().scale = new Vector2(1, 1);
                ClassImage.transform.parent = TilePlate.transform;
                // The class image sits 16 above the plate centre, while the locked image stays
                // centred.
                ClassImage.transform.localPosition = new Vector3(0, 16, -2);
                ClassImage.renderer.enabled = false;
                Command = "Command-PickClass:" + Class;
                ClassImage.name = Command;
            }
            else
            {
                GameObject LockedImage = SpriteManager.Instance.CreateCollidableSprite("TownUIAtlas1,Locked");
                LockedImage.transform.parent = TilePlate.transform;
                LockedImage.transform.localPosition = new Vector3(0, 0, -2);
                LockedImage.renderer.enabled = false;
            }

            AddChild("Star", new ViewImage("MapAtlas1,star_emptysmall", exPlane.Anchor.MidCenter, ViewControlAnchor.BotLeft, new Vector3(0, 28, -1), false));
            (this["Star"] as ViewImage).Elements["ButtonFace"].name = "Command-Easy";
            // This is set after the unlock check, so the plate carries the same name as the class
            // image.
            TilePlate.name = Command;
            AddElement("Plate", TilePlate, false);
            // The size comes from the plate sprite, so it depends on the class_card image.
            Width = Elements["Plate"].GetComponent<exSprite>().width;
            Height = Elements["Plate"].GetComponent<exSprite>().height;
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnEnabled()
        {
            // Only the part of Dungeon before the first underscore is checked, so "Cave_2" and
            // "Cave_3" share one star result. A Dungeon with no underscore is used whole.
            if (Rules.WonDungeonWithClass(Dungeon.Split('_')[0], Class))
            {
                (this["Star"] as ViewImage).Image = "MapAtlas1,star_goldsmall";
            }
            else
            {
                (this["Star"] as ViewImage).Image = "MapAtlas1,star_emptysmall";
            }
        }
    }
}
