/*
 * Builds an 800 by 100 collidable panel for one job, showing its Text as a medium heading with its
 * Description in small text below. The constructor only reads the ID and Text entries and leaves
 * the size at zero. Create adds the panel and sets the real size, so any layout done before Create
 * sees a 0 by 0 control.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	class JobTileControl : ViewControl
	{
		Dictionary<string, string> JobProperties;
		string JobText;
        private Dictionary<string, exSpriteFont> ResourceTexts = new Dictionary<string, exSpriteFont>();
        private Dictionary<string, int> ResourceCosts = new Dictionary<string, int>();
        string Command;
        
		/// <summary>
		/// _JobProperties must hold "ID" and "Text" here, and "Description" by the time Create
		/// runs. A missing key makes the dictionary indexer throw.
		/// </summary>
		public JobTileControl(Dictionary<string, string> _JobProperties,ViewControlAnchor _Anchor, Vector3 _Offset)
		{
			JobProperties = _JobProperties;
            Command = "Command-JobTile:" + JobProperties["ID"];
			Anchor = _Anchor;
			Offset = _Offset;
			JobText = JobProperties["Text"];
			Height = 0.0f;
			Width = 0.0f;
		}

		/// <summary>
		/// This is overridden empty, so the base Update does not run for this control.
		/// </summary>
		public override void Update ()
		{
		}

		public override void Create ()
		{
            AddElement("Image", AssetManager.GenericDialogInstance, false);
            // The panel takes the name "Command-JobTile:" plus the ID, while the labels under it
            // keep their own names.
            Elements["Image"].name = Command;
			Elements["Image"].GetComponent<exSpriteBorder>().anchor = exPlane.Anchor.TopCenter;
            Elements["Image"].GetComponent<exCollisionHelper>().autoResizeCollision = true;
            Elements["Image"].GetComponent<exCollisionHelper>().AddBoxCollider();
            Elements["Image"].GetComponent<exCollisionHelper>().UpdateCollider();
            Elements["Image"].transform.localPosition = new Vector3(0, 0, 1);
            Elements["Image"].GetComponent<exSpriteBorder>().width = 800;
            Elements["Image"].GetComponent<exSpriteBorder>().height = 100;

			AddElement("Name", AssetManager.MediumFontInstance, false);
			Elements["Name"].transform.parent = Elements["Image"].transform;
			Elements["Name"].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
			Elements["Name"].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.TopLeft;
			// With the panel anchored top-centre and 800 wide, labels at x -380 start 20 in from
			// its left edge.
			Elements["Name"].transform.localPosition = new Vector3 (-380, -20,-1);
			Elements["Name"].GetComponent<exSpriteFont>().text = JobProperties["Text"];

			AddElement("Text", AssetManager.SmallFontInstance, false);
			Elements["Text"].transform.parent = Elements["Image"].transform;
			Elements["Text"].GetComponent<exSpriteFont>().textAlign = exSpriteFont.TextAlign.Left;
			Elements["Text"].GetComponent<exSpriteFont>().anchor = exPlane.Anchor.TopLeft;
			Elements["Text"].GetComponent<exSpriteFont>().text = JobProperties["Description"];
			Elements["Text"].transform.localPosition = new Vector3 (-380, -60,-2);
			// The real size is set only at the end of Create, replacing the zeros from the
			// constructor.
			Height = 100;
			Width = 800;
		}


        public override void OnEnabled()
        {
            foreach (var ID in ResourceTexts.Keys)
            {
                // Each cost text turns red when Rules.GetResource reports less than its cost, and
                // white otherwise. This acts only on entries present in ResourceTexts.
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
