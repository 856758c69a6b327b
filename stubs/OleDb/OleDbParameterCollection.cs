// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbParameterCollection, the
// parameters of an OleDbCommand in the order of its "?" markers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.OleDb
{
	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private List<OleDbParameter> m_List = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter a_Parameter)
		{
			m_List.Add(a_Parameter);
			return a_Parameter;
		}

		public OleDbParameter Add(string a_Name, OleDbType a_Type, int a_Size, string a_SourceColumn)
		{
			return Add(new OleDbParameter(a_Name, a_Type, a_Size, a_SourceColumn));
		}

		public OleDbParameter AddWithValue(string a_Name, object a_Value)
		{
			return Add(new OleDbParameter(a_Name, a_Value));
		}

		// Members DbParameterCollection requires.
		public override int Count { get { return m_List.Count; } }
		public override object SyncRoot { get { return ((ICollection)m_List).SyncRoot; } }
		/// <summary>
		/// In this stub a null passes the cast and is stored, and one parameter can be added to
		/// several collections; the System.Data.OleDb collection throws ArgumentNullException for
		/// null and ArgumentException for a parameter that another collection already holds.
		/// </summary>
		public override int Add(object a_Value) { Add((OleDbParameter)a_Value); return m_List.Count - 1; }
		public override void AddRange(Array a_Values) { foreach (object value in a_Values) Add(value); }
		public override void Clear() { m_List.Clear(); }
		public override bool Contains(object a_Value) { return IndexOf(a_Value) >= 0; }
		public override bool Contains(string a_Name) { return IndexOf(a_Name) >= 0; }
		public override void CopyTo(Array a_Array, int a_Index) { ((ICollection)m_List).CopyTo(a_Array, a_Index); }
		public override IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
		public override int IndexOf(object a_Value) { return m_List.IndexOf(a_Value as OleDbParameter); }
		public override int IndexOf(string a_Name) { return m_List.FindIndex(a_Parameter => a_Parameter.ParameterName == a_Name); }
		public override void Insert(int a_Index, object a_Value) { m_List.Insert(a_Index, (OleDbParameter)a_Value); }
		public override void Remove(object a_Value) { m_List.Remove(a_Value as OleDbParameter); }
		public override void RemoveAt(int a_Index) { m_List.RemoveAt(a_Index); }
		public override void RemoveAt(string a_Name) { m_List.RemoveAt(IndexOf(a_Name)); }
		protected override DbParameter GetParameter(int a_Index) { return m_List[a_Index]; }
		protected override DbParameter GetParameter(string a_Name) { return m_List[IndexOf(a_Name)]; }
		protected override void SetParameter(int a_Index, DbParameter a_Value) { m_List[a_Index] = (OleDbParameter)a_Value; }
		protected override void SetParameter(string a_Name, DbParameter a_Value) { m_List[IndexOf(a_Name)] = (OleDbParameter)a_Value; }
	}
}
