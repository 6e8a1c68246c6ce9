// Stand-in for the Unity engine's networking: writes values as bytes (little-endian; strings as a
// length and UTF-8; ids and a GameObject, as its NetworkIdentity's id, as packed uints).

using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public byte[] ToArray() => stream.ToArray();

        public void Write(byte value) => writer.Write(value);
        public void Write(int value) => writer.Write(value);
        public void Write(float value) => writer.Write(value);
        public void Write(bool value) => writer.Write(value);

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);

        /// <summary>An object as its NetworkIdentity's id; 0 for none.</summary>
        public void Write(GameObject value)
        {
            NetworkIdentity identity = value ? value.GetComponent<NetworkIdentity>() : null;
            WritePackedUInt32(identity ? identity.netId.Value : 0u);
        }

        /// <summary>A uint in as few bytes as it needs, 7 bits a byte.</summary>
        public void WritePackedUInt32(uint value)
        {
            do
            {
                byte part = (byte)(value & 0x7F);
                value >>= 7;
                writer.Write(value != 0 ? (byte)(part | 0x80) : part);
            }
            while (value != 0);
        }

    }
}
