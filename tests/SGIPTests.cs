/*
 * Checks the SGIP packet classes by building packets and parsing them back, and by catching what
 * SGIPClient writes to a local TcpListener. The Build methods and the parsing constructors must
 * agree on the header's length, command id and three-part sequence, and on each body's fields. The
 * submit test then checks how the client marks message parts, codings and WAP push content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TalveLia.SMS.SGIP;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SGIP rules the gateway rests on.
    /// </summary>
    public class SGIPTests
    {
        [Fact]
        public void HeaderAndSequenceNumbersRoundTrip()
        {
            // Arguments are the command, result 0, then the three sequence parts; the values
            // exceed int's range, so the parts are unsigned.
            byte[] packet = SGIP_Resp.Build(SGIP_Command_Id.SGIP_SUBMIT_RESP, 0, 3000012345, 1214100908, 4000000001);
            Assert.Equal(new byte[] { 0, 0, 0, 29, 0x80, 0, 0, 3, 0xB2, 0xD0, 0x8E, 0x39 }, packet.Take(12));
            var resp = new SGIP_Submit_Resp(packet);
            Assert.Equal(29u, resp.Header.Total_Length);
            Assert.Equal(SGIP_Command_Id.SGIP_SUBMIT_RESP, new MessageEventArgs(packet).Header.Command_Id);
            Assert.Equal(1214100908u, resp.Header.DateSequence);
            Assert.Equal(4000000001u, resp.Header.Sequence_Id);
            // MsgID joins the three sequence parts as decimal text: node, then date sequence, then
            // Sequence_Id.
            Assert.Equal("300001234512141009084000000001", resp.MsgID);
        }

        [Fact]
        public void DeliverTextIsDecodedByItsCoding()
        {
            // Both an ASCII text and a Chinese text decode, so the builder chooses a coding per
            // text and the parser follows it.
            Assert.Equal("HELP", new SGIP_DELIVER(SGIP_DELIVER.Build("13900000000", "10661234", "HELP", "LINK1", 1, 1)).MessageContent);
            var deliver = new SGIP_DELIVER(SGIP_DELIVER.Build("13900000000", "10661234", "查询余额", "LINK1", 1, 1));
            Assert.Equal("查询余额", deliver.MessageContent);
            Assert.Equal("13900000000", deliver.UserNumber);
            Assert.Equal("10661234", deliver.SPNumber);
            Assert.Equal("LINK1", deliver.LinkID);

            // Coding 15 is GBK: rewrite the UCS2 packet's body as GBK.
            byte[] gbk = Encoding.GetEncoding(936).GetBytes("你好");
            byte[] packet = SGIP_DELIVER.Build("13900000000", "10661234", "xxxx", "", 1, 1);
            // Body offsets start after the 20-byte header: 44 is the coding byte and 49 the first
            // content byte.
            packet[20 + 44] = 15;
            gbk.CopyTo(packet, 20 + 49);
            Assert.Equal("你好", new SGIP_DELIVER(packet).MessageContent);
        }

        [Fact]
        public void ReportCarriesTheSubmitSequence()
        {
            var submit = new MessageHeader(0, SGIP_Command_Id.SGIP_SUBMIT, 3000012345, 1214100908, 77);
            var report = new SGIP_Report(SGIP_Report.Build(submit, "13900000000", 2, 24, 1, 5));
            // The report body carries the three sequence parts of the submit it reports on, while
            // its own header keeps sequence 5.
            Assert.Equal(new uint[] { 3000012345, 1214100908, 77 }, new[] { report.SrcNodeSequence, report.DateSequence, report.Sequence_Id });
            Assert.Equal(5u, report.Header.Sequence_Id);
            Assert.Equal("13900000000", report.UserNumber);
            Assert.Equal(2u, report.State);
            Assert.Equal(24u, report.ErrorCode);
        }

        [Fact]
        public void SubmitPartsCarryConcatenationHeaderAndWapPushItsUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new SGIPClient(new Queue<byte[]>(), new SyncEvents());
            // The node 3000012345 and the corp id 12345 must reappear in the header and body of
            // every submit.
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "sp", "pw", 3000012345, "12345");
            using (TcpClient smg = listener.AcceptTcpClient())
            {
                NetworkStream stream = smg.GetStream();
                var bind = new SGIP_Bind(Packets.Read(stream));
                // The bind is the first packet on the link.
                Assert.Equal(new object[] { 1u, "sp", "pw" }, new object[] { bind.LoginType, bind.LoginName, bind.LoginPassword });

                // The arguments end with the sequence, the WAP URL, the part count and the part
                // index: two parts of one message, one plain text and one WAP push.
                client.Submit("10661234", "", "13900000000", "第一段", "", 41, "", 2, 1);
                client.Submit("10661234", "", "13900000000", "second", "", 42, "", 2, 2);
                client.Submit("10661234", "", "13900000000", "plain", "", 43, "", 1, 1);
                client.Submit("10661234", "", "13900000000", "新闻", "", 44, "http://wap.example/a", 1, 1);
                SGIP_Submit first = new SGIP_Submit(Packets.Read(stream)), second = new SGIP_Submit(Packets.Read(stream));
                SGIP_Submit plain = new SGIP_Submit(Packets.Read(stream)), wap = new SGIP_Submit(Packets.Read(stream));

                Assert.Equal(41u, first.Header.Sequence_Id);
                Assert.Equal(3000012345u, first.Header.SrcNodeSequence);
                Assert.Equal("12345", first.CorpId);
                Assert.Equal(1u, first.ReportFlag);
                Assert.Equal(new uint[] { 1, 8 }, new[] { first.TP_udhi, first.MessageCoding });
                // A two-part message gets TP_udhi 1 and a six-byte header that ends in the part
                // count and index; byte 3, the reference, must match across both parts.
                Assert.Equal(new byte[] { 5, 0, 3, first.MessageContent[3], 2, 1 }, first.MessageContent.Take(6));
                Assert.Equal(new byte[] { 5, 0, 3, first.MessageContent[3], 2, 2 }, second.MessageContent.Take(6));
                // The ASCII second part keeps the concatenation header even though its coding is
                // 0.
                Assert.Equal(new uint[] { 1, 0 }, new[] { second.TP_udhi, second.MessageCoding });
                Assert.Equal("第一段", Codec.DecodeText(first.MessageContent, 0, first.MessageContent.Length, 8, 1));
                Assert.Equal(new uint[] { 0, 0 }, new[] { plain.TP_udhi, plain.MessageCoding });
                Assert.Equal("plain", Encoding.ASCII.GetString(plain.MessageContent));
                // A WAP push uses coding 4 with a header, and its content holds the URL and the
                // title in UTF-8.
                Assert.Equal(new uint[] { 1, 4 }, new[] { wap.TP_udhi, wap.MessageCoding });
                Assert.Equal("http://wap.example/a", Codec.WapPushUrl(wap.MessageContent));
                Assert.Contains("新闻", Encoding.UTF8.GetString(wap.MessageContent));
            }
            client.Exit();
            listener.Stop();
        }
    }
}
