/*
 * Entry point that hands the startup folder and arguments to AppMain and returns its exit code.
 */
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
			return new AppMain(Application.StartupPath).parseCmd(args);
		}

	}

}
