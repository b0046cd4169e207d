/*
 * Wraps one modem command. It holds a tag that names an application setting containing the command
 * text, and a value that carries the outgoing argument or, once answered, the reply text.
 * GetSendString joins the setting text with the value, and quotes and escapes the value for
 * register writes. After a reply is stored in VALUE, GetParameterValue pulls one field or a
 * reformatted text block out of it by tag. GetParameterDictionary splits a multi-entry reply at
 * its +VREG:, +VV: or +VIP: prefixes and parses each chunk into a Hashtable. Escape and UnEscape
 * are inverse transforms for the backslash sequences used inside quoted register values.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using MeldaLor.Properties;

namespace MeldaLor.GalreraMessagesProvider
{
    /// <summary>
    /// Class for handling data for GALRERA commands. 
    /// </summary>
    public class GalreraCommand
    {
        /// <summary>
        /// Used as a key into Settings.Default, whose value is the command prefix, and as the
        /// switch key that picks how the reply is parsed.
        /// </summary>
        private string m_commandTag;
        /// <summary>
        /// Holds the argument before sending; the parsing methods read it as the reply text and
        /// call ToString on it, so it must be non-null by then.
        /// </summary>
        private object m_value;
        public string COMMANDTAG { get { return m_commandTag; } set { m_commandTag = value; } }
        public object VALUE { get { return m_value; } set { m_value = value; } }
        public bool RESPONSE { get; set; }

        public GalreraCommand(string a_commandTag)
        {
            this.m_commandTag = a_commandTag;
            this.m_value = null;
            this.RESPONSE = false;
        }
        public GalreraCommand(string a_commandTag, object a_value)
        {
            this.m_commandTag = a_commandTag;
            this.m_value = a_value;
            this.RESPONSE = false;
        }

        //Function to check if command is write register cmd
        private static bool isRegWrite(string commandTag)
        {
            // The setting's text is upper-cased first, so a lower-case prefix in the setting also
            // counts as a register write.
            return Settings.Default[commandTag].ToString().ToUpper().StartsWith("AT+VREG=2");
        }


        /// <summary>
        /// Splits at each +VV: tag and stops at the first chunk that fails to parse; entries parsed
        /// before the failure stay in the table.
        /// </summary>
        private bool ParseFirmwareParameters( Hashtable a_table, ref string a_data)
        {
            bool success = true;

            string strData = GetNextParameter(ref a_data, "+VV:");
            while (strData != "" && success != false)
            {
                success = ParseFirmwareParameter(a_table, strData);
                strData = GetNextParameter(ref a_data, "+VV:");
            }
            return success;
        }

        /// <summary>
        /// The loop runs until the remaining text is empty or a chunk fails; an empty input returns
        /// true with nothing added.
        /// </summary>
        private bool ParseAllParameters( Hashtable a_table, ref string a_data)
        {
            bool success = true;
            string strData = GetNextParameter(ref a_data, "+VREG:");
            while (strData != "" && success != false)
            {
                success = ParseParameter(a_table, strData);
                strData = GetNextParameter(ref a_data, "+VREG:");
            }
            return success;
        }
        /// <summary>
        /// Same chunk loop as the others, but on +VIP: chunks, which carry three quoted fields
        /// instead of two.
        /// </summary>
        private bool ParseCurrentIpConfigParameters( Hashtable a_table, ref string a_data)
        {
            bool success = true;

            string strData = GetNextIpParameter(ref a_data);
            while (strData != "" && success != false)
            {
                success = ParseIpParameter(a_table, strData);
                strData = GetNextIpParameter(ref a_data);
            }
            return success;
        }
        private string GetNextParameter(ref string a_string, string a_tag)
        {
            string strOut;
            if (a_string != "")
            {
                // Searching from index 1 skips the tag at the very start, so each chunk runs from
                // one tag up to the next.
                int idx = a_string.IndexOf(a_tag,1);
                if (idx != -1)
                {
                    strOut = a_string.Substring(0, idx);
                    a_string = a_string.Substring(idx, a_string.Length - idx);
                }
                else
                {
                    strOut = a_string;
                    a_string = "";
                }
            }
            else
                strOut = "";

            return strOut;
        }
        /// <summary>
        /// Same splitting as GetNextParameter with the tag fixed to +VIP:.
        /// </summary>
        private string GetNextIpParameter(ref string a_string)
        {
            string strOut;
            if (a_string != "")
            {
                int idx = a_string.IndexOf("+VIP:", 1);
                if (idx != -1)
                {
                    strOut = a_string.Substring(0, idx);
                    a_string = a_string.Substring(idx, a_string.Length - idx);
                }
                else
                {
                    strOut = a_string;
                    a_string = "";
                }
            }
            else
                strOut = "";

            return strOut;
        }
        /// <summary>
        /// Takes the first quoted field as the key and the second as the value, so +VV:"a","b"
        /// stores table["a"] = "b". At least four quote characters are required, otherwise it
        /// returns false and stores nothing.
        /// </summary>
        private bool ParseFirmwareParameter(Hashtable a_table,  string a_data)
        {
            bool success = true;
            string line = a_data;
            string data = a_data;
            //search for value, first "
            int foundIdx0 = line.IndexOf("\"");
            int foundIdx1 = line.IndexOf("\"", foundIdx0 + 1);
            int foundIdx2 = line.IndexOf("\"", foundIdx1 + 1);
            int foundIdx3 = line.IndexOf("\"", foundIdx2 + 1);
            if (foundIdx0 >= 0 && foundIdx1 > foundIdx0 && foundIdx2 > foundIdx1 && foundIdx3 > foundIdx2)//the value is the string between "" exclusive
            {
                line = line.Substring(foundIdx0 + 1, foundIdx1 - foundIdx0 - 1);
                data = data.Substring(foundIdx2 + 1, foundIdx3 - foundIdx2 - 1);
                a_table[line] = data;
            }
            else
                success = false;

            return success;
        }

        /// <summary>
        /// The first quoted field is the value and the second is the key, the reverse of the
        /// firmware format. For example +VREG:"x\"y","name" stores table["name"] = x"y after
        /// UnEscape. Any exception from the index arithmetic becomes false.
        /// </summary>
        private bool ParseParameter(Hashtable a_table, string a_data)
        {
            try
            {
                int startOfValue = a_data.IndexOf("\"") + 1;
                int idxOfClosingQuote1 = startOfValue - 1;
                do
                {
                    // Skips quotes preceded by an odd number of backslashes so escaped quotes
                    // stay inside the value.
                    idxOfClosingQuote1 = a_data.IndexOf("\"", idxOfClosingQuote1 + 1); //+1 to skip "
                }
                while((idxOfClosingQuote1 - a_data.Substring(0, idxOfClosingQuote1).TrimEnd('\\').Length) % 2 == 1);
                // Starting at closing quote + 2 steps over that quote and one separator character
                // before looking for the key's opening quote.
                int startOfParamName = a_data.IndexOf("\"", idxOfClosingQuote1 + 2) + 1;
                int idxOfClosingQuote2 = a_data.IndexOf("\"", startOfParamName);
                if (idxOfClosingQuote1 >= startOfValue && 
                    startOfParamName >= idxOfClosingQuote1 &&
                    idxOfClosingQuote2 >= startOfParamName)
                {
                    string key = a_data.Substring(startOfParamName, idxOfClosingQuote2 - startOfParamName);
                    string value = a_data.Substring(startOfValue, idxOfClosingQuote1 - startOfValue);
                    a_table[key] = UnEscape(value);
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads three quoted fields (key, level, value) into a two-level table. For example
        /// +VIP:"a","b","c" sets table["a"]["b"] = "c". A later chunk with the same key adds to the
        /// same inner table.
        /// </summary>
        private bool ParseIpParameter( Hashtable a_table,  string a_data)
        {
            try
            {
                int startOfParamName = a_data.IndexOf("\"") + 1;
                int idxOfClosingQuote1 = a_data.IndexOf("\"", startOfParamName + 1);
                int startOfValueOfLevel1 = a_data.IndexOf("\"", idxOfClosingQuote1 + 2) + 1;
                int idxOfClosingQuoteOfLevel1 = a_data.IndexOf("\"", startOfValueOfLevel1);
                int startOfValueOfLevel2 = a_data.IndexOf("\"", idxOfClosingQuoteOfLevel1 + 2) + 1;
                int idxOfClosingQuoteOfLevel2 = a_data.IndexOf("\"", startOfValueOfLevel2);

                if (idxOfClosingQuote1 >= startOfParamName &&
                    startOfValueOfLevel1 >= idxOfClosingQuote1 &&
                    idxOfClosingQuoteOfLevel1 >= startOfValueOfLevel1 &&
                    startOfValueOfLevel2 >= idxOfClosingQuoteOfLevel1 &&
                    idxOfClosingQuoteOfLevel2 >= startOfValueOfLevel2)
                {
                    string key = a_data.Substring(startOfParamName, idxOfClosingQuote1 - startOfParamName);
                    string keyLevel = a_data.Substring(startOfValueOfLevel1, idxOfClosingQuoteOfLevel1 - startOfValueOfLevel1);
                    string value = a_data.Substring(startOfValueOfLevel2, idxOfClosingQuoteOfLevel2 - startOfValueOfLevel2);

                    // If the key already holds something that is not a Hashtable, this cast throws
                    // and the catch returns false.
                    Hashtable servTable = (Hashtable)a_table[key];
                    if (servTable == null)
                    {
                        servTable = new Hashtable();
                        a_table[key] = servTable;
                    }
                    servTable[keyLevel] = value;
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// For example, a value containing a newline and a double quote becomes a single line with
        /// \n and \" in their places. UnEscape reverses each of the five replacements.
        /// </summary>
        public static string Escape(string source)
        {
            string output = source.Replace(@"\", @"\\"); //Must be first as other changes will modify backslash 
            output = output.Replace("\n", @"\n");
            output = output.Replace("\r", @"\r");
            output = output.Replace("\"", "\\\""); //Escape double quote
            output = output.Replace("'", "\\\'"); //Escape single quote
            return output;
        }

        /// <summary>
        /// Only a backslash followed by a backslash, n, r, a double quote or a single quote is
        /// rewritten; any other backslash pair, such as \t, is left as written.
        /// </summary>
        public static string UnEscape(string source)
        {
            // Each escape sequence is read once, from left to right, so an escaped backslash
            // followed by n stays a backslash and an n.
            return Regex.Replace(source, @"\\([\\nr""'])", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
        }

        /// <summary>
        /// Builds string from galrera commands, ex. "COMMANDTAG"+"VALUE" 
        /// </summary>
        /// <returns></returns>
        public string GetSendString()
        {
            string output;

            // A register write sends the setting text plus the escaped value in double quotes; a
            // null value throws at ToString here.
            if (isRegWrite(this.m_commandTag))
            {
                output = "\"" + Escape(this.m_value.ToString()) + "\"";
            }
            else
            {
                switch (this.m_commandTag)
                {
                    // This read is always sent with an empty argument, whatever VALUE held.
                    case "read_type_GALRERA":
                        this.m_value = "";
                        break;
                    case "write_test_sms":
                        break;
                    case "write_factory_settings":
                        break;
                    case "write_reset_galrera":
                        break;
                    case "read_diagnostic_info":
                        break;
                    case "read_vebus_bmv_diagnostic_info":
                        break;
                    case "read_gprs_diagnostic_info":
                        break;
                    // Any other tag with an empty string value sends a pair of double quotes as
                    // its argument. The cast requires VALUE to be a string or null.
                    default:
                        if ((string)this.m_value == "")
                            this.m_value = "\"\"";
                        break;
                }
                // For the listed tags with no change, VALUE is sent as it stands, and null becomes
                // no argument.
                output = (this.m_value == null ? "" : this.m_value.ToString());
            }
            output = Settings.Default[this.m_commandTag] + output;
            return output;
        }

        /// <summary>
        /// Returns false for any tag other than the three listed, leaving the table untouched. Line
        /// breaks are removed before splitting for register and firmware replies but kept for the
        /// IP configuration reply.
        /// </summary>
        public bool GetParameterDictionary(Hashtable a_table)
        {
            string tmpVal;
            bool success = false;

            switch (this.m_commandTag)
            {
                case "read_all_param":
                    tmpVal = m_value.ToString();
                    tmpVal = tmpVal.Replace("\r", ""); //Remove carr. return
                    tmpVal = tmpVal.Replace("\n", ""); //Remove new line
                    success = this.ParseAllParameters(a_table, ref tmpVal);
                    break;
                case "read_firmware_versions":
                    tmpVal = m_value.ToString();
                    tmpVal = tmpVal.Replace("\r", ""); //Remove carr. return
                    tmpVal = tmpVal.Replace("\n", ""); //Remove new line
                    success = this.ParseFirmwareParameters(a_table, ref tmpVal);
                    break;
                case "read_current_ip_config":
                    tmpVal = m_value.ToString();
                    success = this.ParseCurrentIpConfigParameters(a_table, ref tmpVal);
                    break;
            }
            return success;
        }

        /// <summary>
        /// Checks if modem is GALRERA Type
        /// </summary>
        public bool IsGALRERAModem()
        {
            // A plain substring test on the stored reply; VALUE must be non-null.
            return m_value.ToString().Contains("GALRERA");
        }

        public string GetParameterValue()
        {
            string strRet;
            // A reply that is exactly ERROR is passed through as ERROR for every tag.
            if (m_value.ToString() == "ERROR")
            {
                strRet = "ERROR";
            }
            else
            {
                string tmpVal;
                switch (this.m_commandTag)
                {
                    case "read_gprs_user":
                    case "read_gprs_pass":
                    case "read_gprs_apn":
                    case "read_gprs_enabled":
                    case "read_gprs_auto":
                    case "read_sms_masterNumer":
                    case "read_sms_maxSmsPer24h":
                    case "read_sms_last24h":
                    case "read_log_interval":
                    case "read_http_proxy":
                    case "read_http_proxyPort":
                    case "read_network_band":

                        // Returns the text between the first two double quotes after line breaks
                        // are removed. For example +X: "abc"OK gives abc. A reply with no closing
                        // quote makes Substring throw.
                        tmpVal = m_value.ToString();
                        tmpVal = tmpVal.Replace("\r", ""); //Remove carr. return
                        tmpVal = tmpVal.Replace("\n", ""); //Remove new line
                        int idxStart = tmpVal.IndexOf("\"");
                        int idxEnd = tmpVal.IndexOf("\"", idxStart + 1);
                        strRet = tmpVal.Substring(idxStart + 1, idxEnd - idxStart - 1);
                        break;

                    case "read_time":
                        tmpVal = m_value.ToString();
                        // Strips the +CCLK: " prefix and the "OK tail, so the result is the bare
                        // clock text between them.
                        tmpVal = tmpVal.Replace("+CCLK: \"", "");
                        tmpVal = tmpVal.Replace("\"OK", ""); // Remove trailing quote.
                        strRet = tmpVal;
                        break;
                    case "read_type_GALRERA":
                        //Remove new lines.
                        //Using RegEx to locate second value from, for eg 
                        //+VSTAT: "GPRS Connected","1","S2",30
                        tmpVal = m_value.ToString();
                        tmpVal = tmpVal.Replace("\r", ""); //Remove carr. return
                        tmpVal = tmpVal.Replace("\n", ""); //Remove new line
                        // The greedy leading .* makes this take the last ,"0", or ,"1", field that
                        // is followed by text ending in OK or ERROR. In the example above it
                        // yields "1". When there is no match, null is returned.
                        Regex rx = new Regex(@"^.*,""([0|1]{1})"",.*(OK|ERROR){1}$");
                        Match m = rx.Match(tmpVal);
                        if (m.Success)
                        {
                            strRet = m.Groups[1].Value;
                        }
                        else
                        {
                            strRet = null;
                        }
                        break;
                    case "read_vebus_bmv_diagnostic_info":
                        tmpVal = m_value.ToString();
                        // Removes the reply wrapper, then puts each labelled section on its own
                        // line. Battery and the BMV-not-connected notice get a blank line before
                        // them.
                        tmpVal = tmpVal.Replace("+VSMS: \"", "");
                        tmpVal = tmpVal.Replace("\"OK", ""); // Remove trailing quote.
                        tmpVal = tmpVal.Replace("Alarms:", "\r\nAlarms:");
                        tmpVal = tmpVal.Replace("Warnings:", "\r\nWarnings:");
                        tmpVal = tmpVal.Replace("DC:", "\r\nDC:");
                        tmpVal = tmpVal.Replace("AC in:", "\r\nAC in:");
                        tmpVal = tmpVal.Replace("AC out:", "\r\nAC out:");
                        tmpVal = tmpVal.Replace("Battery:", "\r\n\r\nBattery:");
                        tmpVal = tmpVal.Replace("Level:", "\r\nLevel:");
                        tmpVal = tmpVal.Replace("TTG:", "\r\nTTG:");
                        tmpVal = tmpVal.Replace("BMV not connected", "\r\n\r\nBMV not connected"); strRet = tmpVal;
                        break;
                    case "read_gprs_diagnostic_info":
                        tmpVal = m_value.ToString();
                        // Same wrapper removal as above, with a line break before each GPRS field
                        // label.
                        tmpVal = tmpVal.Replace("+VSMS: \"", "");
                        tmpVal = tmpVal.Replace("\"OK", ""); // Remove trailing quote.
                        tmpVal = tmpVal.Replace("pass:", "\r\npass:");
                        tmpVal = tmpVal.Replace("apn:", "\r\napn:");
                        tmpVal = tmpVal.Replace("state:", "\r\nstate:");
                        tmpVal = tmpVal.Replace("ip:", "\r\nip:");
                        tmpVal = tmpVal.Replace("ns1:", "\r\nns1:");
                        tmpVal = tmpVal.Replace("ns2:", "\r\nns2:");
                        strRet = tmpVal;
                        break;
                    case "read_gsm_diagnostic_info":
                        // These three diagnostics are returned unchanged.
                        tmpVal = m_value.ToString();
                        strRet = tmpVal;
                        break;
                    case "read_diagnostic_info":
                        tmpVal = m_value.ToString();
                        strRet = tmpVal;
                        break;
                    case "read_flash_log":
                        tmpVal = m_value.ToString();
                        strRet = tmpVal;
                        break;
                    default:
                        // Tags not listed here return an empty string rather than null.
                        strRet = "";
                        break;
                }
            }
            return strRet;
        }
    }
}
