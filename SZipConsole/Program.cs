using System;
using System.Threading;

namespace SZipConsole {
  internal class Program {
    private static void Main (string[] args) {
      Console.WriteLine("Start");
      Console.WriteLine();
      Console.WriteLine("Press [Key] to Start!");
      Console.ReadKey();
      var actor = new SZipHandler.Worker();
      // Work runs on its own thread so the main thread stays free to wait for the exit key.
      var actThread = new Thread(actor.Work); 
      actThread.Start();
      Console.WriteLine();
      Console.WriteLine("Press [Key] to Exit!");
      Console.ReadKey();
      // Main does not join the thread; being a foreground thread, it keeps the process alive until
      // Work returns.
      actor.End = true;
    }
  }
}
