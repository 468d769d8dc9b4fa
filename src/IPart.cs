using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace QualeVel
{
	/// <summary>
	/// The base of every part: a component of an Actor that listens to the events it registers for
	/// and is updated every frame. Parts are found by Name, which is their type's simple name.
	/// </summary>
	public class IPart
	{
		public string Name;

		public Actor ParentObject;

		public IPart()
		{
			this.Name = this.GetType().Name;
		}

		/// <summary>
		/// The player of the running controller (the town's or the dungeon's), or null.
		/// </summary>
		public Actor Player
		{
			get
			{
				if (GameController.CurrentController == null)
				{
					return null;
				}
				return GameController.CurrentController.Player;
			}
		}

		public bool IsPlayer()
		{
			return this.ParentObject != null && this.ParentObject.IsPlayer();
		}

		public virtual void Register(Actor Object)
		{
		}

		public virtual void Unregister(Actor Object)
		{
		}

		public virtual bool FireEvent(ActorEvent E)
		{
			return true;
		}

		public virtual void Update()
		{
		}

		/// <summary>
		/// Copies this part's parameters from the owner's blueprint (if it lists this part) into the
		/// public fields or settable properties of the same name; other names are ignored.
		/// </summary>
		public virtual void LoadBlueprint()
		{
			GamePartBlueprint PartBlueprint;
			if (!this.ParentObject.GetBlueprint().Parts.TryGetValue(this.Name, out PartBlueprint))
			{
				return;
			}
			Type T = this.GetType();
			foreach (KeyValuePair<string, string> Parameter in PartBlueprint.Parameters)
			{
				FieldInfo Field = T.GetField(Parameter.Key, BindingFlags.Public | BindingFlags.Instance);
				if (Field != null)
				{
					Field.SetValue(this, IPart.ConvertParameter(Parameter.Value, Field.FieldType));
					continue;
				}
				PropertyInfo Property = T.GetProperty(Parameter.Key, BindingFlags.Public | BindingFlags.Instance);
				if (Property != null && Property.CanWrite)
				{
					Property.SetValue(this, IPart.ConvertParameter(Parameter.Value, Property.PropertyType), null);
				}
			}
		}

		public static object ConvertParameter(string Value, Type T)
		{
			if (T.IsEnum)
			{
				return Enum.Parse(T, Value, true);
			}
			return Convert.ChangeType(Value, T, CultureInfo.InvariantCulture);
		}
	}
}
