/*
 * Holds blueprint data as string dictionaries: GamePartBlueprint is a named set of parameters, and
 * ActorBlueprint groups parts, properties, props, tags and an inventory list.
 * ActorBlueprint.CopyFrom merges a source into this blueprint. Part parameters from the source
 * overwrite the target's, while properties, props and tags are added only when the target lacks
 * the key, and inventory entries are appended as new objects. Tag getters fall back to a default
 * for missing names, and GetIntTag converts the stored string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QualeVel
{
    public class GamePartBlueprint
    {
        public String Name = String.Empty;

        public Dictionary<String, String> Parameters = new Dictionary<String, String>();

        public GamePartBlueprint() {}

        public GamePartBlueprint(String _Name)
        {
            this.Name = _Name;
        }

        /// <summary>
        /// Overwrites matching keys and adds missing ones; Name is left unchanged and target keys
        /// absent from the source are kept.
        /// </summary>
        public void CopyFrom(GamePartBlueprint Source)
        {
            foreach (String Key in Source.Parameters.Keys)
            {
                this.Parameters[Key] = Source.Parameters[Key];
            }
        }

        /// <summary>
        /// Example: Name "Render" with Tile=a gives "Render:  Tile=a", with two spaces because each
        /// pair is prefixed with one.
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder(String.Empty);
            SB.Append(this.Name);
            SB.Append(": ");
            foreach (String Key in this.Parameters.Keys)
            {
                SB.Append(" ");
                SB.Append(Key);
                SB.Append("=");
                SB.Append(this.Parameters[Key]);
            }

            return SB.ToString();
        }
    }

    public class ActorBlueprint
    {
        public String Name = String.Empty;
        public String Inherits = String.Empty;
        public Dictionary<String, Dictionary<string, string>> Properties = new Dictionary<String, Dictionary<string, string>>();
        public Dictionary<String, GamePartBlueprint> Parts = new Dictionary<String, GamePartBlueprint>();
        public Dictionary<string, GamePartBlueprint> Builders = new Dictionary<string, GamePartBlueprint>();
        public Dictionary<String, String> Props = new Dictionary<String, String>();
        public Dictionary<String, String> Tags = new Dictionary<String, String>();
        public Dictionary<String, String> NoinheritTags = new Dictionary<String, String>();
        public List<InventoryObject> Inventory = new List<InventoryObject>();

        public ActorBlueprint()
        {
        }

        public void CopyFrom(ActorBlueprint Source)
        {
            foreach (String PartName in Source.Parts.Keys)
            {
                //Does the target already have this part? If it doesn't, make it!
                if (!this.Parts.ContainsKey(PartName))
                {
                    this.Parts.Add(PartName, new GamePartBlueprint(PartName));
                }
                foreach (String Key in Source.Parts[PartName].Parameters.Keys)
                {
                    // Source values replace the target's for the same key, unlike the add-only
                    // merges below.
                    this.Parts[PartName].Parameters[Key] = Source.Parts[PartName].Parameters[Key];
                }
            }
            foreach (String PropertyName in Source.Properties.Keys)
            {
                if (!Properties.ContainsKey(PropertyName))
                {
                    // A new dictionary is built so the two blueprints don't share the inner map;
                    // an existing target entry is kept whole, not merged key by key.
                    Properties.Add(PropertyName, new Dictionary<string, string>(Source.Properties[PropertyName]));
                }
            }
            foreach (String PropName in Source.Props.Keys)
            {
                if (!Props.ContainsKey(PropName))
                {
                    Props.Add(PropName, Source.Props[PropName]);
                }
            }
            // Only Tags are merged; NoinheritTags and Builders are not read here.
            foreach (String TagName in Source.Tags.Keys)
            {
                if (!Tags.ContainsKey(TagName))
                {
                    Tags.Add(TagName, Source.Tags[TagName]);
                }
            }
            // Not deduplicated: copying from the same source twice lists each inventory entry
            // twice.
            foreach (InventoryObject O in Source.Inventory)
            {
                Inventory.Add(new InventoryObject(O.Blueprint, O.Number, O.Chance, O.NoEquip, O.NoSell, O.NotReal));
            }
        }

        public bool HasProperty(String Name)
        {
            return Properties.ContainsKey(Name);
        }

        public bool HasNoinheritTag(String Name)
        {
            return NoinheritTags.ContainsKey(Name);
        }

        public bool HasTag(String Name)
        {
            return Tags.ContainsKey(Name);
        }

        public int GetIntTag(String Name, int Default = 0)
        {
            if (!Tags.ContainsKey(Name))
            {
                return Default;
            }
            // The default applies only to a missing key; non-numeric text such as "x" makes
            // Convert.ToInt32 throw FormatException, and a null value gives 0.
            return Convert.ToInt32(Tags[Name]);
        }

        public String GetTag(String Name, String Default = "")
        {
            if (!Tags.ContainsKey(Name))
            {
                return Default;
            }
            return Tags[Name];
        }
    }
}
