// Stand-in for Photon's wire protocol: the operations and events between the client stand-in (stubs/Photon) and the
// server stand-in (stubs/PhotonServer, which compiles this file too). Each message is a frame: its length (int32), the
// operation code (a byte), then its fields as BinaryWriter writes them; game values travel as opaque blobs.
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotonWire
{
    internal enum Op : byte
    {
        // Client to server. Replied to: JoinLobby (LobbyJoined); CreateRoom, JoinRoom, JoinRandom (Joined or JoinFailed);
        // LeaveRoom (Left); the changes of a room or player (Done, once made); Drop (the server closes the connection).
        Master = 1, JoinLobby, LeaveLobby, CreateRoom, JoinRoom, JoinRandom, LeaveRoom,
        SetRoomProps, SetRoomFlags, SetPlayerProps, SetNick, SetMaster, Relay, CleanCache, Drop,
        // Server to client: the replies.
        LobbyJoined = 64, Joined, JoinFailed, Left, Done,
        // Server to client: the events.
        RoomList = 96, PlayerJoined, PlayerLeft, RoomPropsChanged, RoomFlagsChanged, PlayerPropsChanged, NickChanged, MasterChanged, Relayed,
    }

    /// <summary>Who gets a relayed message (Actor: the one player named).</summary>
    internal enum Target : byte { Others, All, MasterClient, Actor }

    /// <summary>What a relayed message is; the room's cache is cleaned by kind, sender and view.</summary>
    internal enum Kind : byte { Any = 0, Rpc, Instantiate, Destroy, DestroyAll, Serialize }

    /// <summary>Properties as (key, value) blobs; a value that is the encoded null removes the key.</summary>
    internal class Props : List<KeyValuePair<byte[], byte[]>>
    {
        public static bool Same(byte[] a, byte[] b) { return a.AsSpan().SequenceEqual(b); }

        public byte[] Get(byte[] key)
        {
            foreach (var kv in this) if (Same(kv.Key, key)) return kv.Value;
            return null;
        }

        /// <summary>Merges the changes in; a null value (one zero byte, the null tag) removes its key.</summary>
        public void Merge(Props changes)
        {
            foreach (var change in changes)
            {
                RemoveAll(kv => Same(kv.Key, change.Key));
                if (!(change.Value.Length == 1 && change.Value[0] == 0)) Add(change);
            }
        }
    }

    internal static class Frame
    {
        /// <summary>Photon's TCP port, where the server listens unless told another.</summary>
        public const int DefaultPort = 4530;

        /// <summary>The next frame's bytes, or null at the end of the stream.</summary>
        public static byte[] Read(Stream stream)
        {
            byte[] head = ReadExactly(stream, 4);
            if (head == null) return null;
            int length = BitConverter.ToInt32(head, 0);
            return length < 1 ? null : ReadExactly(stream, length);
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buffer, got, count - got);
                if (n <= 0) return null;
                got += n;
            }
            return buffer;
        }

        /// <summary>A frame's bytes with the operation and the fields the writer puts after it.</summary>
        public static byte[] Make(Op op, Action<BinaryWriter> fields)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(0);
            w.Write((byte)op);
            if (fields != null) fields(w);
            w.Flush();
            byte[] frame = body.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            return frame;
        }

        public static void WriteBlob(this BinaryWriter w, byte[] blob) { w.Write(blob.Length); w.Write(blob); }
        public static byte[] ReadBlob(this BinaryReader r) { return r.ReadBytes(r.ReadInt32()); }

        public static void WriteProps(this BinaryWriter w, Props props)
        {
            w.Write(props.Count);
            foreach (var kv in props) { w.WriteBlob(kv.Key); w.WriteBlob(kv.Value); }
        }

        public static Props ReadProps(this BinaryReader r)
        {
            var props = new Props();
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++) props.Add(new KeyValuePair<byte[], byte[]>(r.ReadBlob(), r.ReadBlob()));
            return props;
        }
    }
}
