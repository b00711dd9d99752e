/*
 * Defines the SGIP 1.2 packet layouts and converts between them and raw big-endian byte arrays.
 * Each message class has a constructor that parses a received packet: it reads the 20-byte
 * MessageHeader, then reads body fields at fixed offsets after it. Each class also has a static
 * Build method that fills a body array and passes it to Codec.Pack, which prepends a header whose
 * Total_Length covers header plus body. Codec holds the shared primitives: 4-byte network-order
 * integers, zero-padded ASCII fields, message text coding, and the concatenation and WAP Push user
 * data helpers. Parsers expect the complete packet, as ReadPacket returns it.
 */
using System;
using System.Text;

namespace TalveLia.SMS.SGIP
{
    /// <summary>
    /// SGIP 1.2 命令字
    /// </summary>
    public static class SGIP_Command_Id
    {
        /// <summary>
        /// Each response id is its request id with the high bit set, e.g. SGIP_SUBMIT 0x3 is
        /// answered by 0x80000003.
        /// </summary>
        public const uint SGIP_BIND = 0x1;
        public const uint SGIP_BIND_RESP = 0x80000001;
        public const uint SGIP_UNBIND = 0x2;
        public const uint SGIP_UNBIND_RESP = 0x80000002;
        public const uint SGIP_SUBMIT = 0x3;
        public const uint SGIP_SUBMIT_RESP = 0x80000003;
        public const uint SGIP_DELIVER = 0x4;
        public const uint SGIP_DELIVER_RESP = 0x80000004;
        public const uint SGIP_REPORT = 0x5;
        public const uint SGIP_REPORT_RESP = 0x80000005;
    }

    /// <summary>
    /// 消息头：消息长度、命令字和三段序列号（节点编号、月日时分秒、序号），网络字节序
    /// </summary>
    public class MessageHeader
    {
        /// <summary>
        /// Five 4-byte fields make the header 20 bytes, and every message's body starts at this
        /// offset.
        /// </summary>
        public const int Length = 20;

        public uint Total_Length;
        public uint Command_Id;
        /// <summary>
        /// SGIP_Submit_Resp.MsgID joins these three fields into one string, and SGIP_Report carries
        /// a Submit's three values in its body.
        /// </summary>
        public uint SrcNodeSequence;
        public uint DateSequence;
        public uint Sequence_Id;

        public MessageHeader(uint totalLength, uint commandId, uint srcNodeSequence, uint dateSequence, uint sequenceId)
        {
            Total_Length = totalLength;
            Command_Id = commandId;
            SrcNodeSequence = srcNodeSequence;
            DateSequence = dateSequence;
            Sequence_Id = sequenceId;
        }

        /// <summary>
        /// Reads only the first 20 bytes and ignores anything after them; Total_Length is taken as
        /// sent and not compared with data.Length.
        /// </summary>
        public MessageHeader(byte[] data)
        {
            if (data == null || data.Length < Length)
            {
                throw new Exception("SGIP消息头长度不足");
            }
            Total_Length = Codec.ReadUInt(data, 0);
            Command_Id = Codec.ReadUInt(data, 4);
            SrcNodeSequence = Codec.ReadUInt(data, 8);
            DateSequence = Codec.ReadUInt(data, 12);
            Sequence_Id = Codec.ReadUInt(data, 16);
        }

        /// <summary>
        /// Writes the fields in the order the byte constructor reads them, so a header survives
        /// ToBytes followed by parsing unchanged.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] data = new byte[Length];
            Codec.WriteUInt(data, 0, Total_Length);
            Codec.WriteUInt(data, 4, Command_Id);
            Codec.WriteUInt(data, 8, SrcNodeSequence);
            Codec.WriteUInt(data, 12, DateSequence);
            Codec.WriteUInt(data, 16, Sequence_Id);
            return data;
        }

        /// <summary>
        /// 当前时间的月日时分秒，如 12月14日 10:09:08 为 1214100908
        /// </summary>
        public static uint NowSequence()
        {
            // MMddHHmmss is at most 1231235959, which fits in a uint (maximum 4294967295); leading
            // zeros drop out, so 5 January 08:00:00 gives 105080000. Local time is used.
            return uint.Parse(DateTime.Now.ToString("MMddHHmmss"));
        }
    }

    /// <summary>
    /// 收到的一个完整数据包，读取其消息头
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        private MessageHeader _header;

        public MessageEventArgs(byte[] data)
        {
            // Throws when data is shorter than 20 bytes, so a handler only receives packets whose
            // header can be read.
            _header = new MessageHeader(data);
        }

        public MessageHeader Header
        {
            get { return _header; }
        }
    }

    /// <summary>
    /// Bind_Resp、Submit_Resp、Deliver_Resp、Report_Resp 共用的应答：Result(1) Reserve(8)
    /// </summary>
    public class SGIP_Resp
    {
        public MessageHeader Header;
        public uint Result;

        public SGIP_Resp(byte[] data)
        {
            Header = new MessageHeader(data);
            // Result is the single byte right after the header, and the 8 reserved bytes are not
            // read, so data must hold at least 21 bytes.
            Result = data[MessageHeader.Length];
        }

        public static byte[] Build(uint commandId, uint result, uint srcNodeSequence, uint dateSequence, uint sequenceId)
        {
            // The body is Result(1) plus a zeroed Reserve(8), so the finished response packet is
            // 29 bytes.
            byte[] body = new byte[9];
            body[0] = (byte)result;
            return Codec.Pack(commandId, srcNodeSequence, dateSequence, sequenceId, body);
        }
    }

    public class SGIP_Bind_Resp : SGIP_Resp
    {
        public SGIP_Bind_Resp(byte[] data) : base(data) { }
    }

    public class SGIP_Submit_Resp : SGIP_Resp
    {
        public SGIP_Submit_Resp(byte[] data) : base(data) { }

        /// <summary>
        /// 消息编号：三段序列号按十进制依次连接，与状态报告中的提交序列号相同
        /// </summary>
        public string MsgID
        {
            // Each part is written in decimal without padding, e.g. 3000012345, 1214100908 and 7
            // give "300001234512141009087".
            get { return Header.SrcNodeSequence.ToString() + Header.DateSequence.ToString() + Header.Sequence_Id.ToString(); }
        }
    }

    /// <summary>
    /// Bind：LoginType(1) LoginName(16) LoginPassword(16) Reserve(8)
    /// </summary>
    public class SGIP_Bind
    {
        public MessageHeader Header;
        public uint LoginType;
        public string LoginName;
        public string LoginPassword;

        public SGIP_Bind(byte[] data)
        {
            Header = new MessageHeader(data);
            int offset = MessageHeader.Length;
            // LoginType is the byte after the header; name and password are 16-byte fields at body
            // offsets 1 and 17, with trailing zeros trimmed.
            LoginType = data[offset];
            LoginName = Codec.ReadString(data, offset + 1, 16);
            LoginPassword = Codec.ReadString(data, offset + 17, 16);
        }

        public static byte[] Build(uint loginType, string loginName, string loginPassword, uint srcNodeSequence, uint sequenceId)
        {
            // 41 = 1 + 16 + 16 + 8 reserved bytes. A new array starts zeroed, so short names end
            // up zero padded, and WriteString cuts names longer than 16 bytes.
            byte[] body = new byte[41];
            body[0] = (byte)loginType;
            Codec.WriteString(body, 1, 16, loginName);
            Codec.WriteString(body, 17, 16, loginPassword);
            // DateSequence comes from the clock at build time, so the caller supplies only the
            // node and serial numbers.
            return Codec.Pack(SGIP_Command_Id.SGIP_BIND, srcNodeSequence, MessageHeader.NowSequence(), sequenceId, body);
        }
    }

    /// <summary>
    /// Submit：SP发给SMG的下行短信
    /// </summary>
    public class SGIP_Submit
    {
        public MessageHeader Header;
        public string SPNumber;
        public string ChargeNumber;
        public string[] UserNumber;
        public string CorpId;
        public string ServiceType;
        public uint FeeType;
        public string FeeValue;
        public uint ReportFlag;
        public uint TP_pid;
        public uint TP_udhi;
        public uint MessageCoding;
        public byte[] MessageContent;
        public string LinkID;

        public SGIP_Submit(byte[] data)
        {
            Header = new MessageHeader(data);
            int offset = MessageHeader.Length;
            SPNumber = Codec.ReadString(data, offset, 21);
            ChargeNumber = Codec.ReadString(data, offset + 21, 21);
            // UserCount follows SPNumber and ChargeNumber, and each number takes 21 bytes; with 2
            // users, CorpId starts at body offset 43 + 42 = 85.
            int userCount = data[offset + 42];
            offset += 43;
            UserNumber = new string[userCount];
            for (int i = 0; i < userCount; i++, offset += 21)
            {
                UserNumber[i] = Codec.ReadString(data, offset, 21);
            }
            CorpId = Codec.ReadString(data, offset, 5);
            ServiceType = Codec.ReadString(data, offset + 5, 10);
            FeeType = data[offset + 15];
            FeeValue = Codec.ReadString(data, offset + 16, 6);
            // GivenValue(6) AgentFlag(1) MorelatetoMTFlag(1) Priority(1) ExpireTime(16) ScheduleTime(16)
            offset += 22 + 6 + 1 + 1 + 1 + 16 + 16;
            // offset is now 63 bytes past CorpId: 22 for CorpId, ServiceType, FeeType and
            // FeeValue, plus the 41 bytes of fields listed above.
            ReportFlag = data[offset];
            TP_pid = data[offset + 1];
            TP_udhi = data[offset + 2];
            MessageCoding = data[offset + 3];
            // MessageType(1)
            int length = (int)Codec.ReadUInt(data, offset + 5);
            // MessageLength sits at offset+5, after MessageType at offset+4, so the content begins
            // 9 bytes after ReportFlag.
            offset += 9;
            MessageContent = new byte[length];
            // The content is kept as raw bytes, not decoded, so any user data header or binary
            // payload stays intact. LinkID is read from the 8 bytes after it.
            Array.Copy(data, offset, MessageContent, 0, length);
            LinkID = Codec.ReadString(data, offset + length, 8);
        }

        public static byte[] Build(string spNumber, string chargeNumber, string userNumber, string corpId, uint tpUdhi, uint messageCoding,
            byte[] content, string linkId, uint srcNodeSequence, uint sequenceId)
        {
            // The size is the sum of the Submit fields in order with a single 21-byte UserNumber:
            // 144 fixed bytes plus the content, so 10 content bytes give a 154-byte body.
            byte[] body = new byte[21 + 21 + 1 + 21 + 5 + 10 + 1 + 6 + 6 + 1 + 1 + 1 + 16 + 16 + 1 + 1 + 1 + 1 + 1 + 4 + content.Length + 8];
            Codec.WriteString(body, 0, 21, spNumber);
            Codec.WriteString(body, 21, 21, chargeNumber);
            // UserCount is always 1, so each Submit built here goes to exactly one number.
            body[42] = 1;
            Codec.WriteString(body, 43, 21, userNumber);
            // ServiceType at body offsets 69–78 stays zero, so offset lands on FeeType at 79.
            Codec.WriteString(body, 64, 5, corpId);
            int offset = 64 + 5 + 10;
            body[offset] = 1;                          // FeeType 免费
            Codec.WriteString(body, offset + 1, 6, "0");
            Codec.WriteString(body, offset + 7, 6, "0");
            body[offset + 13] = 0;                     // AgentFlag
            body[offset + 14] = 2;                     // MorelatetoMTFlag：非由MO引起
            // Starting from 79 this reaches 127, the ReportFlag position; Priority at 94 and both
            // time fields stay zero.
            offset += 16 + 16 + 16;                    // 到 Priority 为止，ExpireTime、ScheduleTime 为空
            body[offset] = 1;                          // ReportFlag：总是要状态报告
            body[offset + 1] = 0;                      // TP_pid
            body[offset + 2] = (byte)tpUdhi;
            body[offset + 3] = (byte)messageCoding;
            body[offset + 4] = 0;                      // MessageType
            // MessageLength is written at 132 and the content copied from 136, matching the
            // offsets the parsing constructor uses.
            Codec.WriteUInt(body, offset + 5, (uint)content.Length);
            Array.Copy(content, 0, body, offset + 9, content.Length);
            Codec.WriteString(body, offset + 9 + content.Length, 8, linkId);
            return Codec.Pack(SGIP_Command_Id.SGIP_SUBMIT, srcNodeSequence, MessageHeader.NowSequence(), sequenceId, body);
        }
    }

    /// <summary>
    /// Deliver：SMG发给SP的上行短信
    /// UserNumber(21) SPNumber(21) TP_pid(1) TP_udhi(1) MessageCoding(1) MessageLength(4) MessageContent Reserve(8)
    /// </summary>
    public class SGIP_DELIVER
    {
        public MessageHeader Header;
        public string UserNumber;
        public string SPNumber;
        public uint TP_pid;
        public uint TP_udhi;
        public uint MessageCoding;
        public string MessageContent;
        public string LinkID;

        public SGIP_DELIVER(byte[] data)
        {
            Header = new MessageHeader(data);
            int offset = MessageHeader.Length;
            UserNumber = Codec.ReadString(data, offset, 21);
            SPNumber = Codec.ReadString(data, offset + 21, 21);
            TP_pid = data[offset + 42];
            TP_udhi = data[offset + 43];
            MessageCoding = data[offset + 44];
            // MessageLength sits at body offset 45 and the content at 49. The text is decoded
            // according to MessageCoding and TP_udhi, and LinkID follows the content by its raw
            // length.
            int length = (int)Codec.ReadUInt(data, offset + 45);
            offset += 49;
            MessageContent = Codec.DecodeText(data, offset, length, MessageCoding, TP_udhi);
            LinkID = Codec.ReadString(data, offset + length, 8);
        }

        public static byte[] Build(string userNumber, string spNumber, string content, string linkId, uint srcNodeSequence, uint sequenceId)
        {
            uint coding;
            // EncodeText reports which coding it chose, so the MessageCoding byte always matches
            // the content bytes.
            byte[] text = Codec.EncodeText(content, out coding);
            // The 3 bytes are TP_pid, TP_udhi and MessageCoding. The first two stay 0, so a
            // Deliver built here never carries a user data header.
            byte[] body = new byte[21 + 21 + 3 + 4 + text.Length + 8];
            Codec.WriteString(body, 0, 21, userNumber);
            Codec.WriteString(body, 21, 21, spNumber);
            body[44] = (byte)coding;
            Codec.WriteUInt(body, 45, (uint)text.Length);
            Array.Copy(text, 0, body, 49, text.Length);
            Codec.WriteString(body, 49 + text.Length, 8, linkId);
            return Codec.Pack(SGIP_Command_Id.SGIP_DELIVER, srcNodeSequence, MessageHeader.NowSequence(), sequenceId, body);
        }
    }

    /// <summary>
    /// Report：SubmitSequenceNumber(12) ReportType(1) UserNumber(21) State(1) ErrorCode(1) Reserve(8)
    /// 提交序列号即所报告的 Submit 的三段序列号
    /// </summary>
    public class SGIP_Report
    {
        public MessageHeader Header;
        public uint SrcNodeSequence;
        public uint DateSequence;
        public uint Sequence_Id;
        public uint ReportType;
        public string UserNumber;
        public uint State;
        public uint ErrorCode;

        public SGIP_Report(byte[] data)
        {
            Header = new MessageHeader(data);
            int offset = MessageHeader.Length;
            // The first 12 body bytes are the reported Submit's three sequence numbers, the same
            // triple that SGIP_Submit_Resp.MsgID joins.
            SrcNodeSequence = Codec.ReadUInt(data, offset);
            DateSequence = Codec.ReadUInt(data, offset + 4);
            Sequence_Id = Codec.ReadUInt(data, offset + 8);
            ReportType = data[offset + 12];
            UserNumber = Codec.ReadString(data, offset + 13, 21);
            State = data[offset + 34];
            ErrorCode = data[offset + 35];
        }

        /// <summary>
        /// submit supplies the reported message's sequence triple, while this Report gets its own
        /// header with a fresh DateSequence.
        /// </summary>
        public static byte[] Build(MessageHeader submit, string userNumber, uint state, uint errorCode, uint srcNodeSequence, uint sequenceId)
        {
            byte[] body = new byte[12 + 1 + 21 + 1 + 1 + 8];
            Codec.WriteUInt(body, 0, submit.SrcNodeSequence);
            Codec.WriteUInt(body, 4, submit.DateSequence);
            Codec.WriteUInt(body, 8, submit.Sequence_Id);
            // ReportType is always written as 0.
            body[12] = 0;
            Codec.WriteString(body, 13, 21, userNumber);
            body[34] = (byte)state;
            body[35] = (byte)errorCode;
            return Codec.Pack(SGIP_Command_Id.SGIP_REPORT, srcNodeSequence, MessageHeader.NowSequence(), sequenceId, body);
        }
    }

    /// <summary>
    /// 编码：网络字节序整数、定长字符串、短信内容
    /// </summary>
    public static class Codec
    {
        public static uint ReadUInt(byte[] data, int offset)
        {
            // Big-endian: bytes 00 00 01 2C read as 300. The shifted int is cast to uint, so a
            // leading byte above 0x7F still gives the right unsigned value.
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }

        public static void WriteUInt(byte[] data, int offset, uint value)
        {
            // The most significant byte goes first, the reverse of ReadUInt's assembly, so
            // WriteUInt followed by ReadUInt returns the value unchanged.
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        /// <summary>
        /// 定长字符串，右补二进制零
        /// </summary>
        public static string ReadString(byte[] data, int offset, int length)
        {
            // Always reads exactly length bytes and strips trailing zero padding; bytes above 0x7F
            // decode as '?'.
            return Encoding.ASCII.GetString(data, offset, length).TrimEnd('\0');
        }

        public static void WriteString(byte[] data, int offset, int length, string value)
        {
            // A null or empty value leaves the field's existing bytes, which are zeros in a
            // freshly built body. Longer values are cut to length and no terminator is added, so a
            // 21-character number fills its field completely.
            if (!string.IsNullOrEmpty(value))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(value);
                Array.Copy(bytes, 0, data, offset, Math.Min(bytes.Length, length));
            }
        }

        public static byte[] Pack(uint commandId, uint srcNodeSequence, uint dateSequence, uint sequenceId, byte[] body)
        {
            // Total_Length counts header plus body, e.g. 20 + 9 = 29 for a response.
            MessageHeader header = new MessageHeader((uint)(MessageHeader.Length + body.Length), commandId, srcNodeSequence, dateSequence, sequenceId);
            byte[] data = new byte[MessageHeader.Length + body.Length];
            header.ToBytes().CopyTo(data, 0);
            body.CopyTo(data, MessageHeader.Length);
            return data;
        }

        /// <summary>
        /// 纯ASCII文本按 ASCII(0) 编码，否则按 UCS2(8)
        /// </summary>
        public static byte[] EncodeText(string text, out uint coding)
        {
            // Null is treated as empty, which yields coding 0 and no bytes.
            text = text ?? "";
            foreach (char c in text)
            {
                // The first character above 0x7F switches the whole text to big-endian UCS2 at two
                // bytes per UTF-16 unit. "hi" stays 2 ASCII bytes, but one Chinese character among
                // 5 makes all of them take 10 bytes.
                if (c > 0x7F)
                {
                    coding = 8;
                    return Encoding.BigEndianUnicode.GetBytes(text);
                }
            }
            coding = 0;
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// 按编码解出文本：0 ASCII、8 UCS2、15 GBK，其余按 ASCII；TP_udhi 为 1 时跳过用户数据头
        /// </summary>
        public static string DecodeText(byte[] data, int offset, int length, uint coding, uint udhi)
        {
            // The first byte of a user data header is its own length, so skipping that value plus
            // one drops the whole header; a 05 00 03 header from ConcatenationHeader skips 6
            // bytes.
            if (udhi == 1 && length > 0)
            {
                int skip = data[offset] + 1;
                offset += skip;
                length -= skip;
            }
            switch (coding)
            {
                case 8:
                    return Encoding.BigEndianUnicode.GetString(data, offset, length);
                case 15:
                    // Encoding.GetEncoding throws if code page 936 is not available in the running
                    // environment.
                    return Encoding.GetEncoding(936).GetString(data, offset, length);
                default:
                    return Encoding.ASCII.GetString(data, offset, length);
            }
        }

        /// <summary>
        /// 长短信分段的用户数据头：05 00 03 参考号 总条数 序号
        /// </summary>
        public static byte[] ConcatenationHeader(byte reference, uint msgSum, uint msgSub)
        {
            // msgSum and msgSub are cut to one byte; with reference 7, part 2 of 3 gives 05 00 03
            // 07 03 02.
            return new byte[] { 0x05, 0x00, 0x03, reference, (byte)msgSum, (byte)msgSub };
        }

        /// <summary>
        /// WAP Push 服务指示（SI）：端口用户数据头、WSP推送头和 WBXML 编码的 SI 文档（链接与提示文字）
        /// </summary>
        public static byte[] WapPush(string url, string text)
        {
            var data = new System.Collections.Generic.List<byte>();
            data.AddRange(new byte[] { 0x06, 0x05, 0x04, 0x0B, 0x84, 0x23, 0xF0 });  // 目的端口 2948，源端口 9200
            data.AddRange(new byte[] { 0x01, 0x06, 0x01, 0xAE });                    // TID、Push、头长度、application/vnd.wap.sic
            data.AddRange(new byte[] { 0x02, 0x05, 0x6A, 0x00, 0x45, 0xC6 });        // WBXML 1.2、SI 1.0、UTF-8、<si><indication
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                data.Add(0x0C);                                                       // href="http://
                url = url.Substring(7);
            }
            else
            {
                data.Add(0x0B);                                                       // href=
            }
            // The url bytes end with a zero byte, which WapPushUrl uses to find where the link
            // stops.
            data.Add(0x03);
            data.AddRange(Encoding.UTF8.GetBytes(url));
            data.AddRange(new byte[] { 0x00, 0x01, 0x03 });                          // 属性结束，文字
            data.AddRange(Encoding.UTF8.GetBytes(text ?? ""));
            data.AddRange(new byte[] { 0x00, 0x01, 0x01 });                          // </indication></si>
            return data.ToArray();
        }

        /// <summary>
        /// 从 WAP Push 内容中取出链接，不是 WAP Push 时返回 null
        /// </summary>
        public static string WapPushUrl(byte[] content)
        {
            // Finds the first 0xC6 byte, which WapPush writes just before the href token; the link
            // text starts 3 bytes after it.
            int start = Array.IndexOf(content, (byte)0xC6);
            // content[1] must be 0x05, as in the user data header WapPush writes; content too
            // short or missing 0xC6 gives null.
            if (content.Length < 7 || content[1] != 0x05 || start < 0 || start + 3 > content.Length)
            {
                return null;
            }
            string prefix = content[start + 1] == 0x0C ? "http://" : "";
            // The link ends at the next zero byte after its start.
            int end = Array.IndexOf(content, (byte)0, start + 3);
            return prefix + Encoding.UTF8.GetString(content, start + 3, end - start - 3);
        }
    }

    /// <summary>
    /// 应答结果码的说明
    /// </summary>
    public static class StateDictionary
    {
        /// <summary>
        /// Codes 12–20 and above 33 fall to the default, which appends the number, e.g. 40 gives
        /// "未知错误40".
        /// </summary>
        public static string stateRespDictionary(uint result)
        {
            switch (result)
            {
                case 0: return "操作成功";
                case 1: return "非法登录，如登录名、口令出错、登录名与口令不符等";
                case 2: return "重复登录";
                case 3: return "连接过多";
                case 4: return "登录类型错";
                case 5: return "参数格式错";
                case 6: return "非法手机号码";
                case 7: return "消息ID错";
                case 8: return "信息长度错";
                case 9: return "非法序列号";
                case 10: return "非法操作GNS";
                case 11: return "节点忙";
                case 21: return "目的地址不可达";
                case 22: return "路由错";
                case 23: return "路由不存在";
                case 24: return "计费号码无效";
                case 25: return "用户不能通信";
                case 26: return "手机内存不足";
                case 27: return "手机不支持短消息";
                case 28: return "手机接收短消息出现错误";
                case 29: return "不知道的用户";
                case 30: return "不提供此功能";
                case 31: return "非法设备";
                case 32: return "系统失败";
                case 33: return "短信中心队列满";
                default: return "未知错误" + result;
            }
        }
    }
}
