/*
 * Checks the CMPP 2.0 packet builders and parsers: the Connect authenticator and length, unsigned
 * header fields and the 64-bit Msg_Id, Deliver content decoding by Msg_Fmt, status reports, and
 * the concatenation headers on the parts of a long Submit. The last test reads the client's
 * packets straight from a loopback socket.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TalveLia.SMS.CMPP2;
using Xunit;
using Codec = TalveLia.SMS.SGIP.Codec;

namespace Tests
{
    /// <summary>
    /// The CMPP 2.0 rules the gateway rests on.
    /// </summary>
    public class CMPPTests
    {
        [Fact]
        public void AuthenticatorIsMd5OfAccountZerosSecretAndTimestamp()
        {
            byte[] auth = CMPP_CONNECT.Authenticator("901234", "secret", 102030405);
            // The authenticator is pinned to a fixed hex digest, so any change to field order or
            // padding fails here.
            Assert.Equal("1c39df8b9c01798a8f35c3c785cf91ce", string.Concat(auth.Select(b => b.ToString("x2"))));

            var connect = new CMPP_CONNECT(CMPP_CONNECT.Build("901234", "secret", 102030405, 7));
            Assert.Equal(auth, connect.AuthenticatorSource);
            Assert.Equal(102030405u, connect.Timestamp);
            // 39 = 12-byte header + 6-byte Source_Addr + 16-byte AuthenticatorSource + 1-byte
            // Version + 4-byte Timestamp.
            Assert.Equal(39u, connect.Header.Total_Length);
            Assert.Equal(0u, new CMPP_CONNECT_RESP(CMPP_CONNECT_RESP.Build(0, auth, "secret", 7)).Status);
            // The version is 0x20 even when the status is a failure.
            Assert.Equal(0x20u, new CMPP_CONNECT_RESP(CMPP_CONNECT_RESP.Build(3, auth, "secret", 7)).Version);
        }

        [Fact]
        public void HeaderAndMsgIdRoundTrip()
        {
            // 4000000001 is above 2^31, so this checks that the sequence id is handled as
            // unsigned.
            byte[] packet = CMPP_SUBMIT_RESP.Build(0x0123456789ABCDEF, 0, 4000000001);
            Assert.Equal(new byte[] { 0, 0, 0, 21, 0x80, 0, 0, 4, 0xEE, 0x6B, 0x28, 0x01, 0x01, 0x23, 0x45 }, packet.Take(15));
            var resp = new CMPP_SUBMIT_RESP(packet);
            Assert.Equal(4000000001u, new MessageEventArgs(packet).Header.Sequence_Id);
            // Msg_Id comes back as the decimal string of the 64-bit value 0x0123456789ABCDEF.
            Assert.Equal("81985529216486895", resp.Msg_Id);
            Assert.Equal(0u, resp.Result);
        }

        [Fact]
        public void DeliverTextIsDecodedByItsFormatAndReportsAreRead()
        {
            var ascii = new CMPP_DELIVER(CMPP_DELIVER.Build(9, "10661234", "HELP", "13900000000", "CX", 1));
            Assert.Equal(new[] { "CX", "10661234", "13900000000" }, new[] { ascii.Msg_Content, ascii.Dest_Id, ascii.Src_terminal_Id });
            Assert.Equal(0u, ascii.Registered_Delivery);
            Assert.Equal("查询", new CMPP_DELIVER(CMPP_DELIVER.Build(9, "10661234", "", "13900000000", "查询", 1)).Msg_Content);

            // Msg_Fmt 15 is GBK: rewrite a UCS2 packet's content as GBK.
            byte[] packet = CMPP_DELIVER.Build(9, "10661234", "", "13900000000", "xxxx", 1);
            // Offset 12 + 41 is Msg_Fmt: after the 12-byte header come Msg_Id 8, Dest_Id 21,
            // Service_Id 10, TP_pid 1 and TP_udhi 1 bytes.
            packet[12 + 41] = 15;
            // Offset 12 + 65 is Msg_Content: after offset 41 come Msg_Fmt 1, Src_terminal_Id 21,
            // Registered_Delivery 1 and Msg_Length 1 byte.
            Encoding.GetEncoding(936).GetBytes("你好").CopyTo(packet, 12 + 65);
            Assert.Equal("你好", new CMPP_DELIVER(packet).Msg_Content);

            var report = new CMPP_DELIVER(CMPP_DELIVER.BuildReport(10, 0x0123456789ABCDEF, "10661234", "DELIVRD", "2612141010", "2612141011", "13900000000", 5, 2));
            Assert.Equal(1u, report.Registered_Delivery);
            Assert.Equal("81985529216486895", report.Report_Msg_Id);
            Assert.Equal(new[] { "DELIVRD", "2612141011", "13900000000" }, new[] { report.Stat, report.Done_time, report.Dest_terminal_Id });
            // MsgIdValue is the Deliver's own Msg_Id, taken from the first Build argument, and is
            // separate from the reported Msg_Id.
            Assert.Equal(10ul, report.MsgIdValue);
        }

        [Fact]
        public void SubmitPartsCarryConcatenationHeader()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new CMPPClient(new Queue<byte[]>(), new SyncEvents());
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "901234", "secret", 1);
            using (TcpClient ismg = listener.AcceptTcpClient())
            {
                NetworkStream stream = ismg.GetStream();
                Assert.Equal("901234", new CMPP_CONNECT(Packets.Read(stream)).Source_Addr);

                // Two parts of one two-part message to the same number, with sequence ids 51 and
                // 52. The first part's text is non-ASCII and the second part's is ASCII.
                client.Submit(0, "13900000000", "第一段", 51, "HELP", "01", "000010", "10661234", "", 2, 1);
                client.Submit(0, "13900000000", "second", 52, "HELP", "01", "000010", "10661234", "", 2, 2);
                var first = new CMPP_SUBMIT(Packets.Read(stream));
                var second = new CMPP_SUBMIT(Packets.Read(stream));

                Assert.Equal(51u, first.Header.Sequence_Id);
                Assert.Equal(new uint[] { 2, 1, 1, 1, 8 }, new[] { first.Pk_total, first.Pk_number, first.Registered_Delivery, first.TP_udhi, first.Msg_Fmt });
                Assert.Equal(new[] { "901234", "HELP", "01", "000010", "10661234", "13900000000" },
                    new[] { first.Msg_src, first.Service_Id, first.FeeType, first.FeeCode, first.Src_Id, first.Dest_terminal_Id.Single() });
                // Byte 3 is the reference number. Taking it from the first part for both
                // expectations checks that both parts share it.
                Assert.Equal(new byte[] { 5, 0, 3, first.Msg_Content[3], 2, 1 }, first.Msg_Content.Take(6));
                Assert.Equal(new byte[] { 5, 0, 3, first.Msg_Content[3], 2, 2 }, second.Msg_Content.Take(6));
                // Each part picks its own coding: the ASCII second part is format 0, while the
                // first part is 8.
                Assert.Equal(new uint[] { 2, 0 }, new[] { second.Pk_number, second.Msg_Fmt });
                // Decoding with udhi 1 skips the header, so only the text comes back.
                Assert.Equal("第一段", Codec.DecodeText(first.Msg_Content, 0, first.Msg_Content.Length, 8, 1));
            }
            client.Stop();
            listener.Stop();
        }
    }
}
