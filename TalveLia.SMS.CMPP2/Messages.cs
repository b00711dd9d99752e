/*
 * Builds and parses CMPP 2.0 packets as byte arrays, using the SGIP Codec helpers for integers and
 * fixed-width strings. Each message class has a constructor that reads a whole packet, header
 * included, and a static Build that writes only the body and passes it to MessageHeader.Pack,
 * which puts the 12-byte header in front. Constructor offsets count from the start of the packet
 * and Build offsets from the start of the body, so a body offset plus 12 gives the packet offset.
 * Fixed-width fields that Build does not set stay zero.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Codec = TalveLia.SMS.SGIP.Codec;

namespace TalveLia.SMS.CMPP2
{
    /// <summary>
    /// CMPP 2.0 命令字
    /// </summary>
    public static class CMPP_Command_Id
    {
        /// <summary>
        /// Each response id is its request id with the top bit set, for example 0x00000001 and
        /// 0x80000001.
        /// </summary>
        public const uint CMPP_CONNECT = 0x00000001;
        public const uint CMPP_CONNECT_RESP = 0x80000001;
        public const uint CMPP_TERMINATE = 0x00000002;
        public const uint CMPP_TERMINATE_RESP = 0x80000002;
        public const uint CMPP_SUBMIT = 0x00000004;
        public const uint CMPP_SUBMIT_RESP = 0x80000004;
        public const uint CMPP_DELIVER = 0x00000005;
        public const uint CMPP_DELIVER_RESP = 0x80000005;
        public const uint CMPP_ACTIVE_TEST = 0x00000008;
        public const uint CMPP_ACTIVE_TEST_RESP = 0x80000008;
    }

    /// <summary>
    /// 消息头：Total_Length、Command_Id、Sequence_Id，网络字节序
    /// </summary>
    public class MessageHeader
    {
        /// <summary>
        /// Total_Length counts these 12 header bytes as well as the body.
        /// </summary>
        public const int Length = 12;

        public uint Total_Length;
        public uint Command_Id;
        public uint Sequence_Id;

        /// <summary>
        /// Only the 12 header bytes are checked. The body length is not compared with Total_Length
        /// here.
        /// </summary>
        public MessageHeader(byte[] data)
        {
            if (data == null || data.Length < Length)
            {
                throw new Exception("CMPP消息头长度不足");
            }
            Total_Length = Codec.ReadUInt(data, 0);
            Command_Id = Codec.ReadUInt(data, 4);
            Sequence_Id = Codec.ReadUInt(data, 8);
        }

        /// <summary>
        /// Example: an empty body gives a 12-byte packet with Total_Length 12, and the 9-byte
        /// DELIVER_RESP body gives 21. body must not be null.
        /// </summary>
        public static byte[] Pack(uint commandId, uint sequenceId, byte[] body)
        {
            byte[] data = new byte[Length + body.Length];
            Codec.WriteUInt(data, 0, (uint)data.Length);
            Codec.WriteUInt(data, 4, commandId);
            Codec.WriteUInt(data, 8, sequenceId);
            body.CopyTo(data, Length);
            return data;
        }

        /// <summary>
        /// Msg_Id 的字符串形式：8字节无符号整数的十进制
        /// </summary>
        public static string ReadMsgId(byte[] data, int offset)
        {
            // The first word is shifted up 32 bits and ORed with the second. Words 1 and 2 give
            // "4294967298".
            return (((ulong)Codec.ReadUInt(data, offset) << 32) | Codec.ReadUInt(data, offset + 4)).ToString();
        }

        public static void WriteMsgId(byte[] data, int offset, ulong msgId)
        {
            // This is the reverse of ReadMsgId: the upper 32 bits are written first, then the
            // lower 32 bits.
            Codec.WriteUInt(data, offset, (uint)(msgId >> 32));
            Codec.WriteUInt(data, offset + 4, (uint)msgId);
        }
    }

    /// <summary>
    /// 收到的一个完整数据包，读取其消息头
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private MessageHeader _header;

        /// <summary>
        /// Only the header is parsed. Callers read the body from the same array with the message
        /// class that matches Command_Id.
        /// </summary>
        public MessageEventArgs(byte[] data)
        {
            _header = new MessageHeader(data);
        }

        public MessageHeader Header
        {
            get { return _header; }
        }
    }

    /// <summary>
    /// CONNECT：Source_Addr(6) AuthenticatorSource(16) Version(1) Timestamp(4)
    /// </summary>
    public class CMPP_CONNECT
    {
        public const uint Version = 0x20;

        public MessageHeader Header;
        public string Source_Addr;
        public byte[] AuthenticatorSource;
        public uint Timestamp;

        /// <summary>
        /// Source_Addr is at 12 and the authenticator at 18 to 33. The version byte at 34 is
        /// skipped and the timestamp is read at 35.
        /// </summary>
        public CMPP_CONNECT(byte[] data)
        {
            Header = new MessageHeader(data);
            Source_Addr = Codec.ReadString(data, 12, 6);
            AuthenticatorSource = new byte[16];
            Array.Copy(data, 18, AuthenticatorSource, 0, 16);
            Timestamp = Codec.ReadUInt(data, 35);
        }

        /// <summary>
        /// AuthenticatorSource = MD5(Source_Addr + 9字节的0 + 共享密码 + 时间戳MMDDHHMMSS)
        /// </summary>
        public static byte[] Authenticator(string sourceAddr, string secret, uint timestamp)
        {
            // The nine bytes between address and secret stay zero because the array is new. "D10"
            // restores the leading zero that uint.Parse drops from MMddHHmmss, so 123456789 is
            // hashed as "0123456789".
            byte[] addr = Encoding.ASCII.GetBytes(sourceAddr);
            byte[] rest = Encoding.ASCII.GetBytes(secret + timestamp.ToString("D10"));
            byte[] buffer = new byte[addr.Length + 9 + rest.Length];
            addr.CopyTo(buffer, 0);
            rest.CopyTo(buffer, addr.Length + 9);
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(buffer);
            }
        }

        public static byte[] Build(string sourceAddr, string secret, uint timestamp, uint sequenceId)
        {
            // The body is 27 bytes: the address at 0 to 5, the authenticator at 6 to 21, the
            // version at 22 and the timestamp at 23 to 26.
            byte[] body = new byte[6 + 16 + 1 + 4];
            Codec.WriteString(body, 0, 6, sourceAddr);
            Authenticator(sourceAddr, secret, timestamp).CopyTo(body, 6);
            body[22] = (byte)Version;
            Codec.WriteUInt(body, 23, timestamp);
            return MessageHeader.Pack(CMPP_Command_Id.CMPP_CONNECT, sequenceId, body);
        }
    }

    /// <summary>
    /// CONNECT_RESP：Status(1) AuthenticatorISMG(16) Version(1)
    /// </summary>
    public class CMPP_CONNECT_RESP
    {
        public MessageHeader Header;
        public uint Status;
        public uint Version;

        public CMPP_CONNECT_RESP(byte[] data)
        {
            Header = new MessageHeader(data);
            // Status is byte 12 and Version is byte 29. The ISMG authenticator at 13 to 28 is not
            // kept.
            Status = data[12];
            Version = data[29];
        }

        public static byte[] Build(uint status, byte[] authenticatorSource, string secret, uint sequenceId)
        {
            byte[] body = new byte[18];
            body[0] = (byte)status;
            // For a non-zero status the 16 authenticator bytes stay zero.
            if (status == 0)
            {
                // AuthenticatorISMG = MD5(Status + AuthenticatorSource + 共享密码)
                byte[] key = Encoding.ASCII.GetBytes(secret);
                // Layout: the status byte, then the 16-byte source authenticator, then the secret
                // starting at 17.
                byte[] buffer = new byte[1 + 16 + key.Length];
                buffer[0] = (byte)status;
                authenticatorSource.CopyTo(buffer, 1);
                key.CopyTo(buffer, 17);
                using (MD5 md5 = MD5.Create())
                {
                    md5.ComputeHash(buffer).CopyTo(body, 1);
                }
            }
            body[17] = (byte)CMPP_CONNECT.Version;
            return MessageHeader.Pack(CMPP_Command_Id.CMPP_CONNECT_RESP, sequenceId, body);
        }

        /// <summary>
        /// 连接应答状态的说明
        /// </summary>
        public static string StatusText(uint status)
        {
            // Any other value returns the general error text followed by the number, so 7 ends in
            // "7".
            switch (status)
            {
                case 0: return "连接成功";
                case 1: return "消息结构错";
                case 2: return "非法源地址";
                case 3: return "认证错";
                case 4: return "版本太高";
                default: return "其他错误" + status;
            }
        }
    }

    /// <summary>
    /// SUBMIT：SP发给ISMG的下行短信
    /// </summary>
    public class CMPP_SUBMIT
    {
        public MessageHeader Header;
        public uint Pk_total;
        public uint Pk_number;
        public uint Registered_Delivery;
        public string Service_Id;
        public uint TP_udhi;
        public uint Msg_Fmt;
        public string Msg_src;
        public string FeeType;
        public string FeeCode;
        public string Src_Id;
        public string[] Dest_terminal_Id;
        public byte[] Msg_Content;

        public CMPP_SUBMIT(byte[] data)
        {
            Header = new MessageHeader(data);
            // Skips the header and the 8-byte Msg_Id, so offset points at Pk_total.
            int offset = MessageHeader.Length + 8;
            Pk_total = data[offset];
            Pk_number = data[offset + 1];
            Registered_Delivery = data[offset + 2];
            // The byte at offset + 3, between Registered_Delivery and Service_Id, is skipped.
            Service_Id = Codec.ReadString(data, offset + 4, 10);
            // Fee_UserType(1) Fee_terminal_Id(21) TP_pId(1)
            offset += 14 + 1 + 21 + 1;
            TP_udhi = data[offset];
            Msg_Fmt = data[offset + 1];
            Msg_src = Codec.ReadString(data, offset + 2, 6);
            FeeType = Codec.ReadString(data, offset + 8, 2);
            FeeCode = Codec.ReadString(data, offset + 10, 6);
            // ValId_Time(17) At_Time(17)
            offset += 16 + 34;
            Src_Id = Codec.ReadString(data, offset, 21);
            // This is the destination count. Each destination takes 21 bytes, and the content
            // length byte follows the last one. A length of 0 gives an empty Msg_Content.
            int count = data[offset + 21];
            offset += 22;
            Dest_terminal_Id = new string[count];
            for (int i = 0; i < count; i++, offset += 21)
            {
                Dest_terminal_Id[i] = Codec.ReadString(data, offset, 21);
            }
            int length = data[offset];
            Msg_Content = new byte[length];
            Array.Copy(data, offset + 1, Msg_Content, 0, length);
        }

        public static byte[] Build(ulong msgId, uint pkTotal, uint pkNumber, string serviceId, uint tpUdhi, uint msgFmt, string msgSrc,
            string feeType, string feeCode, string srcId, string destTerminalId, byte[] content, uint sequenceId)
        {
            // The fixed part is 147 bytes plus the content, and the last 8 bytes stay zero.
            // Msg_Length is written as one byte, so only content lengths 0 to 255 are stored as
            // they are.
            byte[] body = new byte[8 + 1 + 1 + 1 + 1 + 10 + 1 + 21 + 1 + 1 + 1 + 6 + 2 + 6 + 17 + 17 + 21 + 1 + 21 + 1 + content.Length + 8];
            MessageHeader.WriteMsgId(body, 0, msgId);
            body[8] = (byte)pkTotal;
            body[9] = (byte)pkNumber;
            // Byte 11, between this field and Service_Id, stays zero.
            body[10] = 1;                              // Registered_Delivery：要求状态报告
            Codec.WriteString(body, 12, 10, serviceId);
            // offset becomes 45, where TP_udhi sits.
            int offset = 22 + 1 + 21 + 1;              // Fee_UserType 0：对目的终端计费，Fee_terminal_Id 空，TP_pId 0
            body[offset] = (byte)tpUdhi;
            body[offset + 1] = (byte)msgFmt;
            Codec.WriteString(body, offset + 2, 6, msgSrc);
            Codec.WriteString(body, offset + 8, 2, feeType);
            Codec.WriteString(body, offset + 10, 6, feeCode);
            // offset becomes 95, the start of Src_Id. Bytes 61 to 94 stay zero.
            offset += 16 + 34;                         // ValId_Time、At_Time 为空
            Codec.WriteString(body, offset, 21, srcId);
            // Always exactly one destination, so the content length is at 138 and the content
            // starts at 139.
            body[offset + 21] = 1;
            Codec.WriteString(body, offset + 22, 21, destTerminalId);
            body[offset + 43] = (byte)content.Length;
            content.CopyTo(body, offset + 44);
            return MessageHeader.Pack(CMPP_Command_Id.CMPP_SUBMIT, sequenceId, body);
        }
    }

    /// <summary>
    /// SUBMIT_RESP：Msg_Id(8) Result(1)
    /// </summary>
    public class CMPP_SUBMIT_RESP
    {
        public MessageHeader Header;
        public string Msg_Id;
        public uint Result;

        public CMPP_SUBMIT_RESP(byte[] data)
        {
            Header = new MessageHeader(data);
            Msg_Id = MessageHeader.ReadMsgId(data, 12);
            // Result is the byte after the 12-byte header and the 8-byte Msg_Id.
            Result = data[20];
        }

        public static byte[] Build(ulong msgId, uint result, uint sequenceId)
        {
            byte[] body = new byte[9];
            MessageHeader.WriteMsgId(body, 0, msgId);
            body[8] = (byte)result;
            return MessageHeader.Pack(CMPP_Command_Id.CMPP_SUBMIT_RESP, sequenceId, body);
        }
    }

    /// <summary>
    /// DELIVER：ISMG发给SP的上行短信或状态报告
    /// Msg_Id(8) Dest_Id(21) Service_Id(10) TP_pid(1) TP_udhi(1) Msg_Fmt(1) Src_terminal_Id(21)
    /// Registered_Delivery(1) Msg_Length(1) Msg_Content Reserve(8)
    /// 状态报告的内容：Msg_Id(8) Stat(7) Submit_time(10) Done_time(10) Dest_terminal_Id(21) SMSC_sequence(4)
    /// </summary>
    public class CMPP_DELIVER
    {
        public MessageHeader Header;
        public string Msg_Id;
        public ulong MsgIdValue;
        public string Dest_Id;
        public string Service_Id;
        public uint TP_udhi;
        public uint Msg_Fmt;
        public string Src_terminal_Id;
        public uint Registered_Delivery;
        public string Msg_Content;
        public string LinkID;

        // 状态报告（Registered_Delivery 为 1）
        public string Report_Msg_Id;
        public string Stat;
        public string Submit_time;
        public string Done_time;
        public string Dest_terminal_Id;

        public CMPP_DELIVER(byte[] data)
        {
            Header = new MessageHeader(data);
            int offset = MessageHeader.Length;
            Msg_Id = MessageHeader.ReadMsgId(data, offset);
            // The decimal string is parsed back to give the numeric id that DeliverResp needs.
            MsgIdValue = ulong.Parse(Msg_Id);
            Dest_Id = Codec.ReadString(data, offset + 8, 21);
            Service_Id = Codec.ReadString(data, offset + 29, 10);
            // The byte at offset + 39 is skipped.
            TP_udhi = data[offset + 40];
            Msg_Fmt = data[offset + 41];
            Src_terminal_Id = Codec.ReadString(data, offset + 42, 21);
            Registered_Delivery = data[offset + 63];
            int length = data[offset + 64];
            offset += 65;
            // When Registered_Delivery is 1, the content is read as a status report and
            // Msg_Content stays null. Otherwise the content is decoded as text according to
            // Msg_Fmt and TP_udhi.
            if (Registered_Delivery == 1)
            {
                Report_Msg_Id = MessageHeader.ReadMsgId(data, offset);
                Stat = Codec.ReadString(data, offset + 8, 7);
                Submit_time = Codec.ReadString(data, offset + 15, 10);
                Done_time = Codec.ReadString(data, offset + 25, 10);
                Dest_terminal_Id = Codec.ReadString(data, offset + 35, 21);
            }
            else
            {
                Msg_Content = Codec.DecodeText(data, offset, length, Msg_Fmt, TP_udhi);
            }
            // The 8 bytes after the content are read as LinkID for both kinds of DELIVER.
            LinkID = Codec.ReadString(data, offset + length, 8);
        }

        /// <summary>
        /// 上行短信
        /// </summary>
        public static byte[] Build(ulong msgId, string destId, string serviceId, string srcTerminalId, string text, uint sequenceId)
        {
            uint fmt;
            // EncodeText chooses the format and returns it through fmt. TP_udhi stays 0.
            byte[] content = Codec.EncodeText(text, out fmt);
            return Build(msgId, destId, serviceId, fmt, srcTerminalId, 0, content, sequenceId);
        }

        /// <summary>
        /// 状态报告：所报告短信的 Msg_Id、状态、提交与完成时间（YYMMDDHHMM）和接收号码
        /// </summary>
        public static byte[] BuildReport(ulong msgId, ulong reportMsgId, string destId, string stat, string submitTime, string doneTime,
            string destTerminalId, uint smscSequence, uint sequenceId)
        {
            // 60 = 8 + 7 + 10 + 10 + 21 + 4. The last 4 bytes hold SMSC_sequence.
            byte[] content = new byte[60];
            MessageHeader.WriteMsgId(content, 0, reportMsgId);
            Codec.WriteString(content, 8, 7, stat);
            Codec.WriteString(content, 15, 10, submitTime);
            Codec.WriteString(content, 25, 10, doneTime);
            Codec.WriteString(content, 35, 21, destTerminalId);
            Codec.WriteUInt(content, 56, smscSequence);
            // A report uses Registered_Delivery 1, an empty service id and format 0, with the
            // receiving number as the source terminal.
            return Build(msgId, destId, "", 0, destTerminalId, 1, content, sequenceId);
        }

        private static byte[] Build(ulong msgId, string destId, string serviceId, uint fmt, string srcTerminalId, uint registeredDelivery,
            byte[] content, uint sequenceId)
        {
            // The body is 73 bytes plus the content. Bytes 39 and 40 and the closing 8 bytes stay
            // zero.
            byte[] body = new byte[8 + 21 + 10 + 3 + 21 + 2 + content.Length + 8];
            MessageHeader.WriteMsgId(body, 0, msgId);
            Codec.WriteString(body, 8, 21, destId);
            Codec.WriteString(body, 29, 10, serviceId);
            body[41] = (byte)fmt;
            Codec.WriteString(body, 42, 21, srcTerminalId);
            body[63] = (byte)registeredDelivery;
            body[64] = (byte)content.Length;
            content.CopyTo(body, 65);
            return MessageHeader.Pack(CMPP_Command_Id.CMPP_DELIVER, sequenceId, body);
        }
    }
}
