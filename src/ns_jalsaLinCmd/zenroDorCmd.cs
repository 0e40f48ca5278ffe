/*
 * Assembles command packets from a type/subtype pair plus TLV tags and/or a raw payload.
 * generateBinCmd builds header, length, payload and XOR checksum into binaryCmd. The get*Cmd
 * methods each rebuild it first, then return it raw or wrapped in a 0x7e-delimited, 0x7d-escaped
 * frame. When the static g_aesKey is set, getEncryptTransferredCmd adds a timestamp tag, encrypts
 * the built packet and nests it as a tag inside a new command before framing. Type, tags and raw
 * payload persist on the instance, so one object can be rebuilt many times.
 */
using System;
using System.Collections;

namespace ns_jalsaLinCmd
{
    public class zenroDorCmd
    {
        /// <summary>
        /// Holds the type byte at index 0 and the subtype at index 1; generateBinCmd copies these
        /// two bytes unchanged as the packet header.
        /// </summary>
        private byte[] typeSubType = new byte[2];
        private ArrayList tag_list = new ArrayList();//tagList
        /// <summary>
        /// Overwritten by each generateBinCmd call. In the encrypted path it is then replaced by
        /// the wrapping command's bytes.
        /// </summary>
        private byte[] binaryCmd;//输出的Binary数组
        /// <summary>
        /// Static, so setting it switches getEncryptTransferredCmd on every instance to the
        /// encrypted, wrapped form. While it is null, that method produces the same frame as
        /// getTransferredCmd.
        /// </summary>
        public static byte[] g_aesKey = null;
        /// <summary>
        /// Raw bytes placed at the start of the payload, ahead of any tags. Only one value is kept;
        /// each AddNotTagBinary call replaces the previous one.
        /// </summary>
        private byte[] notTagBinValue = null;
        public zenroDorCmd(byte type, byte subtype)
        {
            typeSubType[0] = type;
            typeSubType[1] = subtype;
        }
        public void setType(byte type, byte subtype)
        {
            typeSubType[0] = type;
            typeSubType[1] = subtype;
        }

        public void tagListClear()
        {
            tag_list.Clear();
        }

        public byte getCmd()
        {
            return typeSubType[0];
        }

        public byte getSubCmd()
        {
            return typeSubType[1];
        }

        /// <summary>
        /// 添加TAG
        /// </summary>
        /// <param name="tag"></param>
        public void addTag(ns_tlvTag.tlvTag tag)
        {
            tag_list.Add(tag);
        }

        public void addTag(ushort id, byte value)
        {
            ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
            tag.setTagByte(id, value);
            tag_list.Add(tag);
        }

        public void addTag(ushort id, byte[] value)
        {
            ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
            tag.setTag(id, value);
            tag_list.Add(tag);
        }

        public void addTag(UInt16 id, string value)
        {
            ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
            tag.setTag(id, ns_common.common.GetBytes(value));
            tag_list.Add(tag);
        }

        public void addTag(ushort id, ushort value)
        {
            ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
            tag.setTagUshort(id, value);
            tag_list.Add(tag);
        }

        public void addTag(ushort id, int value)
        {
            ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
            tag.setTagInt(id, value);
            tag_list.Add(tag);
        }

        /// <summary>
        /// In the default unchecked context the cast keeps the bit pattern, so values above
        /// int.MaxValue reach setTagInt as negative ints.
        /// </summary>
        public void addTag(ushort id, uint value)
        {
            ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
            tag.setTagInt(id, (int)value);
            tag_list.Add(tag);
        }

        /// <summary>
        /// Replaces rather than appends, so the instance now shares the caller's list and later
        /// addTag calls also change it. A null list makes addTag throw, while generateBinCmd treats
        /// it as having no tags.
        /// </summary>
        public void addTagList(ArrayList list)
        {
            tag_list = list;
        }

        /// <summary>
        /// 产生原始指令设置到binarycmd
        /// </summary>
        public byte[] generateBinCmd()
        {
            // The packet is type, subtype, two length bytes, payload, then one checksum byte. For
            // type 0x01, subtype 0x02 and no payload this gives 01 02 00 00 03.
            binaryCmd = new byte[0];
            byte[] temp = notTagBinValue ?? new byte[0];
            binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, typeSubType);
            // With tags present, the payload is notTagBinValue (if set) followed by each tag's raw
            // binary in list order, and the length covers both.
            if (tag_list != null && tag_list.Count > 0)
            {
                for (int i = 0; i < tag_list.Count; i++)
                {
                    ns_tlvTag.tlvTag tempTag = (ns_tlvTag.tlvTag)tag_list[i];
                    temp = ns_common.bytes_unitls.bytes_bind(temp, tempTag.getRawBinary());
                }
                // The length is cast to ushort, so it states payload lengths up to 65535 exactly.
                binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, ns_common.bytes_unitls.ushortToBytesBigEnd((ushort)(temp.Length)));
                binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, temp);
            }
            else if (notTagBinValue != null)
            {
                binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, ns_common.bytes_unitls.ushortToBytesBigEnd((ushort)(notTagBinValue.Length)));
                binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, notTagBinValue);
            }
            else
            {
                // Reached with neither tags nor raw bytes; temp is empty here, so a zero length
                // and no payload are written.
                binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, ns_common.bytes_unitls.ushortToBytesBigEnd((ushort)(temp.Length)));
                binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, temp);
            }

            //计算校验
            int checkSum = 0;
            // XOR of every byte written so far, header and length included. The checksum byte
            // appended after it is not part of the XOR.
            for (int i = 0; i < binaryCmd.Length; i++)
            {
                checkSum = checkSum ^ binaryCmd[i];
            }
            binaryCmd = ns_common.bytes_unitls.bytes_bind(binaryCmd, (byte)checkSum);
            return binaryCmd;
        }

        public void AddNotTagBinary(byte[] data)
        {
            notTagBinValue = data;
        }

        public void AddNotTagBinary(byte data)
        {
            byte[] bData = new byte[1];
            bData[0] = data;
            notTagBinValue = bData;
        }



        /// <summary>
        /// 得到通过封装产生的指令集Binrary代码数组
        /// </summary>
        /// <returns></returns>
        public byte[] getEncryptTransferredCmd()
        {
            // Built first so that binaryCmd already holds the plain packet when no key is set.
            generateBinCmd();
            if (g_aesKey != null)
            {
                int dateTime = ns_common.common.ConvertDateTimeInt();
                ns_tlvTag.tlvTag tag = new ns_tlvTag.tlvTag();
                tag.setTagInt(104, dateTime);
                // The timestamp tag is appended after the existing tags and included in this
                // rebuild. It is then removed, so the instance's tag list is unchanged for later
                // calls.
                addTag(tag);

                generateBinCmd();
                tag_list.Remove(tag);
                zenroDorCmd cmd = new zenroDorCmd(106, 1);

                tag = new ns_tlvTag.tlvTag();
                // The whole plain packet, checksum included, goes through AES_ECB with g_aesKey
                // and is carried as tag 28 of a new 106/1 command. That command's generated bytes
                // then replace binaryCmd.
                tag.setTag(28, ns_common.common.AES_ECB(g_aesKey, binaryCmd));
                cmd.addTag(tag);
                binaryCmd = cmd.generateBinCmd();
            }

            byte[] transfer = new byte[0];
            // 0x7e opens and closes the frame. Inside it, 0x7d becomes 7d 01 and 0x7e becomes 7d
            // 02, so 0x7e never appears mid-frame; for example, 01 7e 03 is sent as 7e 01 7d 02 03
            // 7e.
            transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7e);
            byte[] cmdTransferred = binaryCmd;
            for (int i = 0; i < cmdTransferred.Length; i++)
            {
                if (cmdTransferred[i] == 0x7d)
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7d);
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x01);
                }
                else if (cmdTransferred[i] == 0x7e)
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7d);
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x02);
                }
                else
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, cmdTransferred[i]);
                }
            }
            transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7e);
            return transfer;
        }
        /// <summary>
        /// Uses the same framing as getEncryptTransferredCmd but never encrypts, whatever g_aesKey
        /// holds.
        /// </summary>
        public byte[] getTransferredCmd()
        {
            generateBinCmd();

            byte[] transfer = new byte[0];
            transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7e);
            byte[] cmdTransferred = binaryCmd;
            for (int i = 0; i < cmdTransferred.Length; i++)
            {
                if (cmdTransferred[i] == 0x7d)
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7d);
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x01);
                }
                else if (cmdTransferred[i] == 0x7e)
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7d);
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x02);
                }
                else
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, cmdTransferred[i]);
                }
            }
            transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7e);
            return transfer;
        }

        /// <summary>
        /// Returns the packet without the 0x7e delimiters or escaping, exactly as generateBinCmd
        /// left it in binaryCmd.
        /// </summary>
        public byte[] getRawTransferredCmd()
        {
            generateBinCmd();
            return binaryCmd;
        }

        /// <summary>
        /// 得到通过封装产生的指令集Binrary代码数组 电信引入指令集
        /// </summary>
        /// <returns></returns>
        public byte[] getTelecomTransferredCmd()
        {
            // Frames byte for byte as getTransferredCmd does.
            generateBinCmd();

            byte[] transfer = new byte[0];
            transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7e);
            byte[] cmdTransferred = binaryCmd;
            for (int i = 0; i < cmdTransferred.Length; i++)
            {
                if (cmdTransferred[i] == 0x7d)
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7d);
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x01);
                }
                else if (cmdTransferred[i] == 0x7e)
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7d);
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x02);
                }
                else
                {
                    transfer = ns_common.bytes_unitls.bytes_bind(transfer, cmdTransferred[i]);
                }
            }
            transfer = ns_common.bytes_unitls.bytes_bind(transfer, 0x7e);
            return transfer;
        }
    }
}
