// Stands in for the Parse SDK's ParseObject and attributes, and for the Parse server: an in-process store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ParseFieldNameAttribute : Attribute
	{
		public ParseFieldNameAttribute(string fieldName)
		{
			FieldName = fieldName;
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

		internal static string ClassNameOf(Type type)
		{
			return type.GetCustomAttribute<ParseClassNameAttribute>().ClassName;
		}

		string FieldNameOf(string propertyName)
		{
			var attr = GetType().GetProperty(propertyName).GetCustomAttribute<ParseFieldNameAttribute>();
			return attr == null ? propertyName : attr.FieldName;
		}

		public object this[string key]
		{
			get { return m_data[key]; }
			set { m_data[key] = value; }
		}

		protected T GetProperty<T>([CallerMemberName] string propertyName = null)
		{
			object value;
			return m_data.TryGetValue(FieldNameOf(propertyName), out value) ? (T)value : default(T);
		}

		protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
		{
			m_data[FieldNameOf(propertyName)] = value;
		}

		public Task SaveAsync()
		{
			var data = new Dictionary<string, object>(m_data);
			return Task.Run(() => ParseServer.Save(this, data));
		}
	}

	// The server side: rows by class name. Tests call Reset between runs.
	public static class ParseServer
	{
		static readonly object s_lock = new object();
		static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> s_classes = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		static int s_nextId;

		public static void Reset()
		{
			lock (s_lock)
			{
				s_classes.Clear();
				s_nextId = 0;
			}
		}

		internal static void Save(ParseObject obj, Dictionary<string, object> data)
		{
			string className = ParseObject.ClassNameOf(obj.GetType());
			lock (s_lock)
			{
				Dictionary<string, Dictionary<string, object>> rows;
				if (!s_classes.TryGetValue(className, out rows))
				{
					s_classes[className] = rows = new Dictionary<string, Dictionary<string, object>>();
				}
				if (obj.m_objectId == null)
				{
					obj.m_objectId = (++s_nextId).ToString("x8");
				}
				rows[obj.m_objectId] = data;
			}
		}

		internal static List<KeyValuePair<string, Dictionary<string, object>>> Rows(string className)
		{
			lock (s_lock)
			{
				Dictionary<string, Dictionary<string, object>> rows;
				if (!s_classes.TryGetValue(className, out rows))
				{
					return new List<KeyValuePair<string, Dictionary<string, object>>>();
				}
				return rows.Select(r => new KeyValuePair<string, Dictionary<string, object>>(r.Key, new Dictionary<string, object>(r.Value))).ToList();
			}
		}
	}
}
