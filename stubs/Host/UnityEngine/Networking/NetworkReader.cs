// Stand-in for the Unity engine's networking: reads back what a NetworkWriter wrote.

using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer, false));
        }

        public byte ReadByte() => reader.ReadByte();
        public int ReadInt32() => reader.ReadInt32();
        public float ReadSingle() => reader.ReadSingle();
        public bool ReadBoolean() => reader.ReadBoolean();

        public string ReadString()
        {
            int length = reader.ReadUInt16();
            return Encoding.UTF8.GetString(reader.ReadBytes(length));
        }

        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        /// <summary>The object with the id that was written, or null when it is gone or was none.</summary>
        public GameObject ReadGameObject()
        {
            uint id = ReadPackedUInt32();
            return id == 0 ? null : NetworkServer.FindLocalObject(new NetworkInstanceId(id));
        }

        /// <summary>
        /// Seven bits a byte, lowest first, with the top bit set while more bytes follow; Unity's
        /// own reader packs uints differently, so this reads only this stub's NetworkWriter.
        /// </summary>
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            int shift = 0;
            byte part;
            do
            {
                part = reader.ReadByte();
                value |= (uint)(part & 0x7F) << shift;
                shift += 7;
            }
            while ((part & 0x80) != 0);
            return value;
        }

    }
}
