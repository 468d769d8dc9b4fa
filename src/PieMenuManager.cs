using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Shows one radial menu at a time: a button for each item on a ring around the menu's object.
	/// Tapping an item's button, or pressing its controller input, sends the item's command through
	/// ViewManager.FireCommand.
	/// </summary>
	public class PieMenuManager : MonoBehaviour
	{
		private static PieMenuManager _Instance;

		/// <summary>
		/// Made on first use, on an object of its own, and again after a scene change destroyed it.
		/// </summary>
		public static PieMenuManager Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new GameObject("PieMenuManager").AddComponent<PieMenuManager>();
				}
				return _Instance;
			}
		}

		private const float ButtonSize = 64f;

		private PieMenu Current;
		private List<GameObject> Buttons = new List<GameObject>();

		public bool ShowingMenu()
		{
			return Buttons.Count > 0;
		}

		public void CloseAll()
		{
			foreach (GameObject Button in Buttons)
			{
				GameObject.Destroy(Button);
			}
			Buttons.Clear();
			Current = null;
			if (ViewManager.Manager != null)
			{
				ViewManager.Manager.OnCommand -= OnCommand;
			}
		}

		public void Show(PieMenu Menu)
		{
			CloseAll();
			Current = Menu;

			int n = Menu.menuItems.Length;
			// The ring is just long enough for the buttons with the menu's spacing between them.
			float Radius = Mathf.Max(ButtonSize, n * (ButtonSize + Menu.spacing) / (2f * Mathf.PI));
			for (int i = 0; i < n; i++)
			{
				// The first item sits straight above the centre, the others follow clockwise.
				float Angle = (90f - 360f * i / n) * Mathf.Deg2Rad;
				// A tap on the button fires "PieMenu:<index>:<name>" (see OnCommand); the name is
				// the command's own name, e.g. "UpgradeBuilding" for "Command:UpgradeBuilding=<id>".
				GameObject Button = new GameObject("Command{nopunch}-PieMenu:" + i + ":" + Menu.menuItems[i].command.Replace("Command:", string.Empty).Split('=')[0]);
				Button.transform.position = Menu.transform.position + new Vector3(Mathf.Cos(Angle) * Radius, Mathf.Sin(Angle) * Radius, -1f);
				Button.AddComponent<BoxCollider>().size = new Vector3(ButtonSize, ButtonSize, 1f);
				Buttons.Add(Button);
			}

			// Commands no view takes reach the manager's event, which is where the buttons' taps go.
			ViewManager.Manager.OnCommand += OnCommand;
		}

		private void OnCommand(string Command)
		{
			if (Current == null || !Command.StartsWith("PieMenu:"))
			{
				return;
			}
			ViewManager.Manager.FireCommand(Current.menuItems[Convert.ToInt32(Command.Split(':')[1])].command);
		}

		void Update()
		{
			// The menu's actor was destroyed (e.g. deleted through the menu): its buttons go too.
			if (Current == null)
			{
				if (Buttons.Count > 0)
				{
					CloseAll();
				}
				return;
			}

			foreach (PieMenuItem Item in Current.menuItems)
			{
				if (!string.IsNullOrEmpty(Item.Input) && InputManager.GetInputDown(Item.Input))
				{
					ViewManager.Manager.FireCommand(Item.command);
					return;
				}
			}
		}
	}
}
