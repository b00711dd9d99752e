/*
 * Turns one outgoing short message into its body plus the data coding and udhi flag. It also keeps
 * a reference number per mobile number, so all parts of one long message share it.
 */
using System.Collections.Generic;

namespace TalveLia.SMS.SGIP
{
    /// <summary>
    /// 下行短信内容的编码（SGIP 与 CMPP 相同）：文本含非ASCII字符时按UCS2(8)，否则按ASCII(0)；
    /// msgSum 大于 1 时加长短信用户数据头；wapUrl 不为空时为以文本为提示文字的 WAP Push(4)。
    /// 带用户数据头时 udhi 为 1。
    /// </summary>
    public class SmsContent
    {
        // 长短信各段共用的参考号，按手机号码记录
        private Dictionary<string, byte> _concatReference = new Dictionary<string, byte>();
        /// <summary>
        /// A byte, shared by all numbers. References run up to 255 and then wrap to 0 in the
        /// default unchecked context.
        /// </summary>
        private byte _nextReference;

        public byte[] Encode(string userNumber, string content, string wapUrl, uint msgSum, uint msgSub, out uint coding, out uint udhi)
        {
            udhi = 0;
            if (!string.IsNullOrEmpty(wapUrl))
            {
                coding = 4;
                udhi = 1;
                // This branch ignores msgSum and msgSub, so a WAP Push is never split into
                // concatenated parts.
                return Codec.WapPush(wapUrl, content);
            }
            byte[] body = Codec.EncodeText(content, out coding);
            if (msgSum > 1)
            {
                udhi = 1;
                // Example: parts 1, 2 and 3 sent to one number get one reference. If part 2 comes
                // first for an unseen number it takes a new reference, and a later part 1 always
                // takes another.
                byte[] udh = Codec.ConcatenationHeader(ConcatReference(userNumber, msgSub), msgSum, msgSub);
                byte[] part = new byte[udh.Length + body.Length];
                udh.CopyTo(part, 0);
                body.CopyTo(part, udh.Length);
                body = part;
            }
            return body;
        }

        /// <summary>
        /// 第一段取新的参考号，后续各段沿用同一号码上次的参考号
        /// </summary>
        private byte ConcatReference(string userNumber, uint msgSub)
        {
            lock (_concatReference)
            {
                byte reference;
                if (msgSub <= 1 || !_concatReference.TryGetValue(userNumber, out reference))
                {
                    reference = ++_nextReference;
                    _concatReference[userNumber] = reference;
                }
                return reference;
            }
        }
    }
}
