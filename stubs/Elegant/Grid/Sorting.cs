// Stand-in for the sort rules of the commercial Elegant.Grid library (not served): a grid's rows are
// ordered by its SortRules in turn, and the first SortGroupCount rules also group them.
using System.Collections;
using Elegant.Auxilary;

namespace Elegant.Grid
{
	public enum SortDirection
	{
		Ascending,
		Descending
	}

	public class SortRule
	{
		public SortRule(Column column, SortDirection direction)
		{
			Column = column;
			Direction = direction;
		}

		public Column Column { get; private set; }

		public SortDirection Direction { get; internal set; }
	}

	public class SortRuleCollection : CollectionWithEvents
	{
		internal SortRule this[int index]
		{
			get { return (SortRule)List[index]; }
		}

		public int Add(SortRule rule)
		{
			return List.Add(rule);
		}

		internal void Insert(int index, SortRule rule)
		{
			List.Insert(index, rule);
		}

		internal void Remove(SortRule rule)
		{
			List.Remove(rule);
		}

		internal int IndexOf(SortRule rule)
		{
			return List.IndexOf(rule);
		}

		/// <summary>The rule on the given column, or null.</summary>
		internal SortRule Find(Column column)
		{
			foreach (SortRule rule in List)
				if (rule.Column == column)
					return rule;
			return null;
		}
	}
}
