// Stand-in for the DevExpress filter criteria: binary conditions joined by And, their text form
// ("[Name] Like 'ab%'", "[Qty] = 5"), parsing that text back, evaluation over a row, and the
// DataSet WHERE text. Written from the callers in DevExpressXtraGridViewsGrid and ZenneVan.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.Data.Filtering
{
	/// <summary>
	/// Only comparisons and Like are here; the DevExpress enum also has arithmetic and bitwise
	/// members such as Plus, Modulo and BitwiseAnd.
	/// </summary>
	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like }

	public abstract class CriteriaOperator
	{
		// Evaluates the criteria, a_GetValue giving the value of a property by name.
		internal abstract bool Fit(Func<string, object> a_GetValue);

		internal abstract string ToText(bool a_ForDataSet);

		public override string ToString() { return ToText(false); }

		// Reads back the text that ToString writes; null for an empty text.
		public static CriteriaOperator Parse(string a_Text)
		{
			if(string.IsNullOrEmpty(a_Text)) return null;
			// This parser reads only bracketed property names compared with a literal, joined by
			// And, Or and parentheses, and throws FormatException on bad text; DevExpress also
			// accepts unbracketed names, Not, In, Between and functions, and reports bad text with
			// a CriteriaParserException.
			Parser p = new Parser(a_Text);
			CriteriaOperator op = p.ParseOr();
			p.SkipSpaces();
			if(p.Pos != a_Text.Length) throw new FormatException("Invalid criteria: " + a_Text);
			return op;
		}

		internal static string ValueText(object a_Value, bool a_ForDataSet)
		{
			if(a_Value == null || a_Value is DBNull) return "null";
			if(a_Value is string) return "'" + ((string)a_Value).Replace("'", "''") + "'";
			if(a_Value is DateTime)
			{
				DateTime dt = (DateTime)a_Value;
				string fmt = a_ForDataSet ? "MM/dd/yyyy" : "yyyy-MM-dd";
				if(dt.TimeOfDay != TimeSpan.Zero) fmt += " HH:mm:ss";
				return "#" + dt.ToString(fmt, CultureInfo.InvariantCulture) + "#";
			}
			if(a_Value is bool) return ((bool)a_Value) ? "True" : "False";
			if(a_Value is IFormattable) return ((IFormattable)a_Value).ToString(null, CultureInfo.InvariantCulture);
			return "'" + a_Value.ToString().Replace("'", "''") + "'";
		}

		class Parser
		{
			string m_Text;
			public int Pos;
			public Parser(string a_Text) { m_Text = a_Text; }

			public void SkipSpaces() { while(Pos < m_Text.Length && char.IsWhiteSpace(m_Text[Pos])) Pos++; }

			bool Keyword(string a_Word)
			{
				SkipSpaces();
				if(string.Compare(m_Text, Pos, a_Word, 0, a_Word.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
				int end = Pos + a_Word.Length;
				if(char.IsLetter(a_Word[0]) && end < m_Text.Length && char.IsLetterOrDigit(m_Text[end])) return false;
				Pos = end;
				return true;
			}

			public CriteriaOperator ParseOr()
			{
				CriteriaOperator left = ParseAnd();
				while(Keyword("Or")) left = GroupOperator.Combine(GroupOperatorType.Or, left, ParseAnd());
				return left;
			}

			CriteriaOperator ParseAnd()
			{
				CriteriaOperator left = ParseTerm();
				while(Keyword("And")) left = GroupOperator.Combine(GroupOperatorType.And, left, ParseTerm());
				return left;
			}

			CriteriaOperator ParseTerm()
			{
				if(Keyword("("))
				{
					CriteriaOperator inner = ParseOr();
					if(!Keyword(")")) throw new FormatException("Missing ) in criteria: " + m_Text);
					return inner;
				}
				SkipSpaces();
				if(Pos >= m_Text.Length || m_Text[Pos] != '[') throw new FormatException("Invalid criteria: " + m_Text);
				int close = m_Text.IndexOf(']', Pos);
				string name = m_Text.Substring(Pos + 1, close - Pos - 1);
				Pos = close + 1;
				BinaryOperatorType type;
				if(Keyword("Like")) type = BinaryOperatorType.Like;
				else if(Keyword("<>")) type = BinaryOperatorType.NotEqual;
				else if(Keyword(">=")) type = BinaryOperatorType.GreaterOrEqual;
				else if(Keyword("<=")) type = BinaryOperatorType.LessOrEqual;
				else if(Keyword("=")) type = BinaryOperatorType.Equal;
				else if(Keyword(">")) type = BinaryOperatorType.Greater;
				else if(Keyword("<")) type = BinaryOperatorType.Less;
				else throw new FormatException("Invalid operator in criteria: " + m_Text);
				return new BinaryOperator(name, ParseValue(), type);
			}

			object ParseValue()
			{
				SkipSpaces();
				char c = m_Text[Pos];
				if(c == '\'')
				{
					StringBuilder sb = new StringBuilder();
					for(Pos++; ; Pos++)
					{
						if(m_Text[Pos] == '\'')
						{
							if(Pos + 1 < m_Text.Length && m_Text[Pos + 1] == '\'') { sb.Append('\''); Pos++; continue; }
							Pos++;
							return sb.ToString();
						}
						sb.Append(m_Text[Pos]);
					}
				}
				if(c == '#')
				{
					int close = m_Text.IndexOf('#', Pos + 1);
					string s = m_Text.Substring(Pos + 1, close - Pos - 1);
					Pos = close + 1;
					return DateTime.Parse(s, CultureInfo.InvariantCulture);
				}
				int start = Pos;
				while(Pos < m_Text.Length && !char.IsWhiteSpace(m_Text[Pos]) && m_Text[Pos] != ')') Pos++;
				string word = m_Text.Substring(start, Pos - start);
				if(word == "null") return null;
				if(word == "True" || word == "False") return word == "True";
				if(word.IndexOfAny(new char[] { '.', 'E', 'e' }) >= 0) return double.Parse(word, CultureInfo.InvariantCulture);
				return int.Parse(word, CultureInfo.InvariantCulture);
			}
		}
	}

	public class BinaryOperator : CriteriaOperator
	{
		string m_PropertyName;
		object m_Value;
		BinaryOperatorType m_OperatorType;

		public BinaryOperator(string a_PropertyName, object a_Value, BinaryOperatorType a_Type)
		{
			m_PropertyName = a_PropertyName;
			m_Value = a_Value;
			m_OperatorType = a_Type;
		}

		public string PropertyName { get { return m_PropertyName; } }

		// The conditions of a criteria joined by And.
		internal static IEnumerable<BinaryOperator> Conditions(CriteriaOperator a_Criteria)
		{
			if(a_Criteria is BinaryOperator) yield return (BinaryOperator)a_Criteria;
			GroupOperator group = a_Criteria as GroupOperator;
			if(group == null) yield break;
			foreach(CriteriaOperator op in group.Operands)
				foreach(BinaryOperator b in Conditions(op)) yield return b;
		}

		internal override string ToText(bool a_ForDataSet)
		{
			string op;
			switch(m_OperatorType)
			{
				case BinaryOperatorType.Like: op = "Like"; break;
				case BinaryOperatorType.NotEqual: op = "<>"; break;
				case BinaryOperatorType.Greater: op = ">"; break;
				case BinaryOperatorType.Less: op = "<"; break;
				case BinaryOperatorType.GreaterOrEqual: op = ">="; break;
				case BinaryOperatorType.LessOrEqual: op = "<="; break;
				default: op = "="; break;
			}
			return string.Format("[{0}] {1} {2}", m_PropertyName, op, ValueText(m_Value, a_ForDataSet));
		}

		internal override bool Fit(Func<string, object> a_GetValue)
		{
			object cell = a_GetValue(m_PropertyName);
			if(m_OperatorType == BinaryOperatorType.Like)
			{
				if(cell == null || cell is DBNull) return false;
				return Like(Convert.ToString(cell, CultureInfo.CurrentCulture), Convert.ToString(m_Value, CultureInfo.CurrentCulture));
			}
			int cmp = Compare(cell, m_Value);
			switch(m_OperatorType)
			{
				case BinaryOperatorType.NotEqual: return cmp != 0;
				case BinaryOperatorType.Greater: return cmp > 0;
				case BinaryOperatorType.Less: return cmp < 0;
				case BinaryOperatorType.GreaterOrEqual: return cmp >= 0;
				case BinaryOperatorType.LessOrEqual: return cmp <= 0;
				default: return cmp == 0;
			}
		}

		// Compares a cell with a criteria value, turning the value into the cell's type first.
		static int Compare(object a_Cell, object a_Value)
		{
			bool cellNull = a_Cell == null || a_Cell is DBNull, valueNull = a_Value == null || a_Value is DBNull;
			if(cellNull || valueNull) return cellNull == valueNull ? 0 : (cellNull ? -1 : 1);
			try
			{
				if(a_Cell.GetType() != a_Value.GetType())
					a_Value = Convert.ChangeType(a_Value, a_Cell.GetType(), CultureInfo.CurrentCulture);
				if(a_Cell is IComparable) return ((IComparable)a_Cell).CompareTo(a_Value);
			}
			catch(Exception)
			{
			}
			return string.Compare(a_Cell.ToString(), a_Value.ToString(), StringComparison.CurrentCultureIgnoreCase);
		}

		// '%' stands for any text and '_' for one character; case is ignored.
		static bool Like(string a_Text, string a_Pattern)
		{
			string regex = "^" + System.Text.RegularExpressions.Regex.Escape(a_Pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return System.Text.RegularExpressions.Regex.IsMatch(a_Text, regex,
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
		}
	}

	public enum GroupOperatorType { And, Or }

	public class GroupOperator : CriteriaOperator
	{
		GroupOperatorType m_Type;
		List<CriteriaOperator> m_Operands = new List<CriteriaOperator>();

		/// <summary>
		/// Internal here, and groups are built only through Combine; the DevExpress GroupOperator
		/// exposes its operands publicly and has public constructors.
		/// </summary>
		internal List<CriteriaOperator> Operands { get { return m_Operands; } }

		// Joins two criteria, either of which may be null.
		internal static CriteriaOperator Combine(GroupOperatorType a_Type, CriteriaOperator a_Left, CriteriaOperator a_Right)
		{
			if(a_Left == null) return a_Right;
			if(a_Right == null) return a_Left;
			GroupOperator g = new GroupOperator();
			g.m_Type = a_Type;
			g.m_Operands.Add(a_Left);
			g.m_Operands.Add(a_Right);
			return g;
		}

		internal override string ToText(bool a_ForDataSet)
		{
			List<string> parts = new List<string>();
			foreach(CriteriaOperator op in m_Operands)
			{
				string s = op.ToText(a_ForDataSet);
				parts.Add(op is GroupOperator ? "(" + s + ")" : s);
			}
			return string.Join(m_Type == GroupOperatorType.And ? " And " : " Or ", parts.ToArray());
		}

		internal override bool Fit(Func<string, object> a_GetValue)
		{
			foreach(CriteriaOperator op in m_Operands)
			{
				bool fit = op.Fit(a_GetValue);
				if(m_Type == GroupOperatorType.And && !fit) return false;
				if(m_Type == GroupOperatorType.Or && fit) return true;
			}
			return m_Type == GroupOperatorType.And;
		}
	}

	/// <summary>
	/// Only the DataSet form exists here; the DevExpress helper also builds WHERE text for SQL
	/// dialects, such as GetMsSqlWhere.
	/// </summary>
	public static class CriteriaToWhereClauseHelper
	{
		// The criteria as a DataSet filter expression; "" for no criteria.
		public static string GetDataSetWhere(CriteriaOperator a_Criteria)
		{
			return ReferenceEquals(a_Criteria, null) ? "" : a_Criteria.ToText(true);
		}
	}
}
