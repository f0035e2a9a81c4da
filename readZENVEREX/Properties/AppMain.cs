using System.IO;

namespace readZENVEREX.Properties
{
	/// <summary>
	/// Makes the program folder the working folder, so the relative paths (config.xml,
	/// GroupConfig.xml, Groups, the host folders) and Application.StartupPath name one place.
	/// </summary>
	class AppMain
	{
		string appDir;

		public AppMain(string appDir)
		{
			this.appDir=appDir;
		}

		public int parseCmd(string[] args)
		{
			Directory.SetCurrentDirectory(appDir);
			Program.Run();
			return 0;
		}

	}

}
