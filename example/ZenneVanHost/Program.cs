using System;
using System.Windows.Forms;
using ZenneVan;

namespace ZenneVanHost
{
	/// <summary>
	/// Example host: shows the rows of a metadata class, or of an SQL expression, of a database
	/// in a window. Arguments: the database file and the class code or the SQL expression.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] a_Args)
		{
			if(a_Args.Length < 2)
			{
				Console.Error.WriteLine("usage: ZenneVanHost <database file> <class code | SQL expression>");
				return 2;
			}
			string connString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + a_Args[0];
			DataSourceType type = a_Args[1].TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase) ?
				DataSourceType.SQLExpression : DataSourceType.MDBClass;

			Application.EnableVisualStyles();
			Manager manager = new Manager();
			long formHandle = manager.CreateForm();
			string error;
			if(!manager.LoadStructure(0, connString, type, a_Args[1], out error))
			{
				Console.Error.WriteLine(error);
				return 1;
			}
			manager.CreateView(formHandle, GridType.Banded);
			manager.CreateView(formHandle, GridType.Card);
			manager.SetupView(formHandle, GridType.Banded);
			manager.SetupView(formHandle, GridType.Card);
			manager.SetMainView(formHandle, GridType.Banded);
			if(!manager.LoadData(out error))
			{
				Console.Error.WriteLine(error);
				return 1;
			}
			manager.ConnectDataSource(formHandle, true);

			Form window = new Form();
			window.Text = "ZenneVan - " + a_Args[1];
			window.Size = new System.Drawing.Size(900, 500);
			MDBForm mdbForm = manager.GetFormByHandle(formHandle);
			mdbForm.Dock = DockStyle.Fill;
			window.Controls.Add(mdbForm);
			Application.Run(window);
			return 0;
		}
	}
}
