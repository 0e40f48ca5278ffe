/*
 * Pins the byte layout of zenroDorCmd. A raw command is two command bytes, a two-byte big-endian
 * body length, the tag records or untagged body, and a final XOR of every earlier byte. The framed
 * form wraps this in 0x7e and escapes 0x7d and 0x7e. The encrypted form puts the raw command plus
 * a time tag, AES-ECB encrypted, into tag 28 of command 106/1, which decryptTag28 unpacks.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using ns_jalsaLinCmd;
using ns_tlvTag;
using Xunit;

// the tests of one class run one after another, so g_aesKey set here reaches no other test
public class zenroDorCmdTests
{
    [Fact]
    public void rawCommandHoldsLengthTagsAndXorChecksum()
    {
        zenroDorCmd cmd = new zenroDorCmd(0x10, 0x02);
        cmd.addTag(1, (byte)0x05);
        cmd.addTag(2, "ab");
        cmd.addTag(3, (ushort)0x1234);
        cmd.addTag(4, 0x01020304);
        cmd.addTag(5, 0xA0B0C0D0u);
        tlvTag tag = new tlvTag();
        tag.setTag(6, new byte[] { 0xFF });
        cmd.addTag(tag);
        // Length 0x26 is 38: tag records of 5, 6, 6, 8, 8 and 5 bytes, each being four header
        // bytes plus its value. The final 0xE8 is the XOR of all bytes before it.
        Assert.Equal(new byte[] { 0x10, 0x02, 0x00, 0x26,
            0x00, 0x01, 0x00, 0x01, 0x05,
            0x00, 0x02, 0x00, 0x02, 0x61, 0x62,
            0x00, 0x03, 0x00, 0x02, 0x12, 0x34,
            0x00, 0x04, 0x00, 0x04, 0x01, 0x02, 0x03, 0x04,
            0x00, 0x05, 0x00, 0x04, 0xA0, 0xB0, 0xC0, 0xD0,
            0x00, 0x06, 0x00, 0x01, 0xFF,
            0xE8 }, cmd.getRawTransferredCmd());

        // With no tags the length is 00 00, and the checksum is 01 XOR 02 = 03.
        Assert.Equal(new byte[] { 0x01, 0x02, 0x00, 0x00, 0x03 }, new zenroDorCmd(1, 2).getRawTransferredCmd());

        // a value past 255 bytes keeps its whole length in 2 bytes
        zenroDorCmd longCmd = new zenroDorCmd(1, 1);
        longCmd.addTag(7, new byte[300]);
        byte[] raw = longCmd.getRawTransferredCmd();
        // The value length 300 is 01 2C in the tag header, and 304, which counts that header too,
        // is 01 30 in the command header.
        Assert.Equal(new byte[] { 0x01, 0x01, 0x01, 0x30, 0x00, 0x07, 0x01, 0x2C }, raw[0..8]);
        Assert.Equal(4 + 304 + 1, raw.Length);
    }

    [Fact]
    public void bodyWithoutTagsIsSent()
    {
        zenroDorCmd cmd = new zenroDorCmd(9, 9);
        cmd.AddNotTagBinary(new byte[] { 1, 2, 3 });
        // Checksum: 09^09^00^03^01^02^03 = 03.
        Assert.Equal(new byte[] { 0x09, 0x09, 0x00, 0x03, 0x01, 0x02, 0x03, 0x03 }, cmd.getRawTransferredCmd());
    }

    [Fact]
    public void framedCommandEscapes7dAnd7e()
    {
        zenroDorCmd cmd = new zenroDorCmd(0x7e, 0x7d);
        cmd.addTag(0x7d, (byte)0x7e);
        // The raw bytes are 7e 7d 00 05 00 7d 00 01 7e 04, where 04 is the XOR. A 7e goes at each
        // end, and between them each 7e becomes 7d 02 and each 7d becomes 7d 01.
        byte[] expected = { 0x7e, 0x7d, 0x02, 0x7d, 0x01, 0x00, 0x05, 0x00, 0x7d, 0x01, 0x00, 0x01, 0x7d, 0x02, 0x04, 0x7e };
        Assert.Equal(expected, cmd.getTransferredCmd());
        Assert.Equal(expected, cmd.getTelecomTransferredCmd());
    }

    [Fact]
    public void encryptedCommandCarriesTheCommandAndItsTimeInTag28()
    {
        byte[] key = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
        zenroDorCmd cmd = new zenroDorCmd(0x20, 0x01);
        cmd.addTag(1, (byte)0x09);
        zenroDorCmd bodyCmd = new zenroDorCmd(0x20, 0x02);
        bodyCmd.AddNotTagBinary(new byte[] { 1, 2, 3 });
        long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        byte[] frame, bodyFrame;
        try
        {
            zenroDorCmd.g_aesKey = key;
            frame = cmd.getEncryptTransferredCmd();
            bodyFrame = bodyCmd.getEncryptTransferredCmd();
        }
        finally
        {
            // The key is cleared in finally, even when a call throws, so plainCmd below runs
            // without a key.
            zenroDorCmd.g_aesKey = null;
        }
        long after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        byte[] plain = decryptTag28(frame, key);
        // Length 0x0d is 13: the 5-byte tag 1 record plus the 8-byte tag 104 record, whose 4 value
        // bytes hold the time.
        Assert.Equal(new byte[] { 0x20, 0x01, 0x00, 0x0d, 0x00, 0x01, 0x00, 0x01, 0x09, 0x00, 104, 0x00, 0x04 }, plain[0..13]);
        long time = (long)plain[13] << 24 | (long)plain[14] << 16 | (long)plain[15] << 8 | plain[16];
        Assert.InRange(time, before, after);
        Assert.Equal(18, plain.Length);

        // a body without tags is kept, and the time follows it
        byte[] bodyPlain = decryptTag28(bodyFrame, key);
        // 0x0b is 11, the 3 untagged bytes plus the 8-byte time record; the total of 16 is 4 + 11
        // + 1.
        Assert.Equal(new byte[] { 0x20, 0x02, 0x00, 0x0b, 0x01, 0x02, 0x03, 0x00, 104, 0x00, 0x04 }, bodyPlain[0..11]);
        Assert.Equal(16, bodyPlain.Length);

        zenroDorCmd plainCmd = new zenroDorCmd(0x20, 0x01);
        plainCmd.addTag(1, (byte)0x09);
        // With g_aesKey null, the encrypted call returns exactly the plain framed bytes.
        Assert.Equal(plainCmd.getTransferredCmd(), plainCmd.getEncryptTransferredCmd());
    }

    // unescapes a 0x7e frame of a command 106/1 and decrypts its tag 28
    private static byte[] decryptTag28(byte[] frame, byte[] key)
    {
        Assert.Equal(0x7e, frame[0]);
        Assert.Equal(0x7e, frame[^1]);
        List<byte> raw = new List<byte>();
        for (int i = 1; i < frame.Length - 1; i++)
        {
            raw.Add(frame[i] == 0x7d ? (byte)(frame[++i] + 0x7c) : frame[i]); // 7d 01 -> 7d, 7d 02 -> 7e
        }
        // raw[6..7] is the length of tag 28's value. raw[3] then holds that length plus 4, so the
        // check assumes the sum stays under 256.
        int length = raw[6] << 8 | raw[7];
        Assert.Equal(new byte[] { 106, 1, 0x00, (byte)(length + 4), 0x00, 28 }, raw.GetRange(0, 6).ToArray());
        Assert.Equal(8 + length + 1, raw.Count);

        Aes aes = Aes.Create();
        aes.Key = key;
        return aes.DecryptEcb(raw.GetRange(8, length).ToArray(), PaddingMode.PKCS7);
    }
}
