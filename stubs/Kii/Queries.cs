// Stand-in (a small working replacement) for the Kii Cloud SDK: queries over the objects of a bucket kept in kii.json
// in the GAME_DATA folder. Clauses compare numbers numerically whatever their stored type (int, long, double) and
// strings ordinally; a value of another type never matches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace KiiCorp.Cloud.Storage
{
	public delegate void KiiQueryCallback<T>(KiiQueryResult<T> result, Exception exception);
	public delegate void CountCallback(KiiBucket bucket, KiiQuery query, int count, Exception exception);

	public class KiiQueryResult<T> : List<T>
	{
		internal KiiQueryResult(IEnumerable<T> items) : base(items) { }
	}

	public class KiiClause
	{
		readonly Func<Dictionary<string, object>, bool> test;

		KiiClause(Func<Dictionary<string, object>, bool> test) { this.test = test; }

		internal bool Matches(Dictionary<string, object> fields) { return test(fields); }

		public static KiiClause Equals(string key, int value) { return Test(key, value, c => c == 0); }
		public static KiiClause Equals(string key, string value) { return Test(key, value, c => c == 0); }
		public static KiiClause GreaterThan(string key, long value) { return Test(key, value, c => c > 0); }
		public static KiiClause GreaterThan(string key, object value) { return Test(key, KiiStore.Normalize(value), c => c > 0); }
		public static KiiClause And(params KiiClause[] clauses) { return new KiiClause(f => clauses.All(c => c.Matches(f))); }

		static KiiClause Test(string key, object value, Func<int, bool> accept)
		{
			return new KiiClause(f =>
			{
				int? c = Compare(KiiStore.Field(f, key), value);
				return c.HasValue && accept(c.Value);
			});
		}

		// Null when the two values cannot be compared.
		internal static int? Compare(object a, object b)
		{
			if (KiiStore.IsNumber(a) && KiiStore.IsNumber(b)) return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
			if (a is string && b is string) return string.CompareOrdinal((string)a, (string)b);
			return null;
		}
	}

	public class KiiQuery
	{
		readonly KiiClause clause;
		string sortKey;

		public KiiQuery() { }
		public KiiQuery(KiiClause clause) { this.clause = clause; }

		// The most objects a query returns; 0 returns all.
		public int Limit { get; set; }

		public void SortByDesc(string key) { sortKey = key; }

		internal IEnumerable<KiiObject> Filter(IEnumerable<KiiObject> objects)
		{
			return clause == null ? objects : objects.Where(o => clause.Matches(o.fields));
		}

		// Filtered, sorted (numbers, then strings, then the rest, each descending) and limited.
		internal IEnumerable<KiiObject> Apply(IEnumerable<KiiObject> objects)
		{
			IEnumerable<KiiObject> found = Filter(objects);
			if (sortKey != null) found = found.OrderByDescending(o => KiiStore.Field(o.fields, sortKey), Comparer<object>.Create(Order));
			return Limit > 0 ? found.Take(Limit) : found;
		}

		static int Order(object a, object b)
		{
			int c = Rank(a).CompareTo(Rank(b));
			return c != 0 ? c : KiiClause.Compare(a, b) ?? 0;
		}

		static int Rank(object value) { return KiiStore.IsNumber(value) ? 2 : value is string ? 1 : 0; }
	}
}
