// Stand-in for China Unicom's SMS gateway (SMG), which cannot be had here. On 127.0.0.1 it accepts the SP's
// SGIP bind (checking the account), answers each SUBMIT and prints it decoded, then connects to the SP's
// listener (binding with the SP's local account) and sends a REPORT for it; a line "mo <from> <to> <text>" on
// standard input sends a DELIVER; UNBIND is answered.
// Usage: mono SMG.exe <port> <SP account> <SP password> <SP listener host:port> <SP local account> <SP local password>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TalveLia.SMS.SGIP;

/// <summary>
/// One thread serves each SP link and one reads standard input. Reports and delivers all pass
/// through SendToSp, which under SpLock keeps a single link to the SP's listener, binding on first
/// use and reconnecting once after an I/O or socket error.
/// </summary>
static class Program
{
    const uint Node = 3000000001;
    static string _account, _password, _spHost, _spAccount, _spPassword;
    static int _spPort;
    static int _sequence;
    static TcpClient _spLink;
    static readonly object SpLock = new object();

    static int Main(string[] args)
    {
        if (args.Length < 6)
        {
            Console.Error.WriteLine("usage: SMG <port> <SP account> <SP password> <SP listener host:port> <SP local account> <SP local password>");
            return 2;
        }
        Console.OutputEncoding = Encoding.UTF8;
        _account = args[1];
        _password = args[2];
        _spHost = args[3].Split(':')[0];
        _spPort = int.Parse(args[3].Split(':')[1]);
        _spAccount = args[4];
        _spPassword = args[5];
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SMG stand-in on 127.0.0.1:{0}", args[0]);
        new Thread(ReadCommands) { IsBackground = true }.Start();
        while (true)
        {
            TcpClient tc = listener.AcceptTcpClient();
            new Thread(() => ServeSp(tc)) { IsBackground = true }.Start();
        }
    }

    static uint NextSequence()
    {
        return (uint)Interlocked.Increment(ref _sequence);
    }

    /// <summary>The SP's own link: BIND, SUBMIT, UNBIND.</summary>
    static void ServeSp(TcpClient tc)
    {
        try
        {
            byte[] data;
            bool bound = false;
            while ((data = Packets.Read(tc.GetStream())) != null)
            {
                MessageHeader h = new MessageHeader(data);
                switch (h.Command_Id)
                {
                    case SGIP_Command_Id.SGIP_BIND:
                        SGIP_Bind bind = new SGIP_Bind(data);
                        // Only the login name and password are compared; no other bind field is
                        // checked.
                        bound = bind.LoginName == _account && bind.LoginPassword == _password;
                        Console.WriteLine("BIND {0} -> {1}", bind.LoginName, bound ? "ok" : "refused");
                        Packets.Write(tc, SGIP_Resp.Build(SGIP_Command_Id.SGIP_BIND_RESP, bound ? 0u : 1u, h.SrcNodeSequence, h.DateSequence, h.Sequence_Id));
                        if (!bound) return;
                        // The stub opens its link to the SP's listener right after a good bind, on
                        // a pool thread, so that bind exists before any report or deliver is sent.
                        ThreadPool.QueueUserWorkItem(_ => SendToSp(null, "BIND to SP listener"));
                        break;
                    case SGIP_Command_Id.SGIP_SUBMIT:
                        if (!bound) return;
                        Submit(tc, h, new SGIP_Submit(data));
                        break;
                    case SGIP_Command_Id.SGIP_UNBIND:
                        Console.WriteLine("UNBIND");
                        Packets.Write(tc, Codec.Pack(SGIP_Command_Id.SGIP_UNBIND_RESP, h.SrcNodeSequence, h.DateSequence, h.Sequence_Id, new byte[0]));
                        return;
                    case SGIP_Command_Id.SGIP_UNBIND_RESP:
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
            tc.Close();
        }
    }

    static void Submit(TcpClient tc, MessageHeader h, SGIP_Submit submit)
    {
        // Only the first user number is checked and gets a report; further numbers in the submit
        // are ignored.
        string user = submit.UserNumber.Length > 0 ? submit.UserNumber[0] : "";
        bool ok = user.Length > 0 && submit.MessageContent.Length > 0;
        string text;
        if (submit.MessageCoding == 4 && Codec.WapPushUrl(submit.MessageContent) != null)
        {
            text = "WAP " + Codec.WapPushUrl(submit.MessageContent);
        }
        else
        {
            text = Codec.DecodeText(submit.MessageContent, 0, submit.MessageContent.Length, submit.MessageCoding, submit.TP_udhi);
            if (submit.TP_udhi == 1 && submit.MessageContent.Length >= 6 && submit.MessageContent[1] == 0)
            {
                text = string.Format("[{0}/{1}] {2}", submit.MessageContent[4], submit.MessageContent[5], text);
            }
        }
        Console.WriteLine("SUBMIT {0}.{1}.{2} from {3} to {4}: {5} -> {6}", h.SrcNodeSequence, h.DateSequence, h.Sequence_Id,
            submit.SPNumber, user, text, ok ? "0" : "5");
        Packets.Write(tc, SGIP_Resp.Build(SGIP_Command_Id.SGIP_SUBMIT_RESP, ok ? 0u : 5u, h.SrcNodeSequence, h.DateSequence, h.Sequence_Id));
        if (ok)
        {
            SendToSp(SGIP_Report.Build(h, user, 0, 0, Node, NextSequence()), "REPORT " + h.SrcNodeSequence + "." + h.DateSequence + "." + h.Sequence_Id);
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
                SendToSp(SGIP_DELIVER.Build(parts[1], parts[2], parts[3], "", Node, NextSequence()), "DELIVER " + parts[1] + " -> " + parts[2] + ": " + parts[3]);
            }
            else if (line.Trim().Length > 0)
            {
                Console.WriteLine("usage: mo <from> <to> <text>");
            }
        }
    }

    /// <summary>Sends over the link to the SP's listener, binding first when there is none (a null packet only binds).</summary>
    static void SendToSp(byte[] packet, string what)
    {
        lock (SpLock)
        {
            for (int attempt = 0; attempt < 2; attempt++)
            {
                try
                {
                    if (_spLink == null)
                    {
                        var tc = new TcpClient(_spHost, _spPort);
                        Packets.Write(tc, SGIP_Bind.Build(2, _spAccount, _spPassword, Node, NextSequence()));
                        byte[] resp = Packets.Read(tc.GetStream());
                        if (resp == null || new SGIP_Resp(resp).Result != 0)
                        {
                            Console.WriteLine("BIND to SP listener refused");
                            tc.Close();
                            return;
                        }
                        _spLink = tc;
                    }
                    if (packet == null)
                    {
                        Console.WriteLine("{0} -> 0", what);
                        return;
                    }
                    Packets.Write(_spLink, packet);
                    byte[] answer = Packets.Read(_spLink.GetStream());
                    if (answer == null) throw new IOException("closed");
                    Console.WriteLine("{0} -> {1}", what, new SGIP_Resp(answer).Result);
                    return;
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException)
                {
                    if (_spLink != null) _spLink.Close();
                    _spLink = null;
                    if (attempt == 1) Console.WriteLine("{0}: SP listener not reachable ({1})", what, ex.Message);
                }
            }
        }
    }
}
