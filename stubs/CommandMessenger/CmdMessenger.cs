// Replacement for the CmdMessenger library, which no package registry here serves: only the
// members that PrineTra and the stand-in gateway call. Text protocol: "id,arg,arg;" in ASCII,
// '/' escapes a literal ',', ';' or '/'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CommandMessenger
{
    public class SendCommand
    {
        public int CmdId { get; private set; }
        public int AckCmdId { get; private set; }
        public int Timeout { get; private set; }
        internal readonly List<string> Arguments = new List<string>();

        /// <summary>
        /// A command without an ack id is written and counts as Ok.
        /// </summary>
        public SendCommand(int cmdId) : this(cmdId, -1, 0) { }

        public SendCommand(int cmdId, int ackCmdId, int timeout)
        {
            CmdId = cmdId;
            AckCmdId = ackCmdId;
            Timeout = timeout;
        }

        public void AddArgument(long value)
        {
            Arguments.Add(value.ToString(CultureInfo.InvariantCulture));
        }

        public void AddArgument(string value)
        {
            Arguments.Add(value);
        }
    }

    public class ReceivedCommand
    {
        private readonly string[] _arguments;
        private int _next;

        public bool Ok { get; private set; }
        public int CmdId { get; private set; }

        internal ReceivedCommand(bool ok, int cmdId, string[] arguments)
        {
            Ok = ok;
            CmdId = cmdId;
            _arguments = arguments;
        }

        public string ReadStringArg()
        {
            // Reading past the last argument throws IndexOutOfRangeException in this stub. The
            // CmdMessenger library instead returns an empty string and sets ArgOk false.
            return _arguments[_next++];
        }

        public int ReadInt32Arg()
        {
            // A field that is not a number throws FormatException in this stub, while the library
            // returns 0 and clears ArgOk.
            return int.Parse(ReadStringArg(), CultureInfo.InvariantCulture);
        }

        public uint ReadUInt32Arg()
        {
            return uint.Parse(ReadStringArg(), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Reads commands on its own thread and hands each to the command that waits for it as its
    /// ack, or else to the callback attached to its id. Callbacks run on that thread.
    /// </summary>
    public class CmdMessenger
    {
        private const char FieldSeparator = ',';
        private const char CommandSeparator = ';';
        private const char EscapeCharacter = '/';

        private readonly Stream _stream;
        private readonly Dictionary<int, Action<ReceivedCommand>> _callbacks = new Dictionary<int, Action<ReceivedCommand>>();
        private readonly object _writeLock = new object();
        private readonly object _ackLock = new object();
        private volatile int _awaitedCmdId = -1;
        private volatile TaskCompletionSource<ReceivedCommand> _awaited;

        public CmdMessenger(Stream stream)
        {
            _stream = stream;
        }

        public void Attach(int cmdId, Action<ReceivedCommand> callback)
        {
            _callbacks[cmdId] = callback;
        }

        public void Connect()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "CmdMessenger" }.Start();
        }

        public ReceivedCommand SendCommand(SendCommand command)
        {
            if (command.AckCmdId < 0)
            {
                Write(command);
                return new ReceivedCommand(true, command.CmdId, new string[0]);
            }
            // One command at a time waits for its ack.
            lock (_ackLock)
            {
                var ack = new TaskCompletionSource<ReceivedCommand>();
                _awaitedCmdId = command.AckCmdId;
                _awaited = ack;
                Write(command);
                bool ok = ack.Task.Wait(command.Timeout);
                _awaited = null;
                _awaitedCmdId = -1;
                return ok ? ack.Task.Result : new ReceivedCommand(false, command.AckCmdId, new string[0]);
            }
        }

        private void Write(SendCommand command)
        {
            var text = new StringBuilder(command.CmdId.ToString(CultureInfo.InvariantCulture));
            foreach (var argument in command.Arguments)
            {
                text.Append(FieldSeparator);
                foreach (var c in argument)
                {
                    if (c == FieldSeparator || c == CommandSeparator || c == EscapeCharacter)
                        text.Append(EscapeCharacter);
                    text.Append(c);
                }
            }
            text.Append(CommandSeparator);
            var bytes = Encoding.ASCII.GetBytes(text.ToString());
            lock (_writeLock)
            {
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[256];
            var fields = new List<string>();
            var field = new StringBuilder();
            bool escaped = false;
            int count;
            while ((count = ReadSome(buffer)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    char c = (char)buffer[i];
                    if (escaped)
                    {
                        field.Append(c);
                        escaped = false;
                    }
                    else if (c == EscapeCharacter)
                        escaped = true;
                    else if (c == FieldSeparator)
                    {
                        fields.Add(field.ToString());
                        field.Clear();
                    }
                    else if (c == CommandSeparator)
                    {
                        fields.Add(field.ToString());
                        field.Clear();
                        Dispatch(fields);
                        fields.Clear();
                    }
                    else
                        field.Append(c);
                }
            }
        }

        private int ReadSome(byte[] buffer)
        {
            try
            {
                return _stream.Read(buffer, 0, buffer.Length);
            }
            catch (IOException)
            {
                return 0;
            }
            catch (ObjectDisposedException)
            {
                return 0;
            }
        }

        private void Dispatch(List<string> fields)
        {
            int cmdId;
            if (!int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out cmdId))
                return;
            var command = new ReceivedCommand(true, cmdId, fields.GetRange(1, fields.Count - 1).ToArray());
            var awaited = _awaited;
            if (awaited != null && cmdId == _awaitedCmdId)
            {
                awaited.TrySetResult(command);
                return;
            }
            Action<ReceivedCommand> callback;
            if (!_callbacks.TryGetValue(cmdId, out callback))
                return;
            try
            {
                callback(command);
            }
            catch (Exception e)
            {
                // A failing callback loses its command, not the connection.
                Console.Error.WriteLine("CmdMessenger: command " + cmdId + " failed: " + e);
            }
        }
    }
}
