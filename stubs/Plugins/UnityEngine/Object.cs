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
			set
			{
				Component component = this as Component;
				if (!ReferenceEquals(component, null))
				{
					component.gameObject.name = value;
				}
				else
				{
					objectName = value;
				}
			}
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null);
			bool bNull = ReferenceEquals(b, null);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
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
