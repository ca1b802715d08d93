// Stand-in for Photon (ExitGames.Client.Photon.Protocol): the tagged binary form of the values the game sends in RPCs,
// instantiation data, properties and serialize streams. Enums travel as their numbers; a PhotonPlayer as its actor
// number; the game's own message types (a Serialize() giving a plain value and a Deserialize(object) taking it back,
// what PhotonPeer.RegisterType would be handed) by their type name and that value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    internal static partial class Protocol
    {
        /// <summary>
        /// These tag numbers belong to this stub. Photon's own protocol marks each type with
        /// different codes, so the bytes written here cannot be read by real Photon, and real
        /// Photon's bytes cannot be read here.
        /// </summary>
        enum Tag : byte { Null, Bool, Byte, Short, Int, Long, Float, Double, String, Vector2, Vector3, Quaternion, Color, ByteArray, Array, Hashtable, Player, Custom, SByte, UShort, UInt, ULong, Char }

        public static byte[] Serialize(object value)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            Write(w, value);
            w.Flush();
            return stream.ToArray();
        }

        public static object Deserialize(byte[] data)
        {
            return Read(new BinaryReader(new MemoryStream(data)));
        }

        static void Write(BinaryWriter w, object value)
        {
            if (value == null) { w.Write((byte)Tag.Null); return; }
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            switch (value)
            {
                case bool v: w.Write((byte)Tag.Bool); w.Write(v); return;
                case byte v: w.Write((byte)Tag.Byte); w.Write(v); return;
                case sbyte v: w.Write((byte)Tag.SByte); w.Write(v); return;
                case short v: w.Write((byte)Tag.Short); w.Write(v); return;
                case ushort v: w.Write((byte)Tag.UShort); w.Write(v); return;
                case int v: w.Write((byte)Tag.Int); w.Write(v); return;
                case uint v: w.Write((byte)Tag.UInt); w.Write(v); return;
                case long v: w.Write((byte)Tag.Long); w.Write(v); return;
                case ulong v: w.Write((byte)Tag.ULong); w.Write(v); return;
                case char v: w.Write((byte)Tag.Char); w.Write((ushort)v); return;
                case float v: w.Write((byte)Tag.Float); w.Write(v); return;
                case double v: w.Write((byte)Tag.Double); w.Write(v); return;
                case string v: w.Write((byte)Tag.String); w.Write(v); return;
                case Vector2 v: w.Write((byte)Tag.Vector2); w.Write(v.x); w.Write(v.y); return;
                case Vector3 v: w.Write((byte)Tag.Vector3); w.Write(v.x); w.Write(v.y); w.Write(v.z); return;
                case Quaternion v: w.Write((byte)Tag.Quaternion); w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); return;
                case Color v: w.Write((byte)Tag.Color); w.Write(v.r); w.Write(v.g); w.Write(v.b); w.Write(v.a); return;
                case byte[] v: w.Write((byte)Tag.ByteArray); w.Write(v.Length); w.Write(v); return;
                case PhotonPlayer v: w.Write((byte)Tag.Player); w.Write(v.ID); return;
                case Hashtable v:
                    w.Write((byte)Tag.Hashtable);
                    w.Write(v.Count);
                    foreach (var kv in v) { Write(w, kv.Key); Write(w, kv.Value); }
                    return;
                case Array v:
                    w.Write((byte)Tag.Array);
                    w.Write(TypeName(v.GetType().GetElementType()));
                    w.Write(v.Length);
                    foreach (object item in v) Write(w, item);
                    return;
            }
            // Any type not matched above is handled by reflection. It needs a public parameterless
            // Serialize() and a public Deserialize(object), and it is written under its
            // assembly-qualified type name. Photon instead requires the type to be registered with
            // PhotonPeer.RegisterType under a byte code, and it writes that code.
            MethodInfo serialize = value.GetType().GetMethod("Serialize", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (serialize == null || value.GetType().GetMethod("Deserialize", new[] { typeof(object) }) == null)
                throw new Exception("cannot serialize(): " + value.GetType());
            w.Write((byte)Tag.Custom);
            w.Write(TypeName(value.GetType()));
            Write(w, serialize.Invoke(value, null));
        }

        static object Read(BinaryReader r)
        {
            switch ((Tag)r.ReadByte())
            {
                case Tag.Null: return null;
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Byte: return r.ReadByte();
                case Tag.SByte: return r.ReadSByte();
                case Tag.Short: return r.ReadInt16();
                case Tag.UShort: return r.ReadUInt16();
                case Tag.Int: return r.ReadInt32();
                case Tag.UInt: return r.ReadUInt32();
                case Tag.Long: return r.ReadInt64();
                case Tag.ULong: return r.ReadUInt64();
                case Tag.Char: return (char)r.ReadUInt16();
                case Tag.Float: return r.ReadSingle();
                case Tag.Double: return r.ReadDouble();
                case Tag.String: return r.ReadString();
                case Tag.Vector2: return new Vector2(r.ReadSingle(), r.ReadSingle());
                case Tag.Vector3: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Tag.Quaternion: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Tag.Color: return new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Tag.ByteArray: return r.ReadBytes(r.ReadInt32());
                case Tag.Player: return PhotonPlayer.Find(r.ReadInt32());
                case Tag.Hashtable:
                    var table = new Hashtable();
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++) { object key = Read(r); table[key] = Read(r); }
                    return table;
                case Tag.Array:
                    Type element = FindType(r.ReadString());
                    Array array = Array.CreateInstance(element, r.ReadInt32());
                    for (int i = 0; i < array.Length; i++)
                    {
                        object item = Read(r);
                        array.SetValue(item != null && element.IsEnum ? Enum.ToObject(element, item) : item, i);
                    }
                    return array;
                case Tag.Custom:
                    Type type = FindType(r.ReadString());
                    // Reading such a value back needs a public parameterless constructor for
                    // Activator.CreateInstance and a type name that Type.GetType can resolve in
                    // this process. If the name does not resolve, FindType throws.
                    object custom = Activator.CreateInstance(type);
                    type.GetMethod("Deserialize", new[] { typeof(object) }).Invoke(custom, new[] { Read(r) });
                    return custom;
            }
            throw new Exception("cannot deserialize(): unknown type tag");
        }

        static string TypeName(Type type) { return type.FullName + ", " + type.Assembly.GetName().Name; }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type FindType(string name)
        {
            Type type;
            if (!types.TryGetValue(name, out type)) types[name] = type = Type.GetType(name, true);
            return type;
        }
    }
}
