/*
 * Holds two helpers. CountryCodeManager loads a single-quote-delimited text file into a
 * key-to-value dictionary once, at construction. zenroDorCapbility packs eight boolean flags into
 * a two-byte field and unpacks that same layout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

namespace ns_zenroDorTool
{
    class CountryCodeManager
    {
        private string _countryFile;

        public Dictionary<string, string> countryCodeMap = new Dictionary<string, string>();

        public CountryCodeManager(string countryfile)
        {
            _countryFile = countryfile;
            Parser();
        }


        /// <summary>
        /// Each line is split on single quotes, taking field 1 as key and field 3 as value; a line
        /// x'K'y'V' maps K to V.
        /// </summary>
        private void Parser()
        {

            try
            {
                using StreamReader stream = new System.IO.StreamReader(_countryFile, System.Text.Encoding.Default);

                while (true)
                {
                    string temp = stream.ReadLine();
                    if (temp == null)
                    {
                        break;
                    }
                    string[] itemArray = temp.Split(new char[] { '\'' });
                    // A line with fewer than four fields, a duplicate key or an unreadable file
                    // throws. The catch logs the error and stops reading, keeping the entries
                    // already added.
                    countryCodeMap.Add(itemArray[1], itemArray[3]);
                }
            }
            catch (Exception ex)
            {
                ns_mylog.myLog.Write(ns_common.common.GetMethodInfo() + ":" + ex.Message);
            }
        }
    }


    public class zenroDorCapbility
    {
        public bool irDisable { get; set; }
        public bool zwDisable { get; set; }
        public bool apEnable { get; set; }
        public bool includeEnable{ get; set; }
        public bool batchCmdEnable{ get; set; }
        public bool groupCmdEnable{ get; set; }
        public bool dscEnable{ get; set; }
        public bool eblongEnable { get; set; }

        public byte[] parseToBytes()
        {
            byte[] result = new byte[2];
            if (irDisable) result[0] |= 0x01;
            if (zwDisable) result[0] |= 0x02;
            if (apEnable) result[0] |= 0x04;
            if (includeEnable) result[0] |= 0x08;
            if (batchCmdEnable) result[0] |= 0x10;
            if (groupCmdEnable) result[0] |= 0x20;
            if (dscEnable) result[0] |= 0x40;
            if (eblongEnable) result[1] |= 0x02;
            // Swapped so byte 0 carries eblongEnable (0x02) and byte 1 the other seven flags;
            // irDisable with eblongEnable gives {0x02, 0x01}.
            byte temp = result[0];
            result[0] = result[1];
            result[1] = temp;
            return result;
        }

        /// <summary>
        /// Reads the layout that parseToBytes writes, so the two round-trip. It needs at least two
        /// bytes, or the indexing throws.
        /// </summary>
        public void parse(byte[] bytes)
        {
            eblongEnable = (bytes[0] & 0x02) != 0;
            irDisable = (bytes[1] & 0x01) != 0;
            zwDisable = (bytes[1] & 0x02) != 0;
            apEnable = (bytes[1] & 0x04) != 0;
            includeEnable = (bytes[1] & 0x08) != 0;
            batchCmdEnable = (bytes[1] & 0x10) != 0;
            groupCmdEnable = (bytes[1] & 0x20) != 0;
            dscEnable = (bytes[1] & 0x40) != 0;
        }
    }
}
