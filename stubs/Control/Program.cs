// Stand-in for the CNC control program, which is not on this machine. It serves the named pipes that the control
// serves (CNC12_SKINNING_1..4 and CNC12_VIRTUAL_CONTROL_PANEL), several clients at once, one line per request and
// one line per answer, and answers from a state file: one "request<TAB>answer" a line, the request written as
// CNCPipe sends it, with or without its trailing _0/_1 save flag (lines without a tab are ignored).
// A request not in the file whose second _-word holds SET or Set is a write: it answers SUCCESS, and from then on
// the matching read (GET/Get in its place, without the last word and the save flag) answers SUCCESS_<last word>.
// A skinning-data packet (190 bytes beginning with "Plc1") is read whole and answered SUCCESS. Anything else
// answers ERROR_INVALID_REQUEST. Each request is printed.
//
// Usage: Control <state file>
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Control
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: Control <state file>");
                return 2;
            }
            using (ControlServer server = new ControlServer(args[0]))
            {
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                server.Start();
                Console.WriteLine("Serving " + string.Join(", ", ControlServer.PipeNames) + " from " + args[0] + "; Ctrl+C stops.");
                stop.WaitOne();
            }
            return 0;
        }
    }

    public sealed class ControlServer : IDisposable
    {
        internal static readonly string[] PipeNames = { "CNC12_SKINNING_1", "CNC12_SKINNING_2", "CNC12_SKINNING_3", "CNC12_SKINNING_4", "CNC12_VIRTUAL_CONTROL_PANEL" };
        private const int SkinningPacketLength = 190;

        private readonly Dictionary<string, string> m_state = new Dictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> m_written = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<Stream, bool> m_streams = new ConcurrentDictionary<Stream, bool>();
        private readonly List<Task> m_listeners = new List<Task>();
        private CancellationTokenSource m_cancel;

        public ControlServer(string statePath)
        {
            foreach (string line in File.ReadAllLines(statePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) { m_state[line.Substring(0, tab)] = line.Substring(tab + 1); }
            }
        }

        public void Start()
        {
            m_cancel = new CancellationTokenSource();
            CancellationToken cancel = m_cancel.Token;
            foreach (string name in PipeNames)
            {
                m_listeners.Add(Task.Run(() => Listen(name, cancel)));
            }
        }

        public void Dispose()
        {
            if (m_cancel == null) { return; }
            m_cancel.Cancel();
            foreach (Stream stream in m_streams.Keys) { stream.Dispose(); }
            try { Task.WaitAll(m_listeners.ToArray()); } catch (AggregateException) { }
            m_listeners.Clear();
            m_cancel = null;
        }

        // Answers one request line as the control would, from the state file and the writes seen so far.
        private string Answer(string request)
        {
            string unsaved = WithoutSaveFlag(request);
            string answer;
            if (m_written.TryGetValue(request, out answer) || (unsaved != null && m_written.TryGetValue(unsaved, out answer)))
            {
                return "SUCCESS_" + answer;
            }
            if (m_state.TryGetValue(request, out answer) || (unsaved != null && m_state.TryGetValue(unsaved, out answer)))
            {
                return answer;
            }
            string[] words = (unsaved ?? request).Split('_');
            if (words.Length > 1 && (words[1].Contains("SET") || words[1].Contains("Set")))
            {
                if (words.Length > 2)
                {
                    words[1] = words[1].Contains("SET") ? words[1].Replace("SET", "GET") : words[1].Replace("Set", "Get");
                    m_written[string.Join("_", words.Take(words.Length - 1))] = words[words.Length - 1];
                }
                return "SUCCESS";
            }
            return "ERROR_INVALID_REQUEST";
        }

        private static string WithoutSaveFlag(string request)
        {
            return request.EndsWith("_0") || request.EndsWith("_1") ? request.Substring(0, request.Length - 2) : null;
        }

        private async Task Listen(string name, CancellationToken cancel)
        {
            while (!cancel.IsCancellationRequested)
            {
                NamedPipeServerStream pipe = null;
                try
                {
                    pipe = new NamedPipeServerStream(name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    await pipe.WaitForConnectionAsync(cancel);
                }
                catch (Exception e)
                {
                    if (!cancel.IsCancellationRequested) { Console.Error.WriteLine(name + ": " + e.Message); }
                    pipe?.Dispose();
                    return;
                }
                m_streams[pipe] = true;
                _ = Serve(name, pipe);
            }
        }

        private async Task Serve(string name, NamedPipeServerStream pipe)
        {
            try
            {
                byte[] buffer = new byte[4096];
                List<byte> pending = new List<byte>();
                int read;
                while ((read = await pipe.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(read));
                    string answer;
                    while ((answer = TakeRequest(name, pending)) != null)
                    {
                        byte[] reply = Encoding.UTF8.GetBytes(answer + "\n");
                        await pipe.WriteAsync(reply, 0, reply.Length);
                        await pipe.FlushAsync();
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is OperationCanceledException)
            {
            }
            finally
            {
                m_streams.TryRemove(pipe, out _);
                pipe.Dispose();
            }
        }

        // Takes one whole request (a line, or a skinning-data packet) off the bytes received, prints it and returns
        // its answer; null while the request is not complete yet.
        private string TakeRequest(string name, List<byte> pending)
        {
            string answer;
            if (pending.Count >= 4 && Encoding.ASCII.GetString(pending.GetRange(0, 4).ToArray()) == "Plc1")
            {
                if (pending.Count < SkinningPacketLength) { return null; }
                byte[] packet = pending.GetRange(0, SkinningPacketLength).ToArray();
                pending.RemoveRange(0, SkinningPacketLength);
                answer = "SUCCESS";
                Console.WriteLine(name + ": skinning data packet, W1..W12 = " +
                    string.Join(" ", Enumerable.Range(0, 12).Select(i => BitConverter.ToInt32(packet, 8 + 4 * i))) + " -> " + answer);
                return answer;
            }
            int end = pending.IndexOf((byte)'\n');
            if (end < 0) { return null; }
            string request = Encoding.UTF8.GetString(pending.GetRange(0, end).ToArray()).TrimEnd('\r');
            pending.RemoveRange(0, end + 1);
            answer = Answer(request);
            Console.WriteLine(name + ": " + request + " -> " + answer);
            return answer;
        }
    }
}
