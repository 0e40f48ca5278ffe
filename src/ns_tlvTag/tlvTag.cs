/*
 * Holds one tag id and its value bytes and writes them out as id, length and value, with both
 * header fields as two big-endian bytes. Each typed setter only turns its value into bytes and
 * passes them to setTag.
 */
using System;

namespace ns_tlvTag
{
    public class tlvTag
    {
        private ushort tagId;
        private byte[] tagValue = new byte[0];

        public void setTag(ushort id, byte[] value)
        {
            tagId = id;
            // The array is kept as it is, not copied, so later changes to it show up in
            // getRawBinary.
            tagValue = value;
        }

        public void setTagByte(ushort id, byte value)
        {
            setTag(id, new byte[] { value });
        }

        public void setTagUshort(ushort id, ushort value)
        {
            setTag(id, ns_common.bytes_unitls.ushortToBytesBigEnd(value));
        }

        public void setTagInt(ushort id, int value)
        {
            // Big-endian: 0x01020304 becomes 01 02 03 04.
            setTag(id, new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        /// <summary>
        /// id(2字节大端) + 长度(2字节大端) + 值
        /// </summary>
        public byte[] getRawBinary()
        {
            byte[] raw = ns_common.bytes_unitls.ushortToBytesBigEnd(tagId);
            // A value longer than 65535 bytes wraps in this cast. For example, id 3 with value 12
            // 34 gives 00 03 00 02 12 34.
            raw = ns_common.bytes_unitls.bytes_bind(raw, ns_common.bytes_unitls.ushortToBytesBigEnd((ushort)tagValue.Length));
            return ns_common.bytes_unitls.bytes_bind(raw, tagValue);
        }
    }
}
