using UnityEngine;
using UnityEngine.UI;

namespace SolneVo
{
	/// <summary>
	/// Turns top-bar toggle selections into menu switches by matching each toggle's GameObject
	/// name.
	/// </summary>
	public class TopBarScript : MonoBehaviour
	{
		public static TopBarScript Instance;
		public Toggle notifications;
		public Toggle play;
		public Toggle friends;
		public Toggle shop;
		public Toggle rankings;
		public Toggle extended;
		public void Initialize()
		{
			Instance = this;
		}
		public void SelectedMenu(Toggle t)
		{
			// Only acting when a toggle turns on keeps a toggle that is switching off from firing
			// a second switch.
			if(t.isOn)
			{
				// Names must match exactly. A toggle whose name matches no case does nothing.
				switch(t.name)
				{
				case "Play":
					MenuManager.Instance.SwitchTo(MenuManager.Instance.main);
					break;
				case "Friends":
					MenuManager.Instance.SwitchTo(MenuManager.Instance.friends);
					break;
				case "Store":
					MenuManager.Instance.SwitchTo(MenuManager.Instance.store);
					break;
				case "Rankings":
					// This check uses realRegion, not region.
					if(SDK_Manager.Instance.realRegion == SDK_Manager.Regions.MENA)
					{
						MenuManager.Instance.SwitchTo(MenuManager.Instance.rankings);
					}
					else
					{
						Alerts.GenericMessage("Rankings Coming Soon");
					}
					break;
				case "Extended":
					MenuManager.Instance.SwitchTo(MenuManager.Instance.extendedMenu);
					break;
				case "Notifications":
					MenuManager.Instance.SwitchTo(MenuManager.Instance.notifications);
					break;
				}
			}
		}
	}
}
