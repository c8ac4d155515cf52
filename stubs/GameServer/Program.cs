// Stand-in of the game's save server: the command line that starts it (`-- --port 8080`; no port = a free one), prints its
// base URL and runs until standard input closes or Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] i_Args)
		{
			int l_Port = 0;
			for(int i = 0; i + 1 < i_Args.Length; ++i)
			{
				if(i_Args[i] == "--port")
					l_Port = int.Parse(i_Args[i + 1]);
			}

			using(SaveServer l_Server = new SaveServer())
			{
				l_Server.Start(l_Port);
				Console.WriteLine(l_Server.BaseUrl);
				Console.WriteLine("actions: " + l_Server.ActionsUrl + "   (stop: Ctrl+C or close stdin)");

				ManualResetEventSlim l_Done = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; l_Done.Set(); };
				new Thread(() => { while(Console.In.ReadLine() != null) { } l_Done.Set(); }) { IsBackground = true }.Start();
				l_Done.Wait();
			}
		}
	}
}
