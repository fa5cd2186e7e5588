// Stands in for the Parse SDK's ParseQuery<T>: filters, sorts and limits the rows of the in-process store.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject, new()
	{
		private Func<Dictionary<string, object>, bool> m_filter = row => true;
		private string m_orderByDescending;
		/// <summary>
		/// -1 never equals found.Count, so a query without Limit returns every match; the Parse
		/// server returns at most 100 rows by default.
		/// </summary>
		private int m_limit = -1;

		private ParseQuery<T> With(Func<Dictionary<string, object>, bool> _filter, string _orderByDescending, int _limit)
		{
			ParseQuery<T> q = (ParseQuery<T>)MemberwiseClone();
			if (null != _filter)
			{
				Func<Dictionary<string, object>, bool> before = m_filter;
				q.m_filter = row => before(row) && _filter(row);
			}
			q.m_orderByDescending = _orderByDescending;
			q.m_limit = _limit;
			return q;
		}

		public ParseQuery<T> WhereEqualTo(string _key, object _value)
		{
			return With(row => row.ContainsKey(_key) && Equals(row[_key], _value), m_orderByDescending, m_limit);
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string _key, IEnumerable<TIn> _values)
		{
			List<object> list = new List<object>();
			foreach (TIn v in _values) { list.Add(v); }
			return With(row => row.ContainsKey(_key) && list.Contains(row[_key]), m_orderByDescending, m_limit);
		}

		public ParseQuery<T> OrderByDescending(string _key)
		{
			return With(null, _key, m_limit);
		}

		public ParseQuery<T> Limit(int _count)
		{
			return With(null, m_orderByDescending, _count);
		}

		private object SortKey(KeyValuePair<string, Dictionary<string, object>> _row)
		{
			object key;
			_row.Value.TryGetValue(m_orderByDescending, out key);
			return key;
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return Task.Run(() =>
			{
				ParseServer.Reach(ref ParseServer.failNextFind);
				List<KeyValuePair<string, Dictionary<string, object>>> rows = new List<KeyValuePair<string, Dictionary<string, object>>>();
				foreach (KeyValuePair<string, Dictionary<string, object>> r in ParseServer.Rows(ParseObject.ClassNameOf(typeof(T))))
				{
					if (!m_filter(r.Value)) { continue; }
					// A stable sort: after the rows with a key that is not lower.
					int i = rows.Count;
					while (null != m_orderByDescending && i > 0 && Comparer<object>.Default.Compare(SortKey(rows[i - 1]), SortKey(r)) < 0) { --i; }
					rows.Insert(i, r);
				}
				List<T> found = new List<T>();
				foreach (KeyValuePair<string, Dictionary<string, object>> r in rows)
				{
					if (found.Count == m_limit) { break; }
					found.Add(new T() { m_objectId = r.Key, m_data = r.Value });
				}
				return (IEnumerable<T>)found;
			});
		}
	}
}
