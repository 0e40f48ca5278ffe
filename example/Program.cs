/*
 * Builds one command with four tags and prints its raw and 0x7e-framed bytes as hex. It then sets
 * the static AES key and prints the encrypted form, and finally prints the two-byte form of a
 * capability flag set.
 */
using System;
using ns_jalsaLinCmd;
using ns_zenroDorTool;

zenroDorCmd cmd = new zenroDorCmd(0x10, 0x02);
cmd.addTag(1, (byte)0x7e);
cmd.addTag(2, "hub");
cmd.addTag(3, (ushort)500);
cmd.addTag(4, 123456);
Console.WriteLine("raw:       " + Convert.ToHexString(cmd.getRawTransferredCmd()));
Console.WriteLine("framed:    " + Convert.ToHexString(cmd.getTransferredCmd()));

// g_aesKey is static, so from here on every command's getEncryptTransferredCmd uses this key.
zenroDorCmd.g_aesKey = new byte[] { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66 };
Console.WriteLine("encrypted: " + Convert.ToHexString(cmd.getEncryptTransferredCmd()));

zenroDorCapbility capbility = new zenroDorCapbility { irDisable = true, dscEnable = true, eblongEnable = true };
Console.WriteLine("capbility: " + Convert.ToHexString(capbility.parseToBytes()));
