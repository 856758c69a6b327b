using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using ZenneVan;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenneVan.Tests
{
	/// <summary>
	/// A demo database made in a temporary file from the shipped SQL, and a Manager with one form
	/// loaded from it the way the example host does.
	/// </summary>
	sealed class TestDatabase : IDisposable
	{
		public string FileName { get; } = Path.Combine(Path.GetTempPath(), "zennevan-" + Guid.NewGuid().ToString("N") + ".db");
		public string ConnectionString { get { return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + FileName; } }
		public Manager Manager { get; } = new Manager();
		public long Form { get; private set; }

		public TestDatabase()
		{
			SqliteConnection.CreateFile(FileName);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			Execute(File.ReadAllText(Path.Combine(dir, "mdb_schema.sql")));
			Execute(File.ReadAllText(Path.Combine(dir, "demo.sql")));
		}

		public void Execute(string a_Sql)
		{
			using(SqliteConnection conn = new SqliteConnection("Data Source=" + FileName))
			{
				conn.Open();
				using(SqliteCommand cmd = new SqliteCommand(a_Sql, conn)) cmd.ExecuteNonQuery();
			}
		}

		public object Scalar(string a_Sql)
		{
			using(SqliteConnection conn = new SqliteConnection("Data Source=" + FileName))
			{
				conn.Open();
				using(SqliteCommand cmd = new SqliteCommand(a_Sql, conn)) return cmd.ExecuteScalar();
			}
		}

		// Loads a class code or SQL expression into a new form, both views set up, banded shown.
		public Manager Load(string a_ClassOrSql, DataSourceType a_Type = DataSourceType.MDBClass)
		{
			Form = Manager.CreateForm();
			string error;
			if(!Manager.LoadStructure(0, ConnectionString, a_Type, a_ClassOrSql, out error)) throw new Exception(error);
			Manager.CreateView(Form, GridType.Banded);
			Manager.CreateView(Form, GridType.Card);
			Manager.SetupView(Form, GridType.Banded);
			Manager.SetupView(Form, GridType.Card);
			Manager.SetMainView(Form, GridType.Banded);
			if(!Manager.LoadData(out error)) throw new Exception(error);
			Manager.ConnectDataSource(Form, true);
			return Manager;
		}

		// A further form on the loaded data, showing the given view.
		public long AddForm(GridType a_Type)
		{
			long form = Manager.CreateForm();
			Manager.CreateView(form, a_Type);
			Manager.SetupView(form, a_Type);
			Manager.SetMainView(form, a_Type);
			Manager.ConnectDataSource(form, true);
			return form;
		}

		// Runs a_Action, answering Yes to each message box that it shows.
		public static void AnswerYes(Action a_Action)
		{
			using(Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += (s, e) => { foreach(Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) f.DialogResult = DialogResult.Yes; };
				timer.Start();
				a_Action();
			}
		}

		public void Dispose()
		{
			Manager.Clear();
			try { File.Delete(FileName); } catch(IOException) { }
		}
	}
}
