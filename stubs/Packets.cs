// Part of the SMG and ISMG stand-ins (stubs/): whole SGIP or CMPP packets on a TCP link. Both protocols begin a
// packet with its total length, four bytes in network order.
using System.Net.Sockets;
using TalveLia.SMS.SGIP;

static class Packets
{
    /// <summary>One packet, or null when the link is closed.</summary>
    public static byte[] Read(NetworkStream stream)
    {
        byte[] head = new byte[4];
        if (!ReadFully(stream, head)) return null;
        byte[] data = new byte[Codec.ReadUInt(head, 0)];
        head.CopyTo(data, 0);
        byte[] rest = new byte[data.Length - 4];
        if (!ReadFully(stream, rest)) return null;
        rest.CopyTo(data, 4);
        return data;
    }

    static bool ReadFully(NetworkStream stream, byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
        {
            n = stream.Read(buffer, read, buffer.Length - read);
            if (n <= 0) return false;
        }
        return true;
    }

    public static void Write(TcpClient tc, byte[] data)
    {
        lock (tc) tc.GetStream().Write(data, 0, data.Length);
    }
}
