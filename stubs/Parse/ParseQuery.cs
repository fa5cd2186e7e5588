// Stands in for the Parse SDK's ParseQuery<T>: filters, sorts and limits the rows of the in-process store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject, new()
	{
		List<Func<Dictionary<string, object>, bool>> m_filters = new List<Func<Dictionary<string, object>, bool>>();
		string m_orderByDescending;
		int m_limit = -1;

		ParseQuery<T> With(Func<Dictionary<string, object>, bool> filter, string orderByDescending, int limit)
		{
			var q = (ParseQuery<T>)MemberwiseClone();
			q.m_filters = new List<Func<Dictionary<string, object>, bool>>(m_filters);
			if (filter != null)
			{
				q.m_filters.Add(filter);
			}
			q.m_orderByDescending = orderByDescending;
			q.m_limit = limit;
			return q;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return With(row => row.ContainsKey(key) && Equals(row[key], value), m_orderByDescending, m_limit);
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			var list = values.Cast<object>().ToList();
			return With(row => row.ContainsKey(key) && list.Contains(row[key]), m_orderByDescending, m_limit);
		}

		public ParseQuery<T> OrderByDescending(string key)
		{
			return With(null, key, m_limit);
		}

		public ParseQuery<T> Limit(int count)
		{
			return With(null, m_orderByDescending, count);
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return Task.Run(() =>
			{
				IEnumerable<KeyValuePair<string, Dictionary<string, object>>> rows = ParseServer.Rows(ParseObject.ClassNameOf(typeof(T)));
				rows = rows.Where(r => m_filters.All(f => f(r.Value)));
				if (m_orderByDescending != null)
				{
					rows = rows.OrderByDescending(r => r.Value.ContainsKey(m_orderByDescending) ? r.Value[m_orderByDescending] : null, Comparer<object>.Default);
				}
				if (m_limit >= 0)
				{
					rows = rows.Take(m_limit);
				}
				return (IEnumerable<T>)rows.Select(r => new T() { m_objectId = r.Key, m_data = r.Value }).ToList();
			});
		}
	}
}
