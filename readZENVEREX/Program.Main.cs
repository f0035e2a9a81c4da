using System;
using System.Windows.Forms;
using readZENVEREX.Properties;

namespace readZENVEREX
{
	partial class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			AppMain app;
			string appDir=Application.StartupPath;

			app = new AppMain(appDir);

			return app.parseCmd(args);
		}

	}

}
