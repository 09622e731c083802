    /*
     * Keeps a single running copy of the application and passes file arguments to it. At startup a
     * second copy sends its first argument through the named pipe "uTorrentClient" and kills
     * itself. The first copy records its own argument in StartupFile.File, starts a background
     * thread that adds each piped message to the same list, and runs the bootstrapper.
     */
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.IO.Pipes;
    using System.Windows;
    using uTorrentNetClient.ModelDesign.Helper;

    namespace uTorrentNetClient
    {
        /// <summary>
        /// Interaction logic for Shell.xaml
        /// </summary>
        public partial class App : Application
        {
            /// <summary>
            /// Set by OnExit. The pipe loop reads it only between connections, so a thread blocked
            /// waiting for a client does not see it.
            /// </summary>
            private bool closing = false;
            private string processName = string.Empty;

            protected override void OnExit(ExitEventArgs e)
            {
                base.OnExit(e);
                closing = true;
            }

            protected override void OnStartup(StartupEventArgs e)
            {
                processName = Process.GetCurrentProcess().ProcessName;
                // This is checked before the arguments, so one result decides both where the file
                // goes and whether this copy keeps running.
                var running = getRunningProcess();
                if (e.Args != null && e.Args.Length > 0)
                {
                    if (running != null)
                        toPipe(e.Args[0]);
                    else
                        StartupFile.File.Add(e.Args[0]);
                }
                if (running != null)
                {
                    // Kill ends this copy at once, without the normal shutdown that would run
                    // OnExit.
                    Process.GetCurrentProcess().Kill();
                }
                else
                {
                    startPipeServer();
                    base.OnStartup(e);

                    BootStrapper boot = new BootStrapper();
                    boot.Run();
                }
            }

            private Process getRunningProcess()
            {
                var cp = Process.GetCurrentProcess();
                var allProcess = Process.GetProcessesByName(cp.ProcessName);
                // Any process with the same name but a different Id counts. With none,
                // FirstOrDefault returns null.
                var otherProcess = allProcess.FirstOrDefault(x => x.Id != cp.Id);
                return otherProcess;
            }

            private void startPipeServer()
            {
                // As a background thread, it does not keep the process alive after the application
                // exits.
                var t = new Thread(checkPipeServer) { IsBackground = true };
                t.Start();
            }

            private void toPipe(string fileName)
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", "uTorrentClient", PipeDirection.Out))
                {
                    // Connect has no timeout, so it blocks until the first copy's server is
                    // listening.
                    pipeClient.Connect();

                    using (var sw = new System.IO.StreamWriter(pipeClient))
                    {
                        sw.AutoFlush = true;
                        // No terminator is written. The server reads to end of stream, so the
                        // message ends when the writer is disposed and the pipe closes.
                        sw.Write(fileName);
                    }
                    pipeClient.Close();
                }
            }

            private void checkPipeServer()
            {
                try
                {
                    while (!closing)
                    {
                        // Each pass creates a new server stream that takes one client and closes
                        // it after reading.
                        using (var pipeServer = new NamedPipeServerStream("uTorrentClient", PipeDirection.In))
                        {
                            // A broken connection drops only its own message; the loop then
                            // listens again.
                            try
                            {
                                pipeServer.WaitForConnection();

                                using (var sr = new System.IO.StreamReader(pipeServer))
                                {
                                    string fileName = sr.ReadToEnd();
                                    StartupFile.File.Add(fileName);
                                }
                            }
                            catch (System.IO.IOException) { }

                            pipeServer.Close();
                        }
                    }
                }
                catch { }
            }
        }
    }
