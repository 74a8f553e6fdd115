/*
 * Holds debug and logging switches plus a network timeout in seconds, and copies all values from
 * another instance in place by reflection.
 */
using System.Reflection;

namespace JALNEDOR.Base
{
	public class BaseDebugConfig
	{
		public bool OpenLoignLog = true;
		public bool OpenDBLog = true;
		public bool OpenNetLog = false;
		public bool OpenHBLog = false;
		public bool DevMode = false;
		public bool LogClientMessage = false;
		public bool EncryptLog = false;
		public float NetConnectionTimeoutSec = 180;

		public void Set(BaseDebugConfig other)
		{
			var t = other.GetType();
			// Fields declared directly on other's runtime type are copied, private ones included;
			// below, properties whose value is null or that lack a setter are skipped.
			var fields = t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (var field in fields)
			{
				var o = field.GetValue(other);
				var n = field.Name;
				field.SetValue(this, o);
			}

			// 属性值隐射
			PropertyInfo[] properties = this.GetType().GetProperties();
			foreach (PropertyInfo p in properties)
			{
				var o = p.GetValue(other, null);

				if (o == null)
				{
					continue;
				}

				if (p.GetSetMethod() == null)
				{
					continue;
				}
				p.SetValue(this, o, null);

			}
		}
	}
}
