// Stand-in for the Unity engine (UnityEngine.UI): the widgets as plain state. Setting Toggle.isOn to a new
// value fires onValueChanged; in a ToggleGroup, turning one on turns the others off first, and without
// allowSwitchOff the last one on cannot be turned off.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public void Select()
		{
		}
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
	}

	public class Toggle : Selectable
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		ToggleGroup toggleGroup;
		bool on;

		public ToggleGroup group
		{
			get { return toggleGroup; }
			set
			{
				if (toggleGroup != null)
				{
					toggleGroup.toggles.Remove(this);
				}
				toggleGroup = value;
				if (value != null)
				{
					value.toggles.Add(this);
				}
			}
		}

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value)
				{
					return;
				}
				if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && !toggleGroup.OtherIsOn(this))
				{
					return;
				}
				on = value;
				if (value && toggleGroup != null)
				{
					foreach (Toggle other in toggleGroup.toggles.ToArray())
					{
						if (other != this)
						{
							other.isOn = false;
						}
					}
				}
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal bool OtherIsOn(Toggle toggle)
		{
			foreach (Toggle other in toggles)
			{
				if (other != toggle && other.isOn)
				{
					return true;
				}
			}
			return false;
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class Slider : Selectable
	{
		public float value { get; set; }
	}
}
