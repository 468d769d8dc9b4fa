/*
 * A view holding one dialog panel. The panel sizes itself to its text on entry, and the view
 * returns to OldView when the panel's back command arrives.
 */
using UnityEngine;

namespace QualeVel
{
    class ViewBuildingStatus : View
    {
        public Actor Building;
        string Command;
        /// <summary>
        /// This is the view to return to on "Back"; it defaults to "Town".
        /// </summary>
        public string OldView = "Town";
        public ViewBuildingStatus()
            : base()
        {

        }

        public override void EnterView()
        {
            // The text is committed before measuring so that boundingRect is current.
            this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().text = "Hi";
            this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().Commit();
            float px;
            float py;
            Rect r = this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().boundingRect;
            px = r.width + 256;
            // The panel becomes the text width plus 256 wide, and the text height plus its top and
            // bottom borders tall. A 200 by 30 text with 20-unit borders gives 456 by 70.
            // base.EnterView runs after the resize.
            py = this["Dialog"].Elements["Text"].GetComponent<exSpriteFont>().boundingRect.height + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.top + this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().guiBorder.border.bottom;

            this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().width = px;
            this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().height = py;
            this["Dialog"].Elements["Image"].GetComponent<exSpriteBorder>().Commit();
            base.EnterView();
        }

        public override void CreateControls()
        {
            AddControl("Dialog", new ImagePanelControl("GenericDialog", ViewControlAnchor.MidCenter, new Vector3(0, 0, 0), "Command-Back"));
        }

        public override bool OnCommand(string Command)
        {
            if (Command == "Back")
            {
                Manager.SetView(OldView);
            }
            // This returns true for every command, including ones it does not act on.
            return true;
        }
    }
}
