using UnityEngine;

namespace QualeVel
{
    public class ViewAbilityButton : ViewControl
    {
        public BaseAdventuringAbility Ability;
        Vector3 BaseOffset;
        public bool _bReal;

        public int _nButton = 0;

        string Command;

        public ViewAbilityButton(BaseAdventuringAbility _Ability, ViewControlAnchor _Anchor, Vector3 _Offset, bool bReal = true, int nButton = 0)
        {
            _nButton = nButton;
            _bReal = bReal;

            Ability = _Ability;
            Command = "Command-Ability_" + Ability.GetCommand();

            Anchor = _Anchor;

            AddElement("ButtonFace", SpriteManager.Instance.CreateCollidableSprite("AdventureUIAtlas1,icon_skill_bg", exPlane.Anchor.MidCenter, false), false);
            Elements["ButtonFace"].name = Command;

            Width = Elements["ButtonFace"].GetComponent<exSprite>().width;
            Height = Elements["ButtonFace"].GetComponent<exSprite>().height;
            Offset = _Offset;

            AddElement("ButtonStamina", SpriteManager.Instance.CreateCollidableSprite("BaseAtlas1,Blank", exPlane.Anchor.MidCenter, false), false);
            Elements["ButtonStamina"].name = Command;
            Elements["ButtonStamina"].transform.parent = Elements["ButtonFace"].transform;
            Elements["ButtonStamina"].transform.localPosition += new Vector3(0, -40, -6);

            AddElement("AbilityIcon", SpriteManager.Instance.CreateSprite(Ability.GetSprite().Replace("_highlight", ""), exPlane.Anchor.MidCenter, false), false);
            Elements["AbilityIcon"].name = Command;
            Elements["AbilityIcon"].transform.parent = Elements["ButtonFace"].transform;
            Elements["AbilityIcon"].transform.localPosition += new Vector3(0, 0, -5);

            if (bReal == true)
            {
                Ability.ClearOnToggled();
                Ability.OnToggled += Ability_OnToggled;
            }

            BaseOffset = _Offset;
        }

        public override void Create()
        {
            if (ViewDungeon.CompassSize == 4)
            {
                Offset = new Vector3(10000, 0, 0);
            }

            bool bMouseImage = false;
            #if UNITY_IOS
            bMouseImage = false;
            #endif

            if (_bReal == true)
            {
                if (ViewDungeon.CompassSize == 3 || bMouseImage == true)
                {
                    string KeyString = "Select Melee";
                    if (_nButton == 0)
                    {
                        KeyString = "Select Melee";
                    }
                    else
                    {
                        KeyString = "Ability " + _nButton;
                    }

                    string ControllerSprite = InputManager.GetControllerSpriteForInput(KeyString);

                    if (ControllerSprite != null)
                    {
                        this.AddChild("KeyTab", new ViewImage(ControllerSprite, ViewControlAnchor.TopLeft, new Vector3(-16, 16, -1), 0.75f, false));
                    }
                    else
                    {
                        this.AddChild("KeyTab", new ViewImage("AdventureUIAtlas1,skill_pckey_bg", ViewControlAnchor.TopLeft, new Vector3(-1, 0, -1), 1, false));

                        this["KeyTab"].AddElement("Keybind", AssetManager.SmallFontInstance, true);
                        if (_nButton == 0) this["KeyTab"].Elements["Keybind"].GetComponent<exSpriteFont>().text = "1";
                        if (_nButton == 1) this["KeyTab"].Elements["Keybind"].GetComponent<exSpriteFont>().text = "2";
                        if (_nButton == 2) this["KeyTab"].Elements["Keybind"].GetComponent<exSpriteFont>().text = "3";
                        if (_nButton == 3) this["KeyTab"].Elements["Keybind"].GetComponent<exSpriteFont>().text = "4";
                        if (_nButton == 4) this["KeyTab"].Elements["Keybind"].GetComponent<exSpriteFont>().text = "5";

                        this["KeyTab"].Elements["Keybind"].GetComponent<exSpriteFont>().Commit();
                        this["KeyTab"].Elements["Keybind"].transform.parent = this["KeyTab"].Elements["ButtonFace"].transform;
                        this["KeyTab"].Elements["Keybind"].transform.localPosition = new Vector3(-2, 2, -1);
                    }
                }
            }

            if (Ability.bCanLevel == true)
            {
                this.AddChild("LevelTab", new ViewImage("AdventureUIAtlas1,skill_level_bg", ViewControlAnchor.BotRight, new Vector3(16, 8, -1), 1, false));

                this["LevelTab"].AddElement("LevelText", AssetManager.SmallFontInstance, true);
                this["LevelTab"].Elements["LevelText"].GetComponent<exSpriteFont>().text = "1";
                this["LevelTab"].Elements["LevelText"].GetComponent<exSpriteFont>().Commit();

                this["LevelTab"].Elements["LevelText"].transform.parent = this["LevelTab"].Elements["ButtonFace"].transform;
                this["LevelTab"].Elements["LevelText"].transform.localPosition = new Vector3(0, 0, -1);
            }
        }

        public override void DestroyElements()
        {
            if (_bReal == true)
            {
                try
                {
                    Ability.OnToggled -= Ability_OnToggled;
                }
                catch { }
            }

            base.DestroyElements();
        }

        public override void Update()
        {
            if (Ability.bCanLevel == true)
            {
                this["LevelTab"].Elements["LevelText"].GetComponent<exSpriteFont>().text = Ability.Level.ToString();
            }

            if (Parent.bEnabled == true)
            {
                if (Ability.GetStaminaCost() == 0)
                {
                    SpriteManager.Instance.SetSprite(Elements["ButtonStamina"], "BaseAtlas1,Blank");
                }
                else if (Ability.GetStaminaCost() <= AdventureController.Controller.Stamina)
                {
                    SpriteManager.Instance.SetSprite(Elements["ButtonStamina"], "AdventureUIAtlas1,icon_stamina_" + Ability.GetStaminaCost());
                }
                else
                {
                    SpriteManager.Instance.SetSprite(Elements["ButtonStamina"], "AdventureUIAtlas1,icon_no_stamina_" + Ability.GetStaminaCost());
                }
            }

            if (_bReal == true)
            {
                if (Ability.IsSelected == true && AdventureController.Controller.Stamina < Ability.GetStaminaCost())
                {
                    AdventureController.Controller.SelectDefaultMelee();
                }

                float XMove = BaseOffset.x + 24;
                if (Rules.GetHandedness() == "Left")
                {
                    XMove = BaseOffset.x - 24;
                }

                if (Ability.IsSelected == true && Offset.x != XMove)
                {
                    Offset = Vector3.MoveTowards(Offset, new Vector3(XMove, Offset.y, Offset.z), Time.deltaTime * 400);
                    Parent.InternalLayout();
                }
                else if (Ability.IsSelected == false && Offset.x != BaseOffset.x)
                {
                    Offset = Vector3.MoveTowards(Offset, new Vector3(BaseOffset.x, Offset.y, Offset.z), Time.deltaTime * 400);
                    Parent.InternalLayout();

                    if (Offset.x == BaseOffset.x)
                    {
                        Offset = BaseOffset;
                    }
                }
            }
        }

        void Ability_OnToggled()
        {
            if (Ability.IsSelected == true)
            {
                SpriteManager.Instance.SetSprite(Elements["ButtonFace"], "AdventureUIAtlas1,icon_skill_bg");
                SpriteManager.Instance.SetSprite(Elements["AbilityIcon"], Ability.GetSprite());
            }
            else
            {
                SpriteManager.Instance.SetSprite(Elements["ButtonFace"], "AdventureUIAtlas1,icon_skill_bg");
                SpriteManager.Instance.SetSprite(Elements["AbilityIcon"], Ability.GetSprite().Replace("_highlight", ""));
            }
        }
    }
}
