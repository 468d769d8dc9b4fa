/*
 * A vertical wheel of item cards for one item type and class. SetFilters fills it from
 * Rules.GetItemsOfType, restores the last choice from a preference and spaces the cards Increment
 * = 360 / count degrees apart. Scroll commands, from the arrow buttons or from up/down swipes on
 * one of its cards, move SelectedItem by one with wraparound and shift TargetRotation by one
 * Increment. Update eases Rotation toward TargetRotation each frame, and PositionCards places the
 * cards on a circle in the y–z plane. Each in-range change of SelectedItem goes through
 * SaveSelected, which writes the choice to PickEquipmentView and to a preference. SetFilters must
 * run before Update, OnCommand or OnSwipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QualeVel
{
    class ItemWheelControl : ViewControl
    {
        string TypeFilter;
        string ClassFilter;
        /// <summary>
        /// In degrees: card i sits at Rotation + i * Increment, and the card at 0 is the one in
        /// front.
        /// </summary>
        public float Rotation;
        public float TargetRotation;
        /// <summary>
        /// Degrees between neighbouring cards; 4 cards give 90.
        /// </summary>
        public float Increment;

        float Scale = 1.0f;

        /// <summary>
        /// Set to (1 - Scale) * -144: 0 at Scale 1 and -72 at Scale 0.5.
        /// </summary>
        public float yOffset;

        public float Radius = 300;


        /// <summary>
        /// Added to deltaTime for a single Update and then reset. The 10000 set in SetFilters makes
        /// that first Update move Rotation straight to TargetRotation.
        /// </summary>
        public float TimeUpdate;

        /// <summary>
        /// Assigning the field directly skips SaveSelected.
        /// </summary>
        public int _SelectedItem;
        public int SelectedItem
        {
            get
            {
                return _SelectedItem;
            }
            // Saves only for an index within Cards. A value of -1 or Count can be held for a
            // moment until OnCommand wraps it and assigns again, and that second assignment saves.
            set
            {
                _SelectedItem = value;

                if (_SelectedItem >= 0 && SelectedItem <= Cards.Count - 1)
                {
                    SaveSelected();
                }
            }
        }

        /// <summary>
        /// Row in View.NavGrid that UpdateGrid writes.
        /// </summary>
        int GY;

        public List<ItemCardControl> Cards;
        /// <summary>
        /// Keyed by card GUID; OnSwipe uses it to tell whether a swipe came from one of this
        /// wheel's cards.
        /// </summary>
        public Dictionary<string, bool> CardsInWheel;

        public ItemWheelControl(ViewControlAnchor _Anchor, Vector3 _Offset, int GridY, float _Scale = 1.0f)
        {
            Width = 1;
            Height = 1;

            GY = GridY;
            Anchor = _Anchor;
            Offset = _Offset;
            Scale = _Scale;
        }

        /// <summary>
        /// Needs Cards to be non-null; SetFilters checks this. It only clears and disables the
        /// cards, and removing the child controls is done separately.
        /// </summary>
        public void ClearCards()
        {
            foreach (ItemCardControl Card in Cards)
            {
                Card.Clear();
                Card.Disable();
            }

            Cards = null;
        }

        public void SetFilters(string _TypeFilter, string _ClassFilter)
        {
            TypeFilter = _TypeFilter;
            ClassFilter = _ClassFilter;

            if (Cards != null)
            {
                ClearCards();
                // The cards, label and arrows are all added again below under the same IDs.
                ClearChildrenOnly();
            }

            // The list may repeat an ID; AddedItems skips repeats, so each "ItemCard:" child ID is
            // added only once.
            List<string> Items = Rules.GetItemsOfType(_TypeFilter, _ClassFilter);
   
            Cards = new List<ItemCardControl>();

            CardsInWheel = new Dictionary<string, bool>();

            // The offsets given here are only a starting point; PositionCards overwrites every
            // card's offset.
            int Count = 1;
            List<string> AddedItems = new List<string>();

            yOffset = (1 - Scale) * -144;

            foreach (string Item in Items)
            {
                if (!AddedItems.Contains(Item))
                {
                    AddedItems.Add(Item);
                    ItemCardControl NewCard = (ItemCardControl)AddChild("ItemCard:" + Item, new ItemCardControl(Item, new Vector3(0, Count * 10 + yOffset, Count*50), Scale));
                    Cards.Add(NewCard);
                    // Dictionary.Add throws on a duplicate GUID.
                    CardsInWheel.Add(NewCard.CardGUID, true);

                    Count++;
                }
            }

            // An empty Consumable wheel gets one "NothingItem" card. An empty wheel of any other
            // type has no cards, label or arrows, and Update then does nothing.
            if (_TypeFilter == "Consumable")
            {
                if (AddedItems.Count == 0)
                {
                    ItemCardControl NewCard = (ItemCardControl)AddChild("ItemCard:NothingItem", new ItemCardControl("NothingItem", new Vector3(0, Count * 10 + yOffset, Count * 50), Scale));
                    Cards.Add(NewCard);
                    CardsInWheel.Add(NewCard.CardGUID, true);
                    Count++;
                }
            }


            if (Cards.Count > 0)
            {
                AddChild("TextLabel", new ViewGenericLabelPanel(_TypeFilter, 200, 80, ViewControlAnchor.MidCenter, new Vector3(0, 190 + yOffset*2, -600)));

                // The commands include TypeFilter, so several wheels in one view each respond only
                // to their own arrows.
                AddChild("ScrollUp", new ButtonControl("TownUIAtlas1,arrow_button", ViewControlAnchor.MidCenter, new Vector3(-55, -180, -601), "Command-ScrollWheelUp" + TypeFilter));
                this["ScrollUp"].AddChild("Arrow", new ViewImage("TownUIAtlas1,arrow_up", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(0, 10, -1), false));
                (this["ScrollUp"]["Arrow"].Elements["ButtonFace"]).name = "Command-ScrollWheelUp" + TypeFilter;


                AddChild("ScrollDown", new ButtonControl("TownUIAtlas1,arrow_button", ViewControlAnchor.MidCenter, new Vector3(55, -180, -601), "Command-ScrollWheelDown" + TypeFilter));
                this["ScrollDown"].AddChild("Arrow", new ViewImage("TownUIAtlas1,arrow_down", exPlane.Anchor.MidCenter, ViewControlAnchor.MidCenter, new Vector3(0, 10, -1), false));
                (this["ScrollDown"]["Arrow"].Elements["ButtonFace"]).name = "Command-ScrollWheelDown" + TypeFilter;

                // Must be set before PositionCards, which spaces the cards by it.
                Increment = 360.0f / Cards.Count();
                PositionCards();

                String SelectedID;

                // A wheel filled again starts from its first card, as a fresh one does, unless the
                // saved ID matches below.
                _SelectedItem = 0;
                TargetRotation = 0;

                // Accessory's key has no class part, so that choice is shared across classes; the
                // other types are stored per class.
                if (TypeFilter == "Accessory")
                {
                    SelectedID = Rules.GetPrefString("Sel" + TypeFilter, string.Empty);
                }
                else
                {
                    SelectedID = Rules.GetPrefString("Sel" + TypeFilter + ClassFilter, string.Empty);
                }

                // If a card matches the saved ID, it becomes the choice and the target turns it to
                // the front: a match at i = 2 with 4 cards gives TargetRotation -180, so that card
                // sits at 0.
                for (int i = 0; i < Cards.Count; i++)
                {
                    if (Cards[i].ItemID == SelectedID)
                    {
                        SelectedItem = i;
                        TargetRotation = -i * Increment;

                    }
                }

                TimeUpdate = 10000;

                // This also runs when no saved ID matched, and it stores the first card as the
                // choice.
                SaveSelected();


            }
        }

        /// <summary>
        /// Card i at angle a is placed at y = sin(a) * R + yOffset, z = -cos(a) * R - R, with
        /// cos(a) clamped at 0 as its scale. With R = 300: a = 0 gives z -600 at full size, a = 90
        /// gives y 300 at scale 0, and anything past ±90 stays at scale 0. So only the front half
        /// of the wheel shows.
        /// </summary>
        public void PositionCards()
        {
            float Angle = Rotation;

            for (int i = 0; i < Cards.Count; i++)
            {


                float RadAngle = Angle * Mathf.Deg2Rad;

                float PositionZ = (-Mathf.Cos(RadAngle) * Radius);
                float PositionY = (Mathf.Sin(RadAngle) * Radius);
                Cards[i].Offset = new Vector3(0, PositionY + yOffset, PositionZ - Radius);


                Cards[i].Elements["ButtonFace"].transform.localScale = new Vector3(Mathf.Max(0, Mathf.Cos(RadAngle)), Mathf.Max(0, Mathf.Cos(RadAngle)), 1);

                Angle += Increment;
            }

            InternalLayout();

        }

        /// <summary>
        /// Points column 1 of the view's navigation grid at the selected card; it is skipped if the
        /// index is past the end of Cards.
        /// </summary>
        public void UpdateGrid()
        {
            if (Cards.Count > _SelectedItem)
            {
                View.NavGrid[1, GY] = "ClassPanel," + ID + "," + Cards[_SelectedItem].ID;
            }
        }

        public override bool OnCommand(string ID)
        {
            if (ID == "ScrollWheelUp" + TypeFilter)
            {

                // Up from card 0 of 4 adds 90 and wraps to card 3, whose angle 270 + 90 = 360 puts
                // it in front. MoveTowardsAngle takes the short way round, so the wheel turns one
                // step instead of three.
                TargetRotation += Increment;

                SelectedItem--;

                if (SelectedItem < 0)
                {
                    SelectedItem = Cards.Count - 1;
                }

                // The first scroll in either direction clears the "T20Arrow" flag and destroys the
                // object of that name.
                if (FlagManager.GetFlag("T20Arrow"))
                {
                    FlagManager.SetFlag("T20Arrow", false);

                    GameObject.Destroy(GameObject.Find("T20Arrow"));

                }

                UpdateGrid();

                return true;
            }
            else if (ID == "ScrollWheelDown" + TypeFilter)
            {
                TargetRotation -= Increment;

                SelectedItem++;

                if (SelectedItem >= Cards.Count)
                {
                    SelectedItem = 0;
                }

                if (FlagManager.GetFlag("T20Arrow"))
                {
                    FlagManager.SetFlag("T20Arrow", false);

                    GameObject.Destroy(GameObject.Find("T20Arrow"));

                }

                UpdateGrid();

                return true;
            }

            return false;
        }

        public override void Update()
        {
            if (Cards.Count > 0)
            {

                // With one card both arrows are dimmed to alpha 0.2; with more they are fully
                // opaque.
                if (Cards.Count <= 1)
                {
                    this["ScrollUp"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 0.2f);
                    this["ScrollUp"]["Arrow"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 0.2f);
                }
                else
                {
                    this["ScrollUp"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 1);
                    this["ScrollUp"]["Arrow"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 1);
                }


                if (Cards.Count <= 1)
                {
                    this["ScrollDown"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 0.2f);
                    this["ScrollDown"]["Arrow"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 0.2f);
                }
                else
                {
                    this["ScrollDown"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 1);
                    this["ScrollDown"]["Arrow"].Elements["ButtonFace"].GetComponent<exSprite>().color = new Color(1, 1, 1, 1);
                }

                if (Rotation != TargetRotation)
                {

                    // Turns Increment * 4 degrees per second, so one step takes about 0.25 s
                    // whatever the card count.
                    Rotation = Mathf.MoveTowardsAngle(Rotation, TargetRotation, (Increment * 4.0f) * (Time.deltaTime + TimeUpdate));
                }

                TimeUpdate = 0;

                // Runs every frame, even when already at the target, so the card offsets and
                // scales stay in line with Rotation.
                PositionCards();
            }
        }

        /// <summary>
        /// Card IDs have the form "ItemCard:"+item, so Split(':')[1] is the item part. It needs
        /// _SelectedItem to be a valid index.
        /// </summary>
        public void SaveSelected()
        {
            if (TypeFilter == "Weapon")
            {
                PickEquipmentView.Weapon = Cards[_SelectedItem].ID.Split(':')[1];
            }

            if (TypeFilter == "Armor")
            {
                PickEquipmentView.Armor = Cards[_SelectedItem].ID.Split(':')[1];
            }

            if (TypeFilter == "Accessory")
            {
                PickEquipmentView.Accessory = Cards[_SelectedItem].ID.Split(':')[1];
            }

            if (TypeFilter == "Consumable")
            {
                PickEquipmentView.Consumable = Cards[_SelectedItem].ID.Split(':')[1];
            }



            // The preference is written for any type, while only the four types above are written
            // to PickEquipmentView.
            if (TypeFilter == "Accessory")
            {
                Rules.SetPrefString("Sel" + TypeFilter, Cards[SelectedItem].ItemID);
            }
            else
            {
                Rules.SetPrefString("Sel" + TypeFilter + ClassFilter, Cards[SelectedItem].ItemID);
            }
        }

        /// <summary>
        /// The card's GUID is what remains after "FlipCard" is removed from the command. Up and
        /// down swipes scroll the wheel like the arrows do, and other directions are ignored.
        /// </summary>
        public void OnSwipe(string Command, FingerGestures.SwipeDirection direction, float velocity)
        {
            if (CardsInWheel.ContainsKey(Command.Replace("FlipCard", string.Empty)))
            {
                if (direction == FingerGestures.SwipeDirection.Up)
                {
                    OnCommand("ScrollWheelUp" + TypeFilter);
                }

                if (direction == FingerGestures.SwipeDirection.Down)
                {
                    OnCommand("ScrollWheelDown" + TypeFilter);
                }
            }
        }
    }
}
