// Stands in for the Parse SDK's ParseObject and attributes, and for the Parse server: an in-process store.
// It stays a stand-in: a test may make the next find or save fail, as a request that cannot reach the server.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string _className)
		{
			ClassName = _className;
		}

		public string ClassName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ParseFieldNameAttribute : Attribute
	{
		public ParseFieldNameAttribute(string _fieldName)
		{
			FieldName = _fieldName;
		}

		public string FieldName { get; private set; }
	}

	public class ParseObject
	{
		internal Dictionary<string, object> m_data = new Dictionary<string, object>();
		internal string m_objectId;

		// Class names come from [ParseClassName]; the in-process store needs no registry.
		public static void RegisterSubclass<T>() where T : ParseObject, new()
		{
		}

		internal static string ClassNameOf(Type _type)
		{
			return _type.GetCustomAttribute<ParseClassNameAttribute>().ClassName;
		}

		private string FieldNameOf(string _propertyName)
		{
			ParseFieldNameAttribute attr = GetType().GetProperty(_propertyName).GetCustomAttribute<ParseFieldNameAttribute>();
			return null == attr ? _propertyName : attr.FieldName;
		}

		public object this[string _key]
		{
			get { return m_data[_key]; }
			set { m_data[_key] = value; }
		}

		protected T GetProperty<T>([CallerMemberName] string _propertyName = null)
		{
			object value;
			return m_data.TryGetValue(FieldNameOf(_propertyName), out value) ? (T)value : default(T);
		}

		protected void SetProperty<T>(T _value, [CallerMemberName] string _propertyName = null)
		{
			m_data[FieldNameOf(_propertyName)] = _value;
		}

		public Task SaveAsync()
		{
			Dictionary<string, object> data = new Dictionary<string, object>(m_data);
			return Task.Run(() => ParseServer.Save(this, data));
		}
	}

	// The server side: rows by class name. Tests call Reset between runs.
	public static class ParseServer
	{
		private static readonly object s_lock = new object();
		private static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> s_classes = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		private static int s_nextId;

		// Test hooks: the next find or save faults.
		public static bool failNextFind;
		public static bool failNextSave;

		public static void Reset()
		{
			lock (s_lock)
			{
				s_classes.Clear();
				s_nextId = 0;
				failNextFind = failNextSave = false;
			}
		}

		internal static void Reach(ref bool _failNext)
		{
			lock (s_lock)
			{
				if (!_failNext) { return; }
				_failNext = false;
			}
			throw new InvalidOperationException("The server could not be reached");
		}

		internal static void Save(ParseObject _obj, Dictionary<string, object> _data)
		{
			Reach(ref failNextSave);
			string className = ParseObject.ClassNameOf(_obj.GetType());
			lock (s_lock)
			{
				Dictionary<string, Dictionary<string, object>> rows;
				if (!s_classes.TryGetValue(className, out rows)) { s_classes[className] = rows = new Dictionary<string, Dictionary<string, object>>(); }
				// Ids here come from a running counter in eight hex digits, so the first save gets
				// 00000001, whereas the Parse server hands out random ten-character ids.
				if (null == _obj.m_objectId) { _obj.m_objectId = (++s_nextId).ToString("x8"); }
				rows[_obj.m_objectId] = _data;
			}
		}

		internal static List<KeyValuePair<string, Dictionary<string, object>>> Rows(string _className)
		{
			List<KeyValuePair<string, Dictionary<string, object>>> copy = new List<KeyValuePair<string, Dictionary<string, object>>>();
			lock (s_lock)
			{
				Dictionary<string, Dictionary<string, object>> rows;
				if (s_classes.TryGetValue(_className, out rows))
				{
					foreach (KeyValuePair<string, Dictionary<string, object>> r in rows)
					{
						copy.Add(new KeyValuePair<string, Dictionary<string, object>>(r.Key, new Dictionary<string, object>(r.Value)));
					}
				}
			}
			return copy;
		}
	}
}
