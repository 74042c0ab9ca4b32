// Stand-in for the Unity engine (UnityEngine.Object): base of engine objects with a name, Unity's comparison
// to null and the conversion to bool ("the object exists").
namespace UnityEngine
{
	public class Object
	{
		string objectName = "";

		public string name
		{
			get
			{
				Component component = this as Component;
				return !ReferenceEquals(component, null) ? component.gameObject.name : objectName;
			}
			// Set on game objects and assets only.
			set { objectName = value; }
		}

		// No object is ever destroyed here, so this is reference equality.
		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
