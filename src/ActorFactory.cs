/*
 * Builds actors from XML blueprints. On first access, Factory reads every "object" element under
 * Resources Data/Blueprints into a table of own entries, then Resolve flattens each one's Inherits
 * chain, parent first, into Blueprints. CreateActor looks a name up there, so an unknown name
 * throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// The actor blueprints, read from every file under Data/Blueprints, and the making of actors
	/// from them.
	/// </summary>
	public class ActorFactory
	{
		private static ActorFactory _Factory;

		public Dictionary<string, ActorBlueprint> Blueprints = new Dictionary<string, ActorBlueprint>();

		/// <summary>
		/// The blueprints are loaded on first use.
		/// </summary>
		public static ActorFactory Factory
		{
			get
			{
				if (_Factory == null)
				{
					_Factory = new ActorFactory();
					_Factory.LoadBlueprints();
				}
				return _Factory;
			}
		}

		public Actor CreateObject(string Blueprint)
		{
			return ActorFactory.CreateActor(Blueprint);
		}

		/// <summary>
		/// A new actor with ActorPhysics and the blueprint's parts, their parameters loaded, its
		/// skeleton built, told "ObjectCreated". It is not placed in any cell.
		/// </summary>
		public static Actor CreateActor(string Blueprint)
		{
			ActorBlueprint B = Factory.Blueprints[Blueprint];
			Actor A = new Actor();
			A.Blueprint = Blueprint;
			// ActorPhysics goes on before the blueprint's parts, so each actor has it whether or
			// not its blueprint lists it.
			A.AddPart(new QualeVel.Parts.ActorPhysics());
			foreach (string PartName in B.Parts.Keys)
			{
				A.AddPart(PartName);
			}
			A.LoadBlueprint();
			A.InitSkeleton(A.DefaultImage);
			QualeVel.Parts.FogManager.AddObject(A);
			A.FireEvent("ObjectCreated");
			return A;
		}

		public void LoadBlueprints()
		{
			Dictionary<string, ActorBlueprint> Own = new Dictionary<string, ActorBlueprint>();
			foreach (UnityEngine.Object O in Resources.LoadAll("Data/Blueprints"))
			{
				TextAsset TA = O as TextAsset;
				if (TA == null)
				{
					continue;
				}
				XmlDocument Doc = new XmlDocument();
				Doc.LoadXml(TA.text);
				foreach (XmlNode Node in Doc.DocumentElement.ChildNodes)
				{
					if (Node.Name == "object")
					{
						ActorBlueprint B = ReadBlueprint(Node);
						// Keyed by Name: a later object with the same Name replaces the earlier
						// one, across files too.
						Own[B.Name] = B;
					}
				}
			}
			foreach (string Name in Own.Keys)
			{
				Resolve(Name, Own);
			}
		}

		private static ActorBlueprint ReadBlueprint(XmlNode Node)
		{
			ActorBlueprint B = new ActorBlueprint();
			B.Name = Node.Attributes["Name"].Value;
			if (Node.Attributes["Inherits"] != null)
			{
				B.Inherits = Node.Attributes["Inherits"].Value;
			}
			foreach (XmlNode Child in Node.ChildNodes)
			{
				if (Child.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				// Every child element needs a Name attribute; for parts and properties, its other
				// attributes become the entry's values as strings.
				string ChildName = Child.Attributes["Name"].Value;
				if (Child.Name == "part")
				{
					GamePartBlueprint P = new GamePartBlueprint(ChildName);
					foreach (XmlAttribute Attribute in Child.Attributes)
					{
						if (Attribute.Name != "Name")
						{
							P.Parameters[Attribute.Name] = Attribute.Value;
						}
					}
					B.Parts[ChildName] = P;
				}
				else if (Child.Name == "tag")
				{
					// A tag without a Value attribute is stored as the empty string.
					B.Tags[ChildName] = Child.Attributes["Value"] == null ? string.Empty : Child.Attributes["Value"].Value;
				}
				else if (Child.Name == "property")
				{
					Dictionary<string, string> Values = new Dictionary<string, string>();
					foreach (XmlAttribute Attribute in Child.Attributes)
					{
						if (Attribute.Name != "Name")
						{
							Values[Attribute.Name] = Attribute.Value;
						}
					}
					B.Properties[ChildName] = Values;
				}
			}
			return B;
		}

		/// <summary>
		/// A blueprint is a copy of its resolved parent overwritten by its own entries.
		/// </summary>
		private ActorBlueprint Resolve(string Name, Dictionary<string, ActorBlueprint> Own)
		{
			// Resolve recurses into parents, so a name may already be here from an earlier child;
			// returning it keeps Blueprints.Add below from throwing on a duplicate key.
			if (this.Blueprints.ContainsKey(Name))
			{
				return this.Blueprints[Name];
			}
			ActorBlueprint B = Own[Name];
			if (string.IsNullOrEmpty(B.Inherits))
			{
				this.Blueprints.Add(Name, B);
				return B;
			}
			ActorBlueprint Result = new ActorBlueprint();
			Result.Name = Name;
			Result.Inherits = B.Inherits;
			// The parent is resolved first and copied in; a parent name that no file defines
			// throws at Own[Name] in that call.
			Result.CopyFrom(Resolve(B.Inherits, Own));
			foreach (GamePartBlueprint P in B.Parts.Values)
			{
				// A part the parent lacks is added empty, so the child's part is copied onto an
				// entry either way.
				if (!Result.Parts.ContainsKey(P.Name))
				{
					Result.Parts.Add(P.Name, new GamePartBlueprint(P.Name));
				}
				Result.Parts[P.Name].CopyFrom(P);
			}
			foreach (KeyValuePair<string, string> Tag in B.Tags)
			{
				// Tags overwrite one key at a time: parent {Image=a, Tier=1} and child {Image=b}
				// give {Image=b, Tier=1}.
				Result.Tags[Tag.Key] = Tag.Value;
			}
			foreach (KeyValuePair<string, Dictionary<string, string>> Property in B.Properties)
			{
				// A property is replaced whole, not merged: parent Light {Radius=3, Color=red} and
				// child Light {Radius=5} give Light {Radius=5}.
				Result.Properties[Property.Key] = Property.Value;
			}
			this.Blueprints.Add(Name, Result);
			return Result;
		}
	}
}
