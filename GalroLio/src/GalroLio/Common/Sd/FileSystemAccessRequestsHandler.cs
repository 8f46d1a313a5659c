using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GalroLio.CommonHelpers;
using GalroLio.FileTransfer;
using GalroLio.Log;
using Newtonsoft.Json;

namespace GalroLio.Common.Sd
{
    /// <summary>
    /// The file-system commands that a session helper answers for the file transfer, which runs in the
    /// service and reaches the user's files through the helper of the user's session. Each request
    /// starts with its reply command (a byte-length string); the reply starts with the error code (a
    /// byte, FileTransferEnums.ErrorCode) and its description (a short-length string), then:
    /// - List: the request is a ListDirectoryRequest (int-length JSON), done by DirectoryHelper; the
    ///   reply gives the directory listed and its items (both int-length; the items as JSON).
    /// - Open: path (int-length), FileMode and FileAccess (ints); the reply gives the stream's id (int).
    /// - Read: stream id, count (ints); the reply gives the bytes read (int-length, empty at the end).
    /// - Write: stream id (int), bytes (int-length).
    /// - Close: stream id (int).
    /// </summary>
    public static class FileSystemAccessorCommands
    {
        public const string List = "IN-FS-LIST";
        public const string Open = "IN-FS-OPEN";
        public const string Read = "IN-FS-READ";
        public const string Write = "IN-FS-WRITE";
        public const string Close = "IN-FS-CLOSE";

        public static bool OwnsCommand(string command) => command is List or Open or Read or Write or Close;
    }

    /// <summary>
    /// Answers FileSystemAccessorCommands on this process's file system (FileSystemAccessor); the
    /// replies go out through the send action. Open streams stay open until Close or DisposeFileStreams.
    /// </summary>
    public class FileSystemAccessRequestsHandler
    {
        private const string LogSource = "RA_FS";
        private readonly Action<string, byte[]> _send;
        private readonly IFileSystemAccessor _accessor = new FileSystemAccessor();
        private readonly ConcurrentDictionary<int, Stream> _streams = new ConcurrentDictionary<int, Stream>();
        private int _lastStreamId;

        public FileSystemAccessRequestsHandler(Action<string, byte[]> send)
        {
            _send = send;
        }

        /// <summary>
        /// A request without its reply command gets no reply; any other failure is replied with its
        /// error code (a request cut short: Failed).
        /// </summary>
        public void OnNetCommand(string command, byte[] data)
        {
            var request = new ByteArrayExtractor(data);
            string replyCommand;
            try
            {
                replyCommand = request.GetString(typeof(byte));
            }
            catch (EndOfStreamException)
            {
                AppLog.Instance.Warn(LogSource, $"FileSystemAccessRequestsHandler({command}): no reply command");
                return;
            }
            var reply = new ByteArrayBuilder();
            try
            {
                var payload = Execute(command, request);
                reply.AppendByte((byte)FileTransferEnums.ErrorCode.None);
                reply.AppendString(null, typeof(short));
                reply.AppendBytes(payload.Data(), typeof(int));
            }
            catch (Exception e)
            {
                AppLog.Instance.Warn(LogSource, $"FileSystemAccessRequestsHandler({command}): {e.Message}");
                reply = new ByteArrayBuilder();
                reply.AppendByte((byte)(e switch
                {
                    FileNotFoundException or DirectoryNotFoundException or KeyNotFoundException => FileTransferEnums.ErrorCode.NotFound,
                    UnauthorizedAccessException => FileTransferEnums.ErrorCode.AccessDenied,
                    _ => FileTransferEnums.ErrorCode.Failed
                }));
                reply.AppendString(e.Message, typeof(short));
                reply.AppendBytes(null, typeof(int));
            }
            _send(replyCommand, reply.Data());
        }

        private ByteArrayBuilder Execute(string command, ByteArrayExtractor request)
        {
            var payload = new ByteArrayBuilder();
            switch (command)
            {
                case FileSystemAccessorCommands.List:
                    var listRequest = ListDirectoryRequest.FromString(request.GetString(typeof(int))) ?? new ListDirectoryRequest();
                    var error = new DirectoryHelper(_accessor).OnListDirectoryRequest(0, listRequest, out var items, out var description);
                    if (error == FileTransferEnums.ErrorCode.NotFound)
                        throw new DirectoryNotFoundException(description);
                    if (error == FileTransferEnums.ErrorCode.AccessDenied)
                        throw new UnauthorizedAccessException(description);
                    if (error != FileTransferEnums.ErrorCode.None)
                        throw new IOException(description);
                    payload.AppendString(listRequest.DirectoryName, typeof(int));
                    payload.AppendString(JsonConvert.SerializeObject(items), typeof(int));
                    break;
                case FileSystemAccessorCommands.Open:
                    var path = request.GetString(typeof(int));
                    var stream = _accessor.OpenFile(path, (FileMode)request.GetInt(), (FileAccess)request.GetInt());
                    var id = Interlocked.Increment(ref _lastStreamId);
                    _streams[id] = stream;
                    payload.AppendInt(id);
                    break;
                case FileSystemAccessorCommands.Read:
                    var readStream = StreamById(request.GetInt());
                    var buffer = new byte[Math.Max(0, request.GetInt())];
                    var count = readStream.Read(buffer, 0, buffer.Length);
                    payload.AppendBytes(buffer.AsSpan(0, count).ToArray(), typeof(int));
                    break;
                case FileSystemAccessorCommands.Write:
                    var writeStream = StreamById(request.GetInt());
                    var bytes = request.GetBytes(typeof(int)) ?? Array.Empty<byte>();
                    writeStream.Write(bytes, 0, bytes.Length);
                    break;
                case FileSystemAccessorCommands.Close:
                    if (!_streams.TryRemove(request.GetInt(), out var closed))
                        throw new KeyNotFoundException("no such open file");
                    closed.Dispose();
                    break;
            }
            return payload;
        }

        private Stream StreamById(int id) => _streams.TryGetValue(id, out var stream) ? stream : throw new KeyNotFoundException("no such open file");

        public void DisposeFileStreams()
        {
            foreach (var id in _streams.Keys)
                if (_streams.TryRemove(id, out var stream))
                    stream.Dispose();
        }
    }
}
