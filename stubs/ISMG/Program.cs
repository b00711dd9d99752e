// Stand-in for China Mobile's SMS gateway (ISMG), which cannot be had here. On 127.0.0.1 it checks the SP's
// CMPP 2.0 CONNECT authenticator, answers each SUBMIT (result 0 and a fresh Msg_Id when it has a destination and
// content, 1 otherwise) and prints it decoded, then sends a status report DELIVER for it; a line
// "mo <from> <to> <text>" on standard input sends an MO DELIVER; ACTIVE_TEST and TERMINATE are answered.
// Usage: mono ISMG.exe <port> <SP account (Source_Addr)> <shared secret>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TalveLia.SMS.CMPP2;
using Codec = TalveLia.SMS.SGIP.Codec;

/// <summary>
/// Runs one thread per accepted link and one for standard input. MO messages go only to the link
/// held in _sp, which is the latest link that connected and is cleared when that link ends. Msg_Ids
/// come from a single counter seeded from clock ticks, not from the time-and-gateway layout that
/// CMPP 2.0 gives them.
/// </summary>
static class Program
{
    static string _account, _secret;
    static TcpClient _sp;
    static int _sequence;
    static long _msgId = DateTime.Now.Ticks;

    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: ISMG <port> <SP account> <shared secret>");
            return 2;
        }
        Console.OutputEncoding = Encoding.UTF8;
        _account = args[1];
        _secret = args[2];
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("ISMG stand-in on 127.0.0.1:{0}", args[0]);
        new Thread(ReadCommands) { IsBackground = true }.Start();
        while (true)
        {
            TcpClient tc = listener.AcceptTcpClient();
            new Thread(() => Serve(tc)) { IsBackground = true }.Start();
        }
    }

    static uint NextSequence()
    {
        return (uint)Interlocked.Increment(ref _sequence);
    }

    static ulong NextMsgId()
    {
        return (ulong)Interlocked.Increment(ref _msgId);
    }

    static void Serve(TcpClient tc)
    {
        bool connected = false;
        try
        {
            byte[] data;
            while ((data = Packets.Read(tc.GetStream())) != null)
            {
                MessageHeader h = new MessageHeader(data);
                switch (h.Command_Id)
                {
                    case CMPP_Command_Id.CMPP_CONNECT:
                        var connect = new CMPP_CONNECT(data);
                        byte[] expected = CMPP_CONNECT.Authenticator(_account, _secret, connect.Timestamp);
                        // Only the account and the authenticator are checked, giving 2 or 3. The
                        // Version field is never read, so CMPP 2.0's answer 4, for a version too
                        // high, never comes.
                        uint status = connect.Source_Addr != _account ? 2u : expected.SequenceEqual(connect.AuthenticatorSource) ? 0u : 3u;
                        Console.WriteLine("CONNECT {0} -> {1}", connect.Source_Addr, status);
                        Packets.Write(tc, CMPP_CONNECT_RESP.Build(status, connect.AuthenticatorSource, _secret, h.Sequence_Id));
                        if (status != 0) return;
                        connected = true;
                        _sp = tc;
                        break;
                    case CMPP_Command_Id.CMPP_SUBMIT:
                        if (!connected) return;
                        Submit(tc, h, new CMPP_SUBMIT(data));
                        break;
                    case CMPP_Command_Id.CMPP_ACTIVE_TEST:
                        Console.WriteLine("ACTIVE_TEST {0}", h.Sequence_Id);
                        Packets.Write(tc, MessageHeader.Pack(CMPP_Command_Id.CMPP_ACTIVE_TEST_RESP, h.Sequence_Id, new byte[1]));
                        break;
                    case CMPP_Command_Id.CMPP_DELIVER_RESP:
                        Console.WriteLine("DELIVER_RESP {0} -> {1}", MessageHeader.ReadMsgId(data, 12), data[20]);
                        break;
                    case CMPP_Command_Id.CMPP_TERMINATE:
                        Console.WriteLine("TERMINATE");
                        Packets.Write(tc, MessageHeader.Pack(CMPP_Command_Id.CMPP_TERMINATE_RESP, h.Sequence_Id, new byte[0]));
                        return;
                    case CMPP_Command_Id.CMPP_TERMINATE_RESP:
                        return;
                    default:
                        Console.WriteLine("command 0x{0:X8} ignored", h.Command_Id);
                        break;
                }
            }
        }
        catch (IOException) { }
        finally
        {
            if (_sp == tc) _sp = null;
            tc.Close();
        }
    }

    static void Submit(TcpClient tc, MessageHeader h, CMPP_SUBMIT submit)
    {
        // Only the first destination is checked, printed and reported; any further
        // Dest_terminal_Id entries get no status report.
        string dest = submit.Dest_terminal_Id.Length > 0 ? submit.Dest_terminal_Id[0] : "";
        bool ok = dest.Length > 0 && submit.Msg_Content.Length > 0;
        ulong msgId = NextMsgId();
        string text;
        if (submit.Msg_Fmt == 4 && Codec.WapPushUrl(submit.Msg_Content) != null)
        {
            text = "WAP " + Codec.WapPushUrl(submit.Msg_Content);
        }
        else
        {
            text = Codec.DecodeText(submit.Msg_Content, 0, submit.Msg_Content.Length, submit.Msg_Fmt, submit.TP_udhi);
            if (submit.TP_udhi == 1 && submit.Msg_Content.Length >= 6 && submit.Msg_Content[1] == 0)
            {
                text = string.Format("[{0}/{1}] {2}", submit.Msg_Content[4], submit.Msg_Content[5], text);
            }
        }
        Console.WriteLine("SUBMIT {0} from {1} to {2} service {3}: {4} -> {5} Msg_Id {6}", h.Sequence_Id, submit.Src_Id, dest,
            submit.Service_Id, text, ok ? 0 : 1, msgId);
        Packets.Write(tc, CMPP_SUBMIT_RESP.Build(msgId, ok ? 0u : 1u, h.Sequence_Id));
        if (ok && submit.Registered_Delivery == 1)
        {
            string now = DateTime.Now.ToString("yyMMddHHmm");
            Packets.Write(tc, CMPP_DELIVER.BuildReport(NextMsgId(), msgId, submit.Src_Id, "DELIVRD", now, now, dest, NextSequence(), NextSequence()));
            Console.WriteLine("REPORT {0} DELIVRD", msgId);
        }
    }

    /// <summary>MO messages typed on standard input.</summary>
    static void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 4);
            if (parts.Length == 4 && parts[0] == "mo")
            {
                TcpClient sp = _sp;
                if (sp == null)
                {
                    Console.WriteLine("no SP connected");
                    continue;
                }
                Packets.Write(sp, CMPP_DELIVER.Build(NextMsgId(), parts[2], "", parts[1], parts[3], NextSequence()));
                Console.WriteLine("DELIVER {0} -> {1}: {2}", parts[1], parts[2], parts[3]);
            }
            else if (line.Trim().Length > 0)
            {
                Console.WriteLine("usage: mo <from> <to> <text>");
            }
        }
    }
}
