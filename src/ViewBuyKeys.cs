/*
 * Shows a dialog telling the player they have no keys, with a chest image and two buttons. One
 * logs an event and starts an in-app purchase; the other logs an event and goes back to the
 * dungeon view. Setting Text refills the dialog text and resizes the dialog frame to fit it. Held
 * inputs are turned into commands through the view manager.
 */
using UnityEngine;

namespace QualeVel
{
    class ViewBuyKeys : View
    {
        public string _Text = string.Empty;
        public string OldView = "Town";
        /// <summary>
        /// Setting this needs the Dialog control to exist already, because it writes to that
        /// control's Text and Image elements; CreateControls adds Dialog before the first
        /// assignment.
        /// </summary>
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;

                this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().text = Text;
                this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().Commit();

                // Resize the entire thing.
                float XSize = 64 + this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().boundingRect.width + 256;
                // Width is the text width plus 64 and 256 of padding, so text 300 wide gives 620.
                // Height is the text height plus 64 plus the frame's top and bottom borders, but
                // never under 300.
                float YSize = Mathf.Max(300, 64 + this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().boundingRect.height + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.top + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.bottom);
                this["Dialog"].Width = XSize;
                this["Dialog"].Height = YSize;

                this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().width = XSize;
                this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().height = YSize;
                this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().Commit();

                // Lays the view out again so the new size takes effect.
                InternalLayout(false);
            }
        }

        public override void EnterView()
        {
            base.EnterView();
        }

        public bool InventoryItem = true;

        string Command;

        public override void CreateControls()
        {
            AddControl("Dialog", new ImagePanelControl("GenericDialog", ViewControlAnchor.MidCenter, new Vector3(0, 0), "Command-Back", 600, 500));

            Text = "You don't have any keys!";

            this["Dialog"].AddChild("Get Keys!", new ViewGenericButton("Get Keys!",
                220, 64,
                ViewControlAnchor.BotCenter, new Vector3(-240, 5, -1), "Command-Buy"));
            this["Dialog"].AddChild("Leave the chest alone", new ViewGenericButton("Leave the chest alone",
                420, 64,
                ViewControlAnchor.BotCenter, new Vector3(140, 5, -1), "Command-Discard"));
            this["Dialog"]["Leave the chest alone"].Elements["ButtonFace"].GetComponent<exSpriteBorder>().color = new Color(1, 1, 1, 0.1f);

            // This child control named "Image" is separate from the Dialog's own Image element,
            // which the Text setter resizes.
            this["Dialog"].AddChild("Image", new ViewImage("BaseItemAtlas1,GoldChestClosed", exPlane.Anchor.TopRight,
                ViewControlAnchor.TopRight, new Vector3(-30, -30, -1), false));
        }

        public override void Update()
        {
        }

        /// <summary>
        /// The Use, Keep and Cash inputs are fired through the manager as commands, with Cash sent
        /// as "Discard". The method returns false when none of them is held.
        /// </summary>
        public override bool AnyKeyDown()
        {
            if (InputManager.GetInput("Use") == true)
            {
                Manager.FireCommand("Use");
                return true;
            }

            if (InputManager.GetInput("Keep") == true)
            {
                Manager.FireCommand("Keep");
                return true;
            }

            if (InputManager.GetInput("Cash") == true)
            {
                Manager.FireCommand("Discard");
                return true;
            }

            return false;
        }

        public override bool OnCommand(string Command)
        {
            // Buy and Discard both return false after acting, while any other command returns
            // true.
            if (Command == "Buy")
            {
                MetricsManager.LogEvent("GoldChest:IAPClickthrough");
                IAPManager.Purchase("SPROG_IAP_K_SM", 1);
                return false;
            }

            if (Command == "Discard")
            {
                MetricsManager.LogEvent("GoldChest:IAPIgnore");
                // Declining logs the ignore event and goes back to the dungeon view.
                Manager.SetView("Dungeon");
                return false;
            }

            return true;
        }
    }
}
