// Stand-in for UnityEngine.Networking (networking): NetworkWriter and NetworkReader over a little-endian byte buffer.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public NetworkWriter() { m_Writer = new BinaryWriter(m_Stream); }

        public byte[] ToArray() { m_Writer.Flush(); return m_Stream.ToArray(); }

        public void Write(float value) { m_Writer.Write(value); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
    }

    public class NetworkReader
    {
        private readonly BinaryReader m_Reader;

        public NetworkReader(byte[] buffer) { m_Reader = new BinaryReader(new MemoryStream(buffer)); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        /// <summary>
        /// Reading past the end of the buffer throws EndOfStreamException here, from BinaryReader,
        /// where the engine's NetworkReader throws IndexOutOfRangeException.
        /// </summary>
        public float ReadSingle() { return m_Reader.ReadSingle(); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
    }
}
