/*
 * Serves GET requests that read a code from a contactless card, or write one to it, through a
 * native reader library. handleGETRequest parses the query from the URL and calls readcard or
 * writecard. Both paths follow the same steps: open a reader with init, select the card with
 * LoadCard, load a key into every sector with LoadKey, authenticate sector 13 with CheckKey, and
 * then move data through blocks 52 to 55. A failure at any step becomes a numbered code that
 * handleGETRequest returns with writeFailure. Both paths close the reader with rf_exit however
 * they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace SimpleHttpServer
{
    using System.Runtime.InteropServices;
    using System.Text;

    public class MyHttpServer : HttpServer
    {
        /// <summary>
        /// Native entry points, called with the stdcall convention. In the code below, rf_init
        /// returns a device handle that is positive on success. The other calls return 0 on success
        /// and a nonzero status on failure. Read and Write add these statuses together and treat
        /// any nonzero sum as a failure.
        /// </summary>
        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int rf_encrypt(string key, string content, int length, string value);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int rf_init(short port, int baud);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_exit(int icdev);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_beep(int icdev, int msec);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_get_status(int icdev, byte[] state);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_load_key(int icdev, int mode, int secnr, byte[] keybuff);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_load_key_hex(int icdev, int mode, int secnr, byte[] keybuff);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short a_hex(byte[] asc, byte[] hex, int len);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short hex_a(byte[] hex, byte[] asc, int len);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_reset(int icdev, int msec);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_request(int icdev, int mode, out ushort tagtype);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_anticoll(int icdev, int bcnt, out uint snr);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_select(int icdev, uint snr, out byte size);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_card(int icdev, int mode, byte[] snr);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_authentication(int icdev, int mode, int secnr);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_authentication_2(int icdev, int mode, int keynr, int blocknr);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_read(int icdev, int blocknr, byte[] databuff);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_read_hex(int icdev, int blocknr, byte[] databuff);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_write_hex(int icdev, int blocknr, byte[] databuff);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_write(int icdev, int blocknr, byte[] databuff);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_halt(int icdev);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_changeb3(int icdev, int sector, byte[] keya, int B0, int B1, int B2, int B3, int Bk, byte[] keyb);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_pro_rst(int icdev, byte[] _Data);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_pro_trn(int icdev, byte[] problock, byte[] recv);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_ctl_mode(int icdev, byte mode);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_CtlBackLight(int icdev, byte cOpenFlag);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_LcdClrScrn(int icdev, byte cLine);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_DispMainMenu(int icdev);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_DispLcd(int icdev, byte line, byte type);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_DispInfo(int icdev, byte line, byte offset, byte[] data);

        [DllImport("mwrf32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern short rf_disp8(int icdev, int disp_len, byte[] disp_str);

        public MyHttpServer(int port)
            : base(port)
        {
        }

        /// <summary>
        /// Expects the query as four '&amp;'-separated pairs in a fixed order: operation, card
        /// code, password and card type. The names are ignored. Only the text after each pair's
        /// first '=', up to any second '=', is used. For example, a URL ending
        /// '?op=write&amp;code=AB12&amp;pwd=123456&amp;type=001' gives optype 'write', cardcode
        /// 'AB12', password '123456' and cardType '001'.
        /// </summary>
        public override void handleGETRequest(HttpProcessor p)
        {
            // A URL with fewer than four pairs, or a pair without '=', throws
            // IndexOutOfRangeException. The catch below swallows it, so neither writeSuccess nor
            // writeFailure is called.
            try
            {
                string parm = p.http_url;

                String[] array = parm.Split('&');

                // array[0] may carry the path in front of the first name. That does no harm,
                // because only the part after '=' is kept.
                string optype = array[0].Split('=')[1];

                string cardType = array[3].Split('=')[1];


                // Only card type 001 is handled. Any other type is answered with failure code 99
                // before any reader call.
                if (cardType != "001")  //not defined
                {
                    p.writeFailure(99);
                    return;
                }

                // An operation other than read or write falls through both branches and no reply
                // is written.
                if (optype == "read")
                {
                    string password = array[2].Split('=')[1];

                    string cardcode = string.Empty;

                    // readcard returns 0 and fills cardcode on success. Any other value is the
                    // number of the step that failed, and it goes to writeFailure.
                    int bret = readcard(password, ref cardcode);
                    if (bret == 0)
                    {
                        p.writeSuccess(cardcode);
                        return;
                    }

                    //failure
                    p.writeFailure(bret);
                }

                //write card
                else if (optype == "write")
                {
                    // The success reply echoes the code taken from the URL, not one read back from
                    // the card.
                    string cardcode = array[1].Split('=')[1];

                    // writecard parses the whole URL again instead of taking the values parsed
                    // here.
                    int bret = writecard(p.http_url);
                    if (bret == 0)
                    {
                        p.writeSuccess(cardcode);
                        return;
                    }

                    //failure
                    p.writeFailure(bret);
                }
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Runs the read sequence. It returns 0 on success, or the step that failed: 1 no reader
        /// handle, 2 no card, 3 key load, 4 authentication of sector 13, 5 block read. Each failure
        /// sets returnvalue and then throws. The catch only stops the sequence, and the finally
        /// closes the handle with rf_exit, even when init returned a non-positive value.
        /// </summary>
        private int readcard(string password, ref string cardcode)
        {
            StringBuilder sbError = new StringBuilder();

            byte[] b = new byte[50];

            int icdev = 0;
            bool tag = false;

            //return value
            int returnvalue = 0;

            try
            {
                icdev = init(sbError);
                if (icdev <= 0)
                {
                    returnvalue = 1;
                    throw new Exception();
                }

                tag = LoadCard(icdev, sbError, b);
                if (tag == false)
                {
                    returnvalue = 2;
                    throw new Exception();
                }

                // The password becomes key bytes through the system default encoding, the same
                // conversion mainProcessor and Wtrite_hex use. The same password therefore gives
                // the same bytes on every path.
                byte[] pwd = System.Text.Encoding.Default.GetBytes(password);
                tag = LoadKey(icdev, sbError, pwd);
                if (tag == false)
                {
                    returnvalue = 3;
                    throw new Exception();
                }

                tag = CheckKey(icdev, sbError, 13);
                if (tag == false)
                {
                    returnvalue = 4;
                    throw new Exception();
                }

                // Reads blocks 52 to 54. cardcode arrives empty, so afterwards it holds only the
                // text from these blocks.
                tag = Read(icdev, sbError, 52, ref cardcode);
                if (tag == false)
                {
                    returnvalue = 5;
                    throw new Exception();
                }

                // The beep is reached only when every step succeeded, because any failure has
                // already thrown.
                if (tag == true)
                {
                    rf_beep(icdev, 20);
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                rf_exit(icdev);
            }

            return returnvalue;
        }



        /// <summary>
        /// Takes the card code from the second pair and the password from the third, in the same
        /// order handleGETRequest uses, and returns mainProcessor's step code.
        /// </summary>
        private int writecard(string parm)
        {
            int returnvalue = 0;

            string[] array = parm.Split('&');

            string cardcode = array[1].Split('=')[1];
            string password = array[2].Split('=')[1];

            returnvalue = mainProcessor(password, cardcode);

            return returnvalue;
        }


        /// <summary>
        /// Returns 0 or a step code as readcard does, plus code 6 for a failed write of block 55.
        /// The nested try blocks fix the closing order: the inner finally halts the card with
        /// rf_halt, then the outer finally releases the reader with rf_exit. The inner catch
        /// rethrows so the outer one ends the sequence. returnvalue is set before each throw, so
        /// the step code still reaches the caller.
        /// </summary>
        private int mainProcessor(string password, string cardcode)
        {
            StringBuilder sbError = new StringBuilder();

            byte[] b = new byte[50];

            int icdev = 0;
            bool tag = false;

            //return value
            int returnvalue = 0;

            try
            {
                icdev = init(sbError);
                if (icdev <= 0)
                {
                    returnvalue = 1;
                    throw new Exception();
                }

                tag = LoadCard(icdev, sbError, b);
                if (tag == false)
                {
                    returnvalue = 2;
                    throw new Exception();
                }

                try
                {
                    // First tries a key of six 0xff bytes. If sector 13 rejects it, the card is
                    // selected again with LoadCard, and the key built from the request's password
                    // is loaded and tried. Authentication passes if either key works. Only a
                    // failure with the password key returns 4.
                    byte[] keyA = new byte[6] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
                    // LoadKey returns true whatever each sector's status is, so a wrong key only
                    // shows up at CheckKey.
                    tag = LoadKey(icdev, sbError, keyA);
                    if (tag == false)
                    {
                        returnvalue = 3;
                        throw new Exception();
                    }

                    tag = CheckKey(icdev, sbError, 13);
                    if (tag == false)
                    {
                        tag = LoadCard(icdev, sbError, b);
                        if (tag == false)
                        {
                            returnvalue = 2;
                            throw new Exception();
                        }

                        byte[] pwd = System.Text.Encoding.Default.GetBytes(password);
                        tag = LoadKey(icdev, sbError, pwd);
                        if (tag == false)
                        {
                            returnvalue = 3;
                            throw new Exception();
                        }

                        tag = CheckKey(icdev, sbError, 13);
                        if (tag == false)
                        {
                            returnvalue = 4;
                            throw new Exception();
                        }
                    }

                    // The card code is written to blocks 52 onward before block 55, so a failure
                    // here leaves block 55 as it was.
                    tag = Write(icdev, sbError, 52, cardcode);
                    if (tag == false)
                    {
                        returnvalue = 5;
                        throw new Exception();
                    }

                    // Block 55 receives the password bytes, then a fixed 4-byte sequence, then the
                    // password bytes again.
                    tag = Wtrite_hex(icdev, 55, password, sbError);
                    if (tag == false)
                    {
                        returnvalue = 6;
                        throw new Exception();
                    }

                    if (tag == true)
                    {
                        rf_beep(icdev, 20);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    rf_halt(icdev);
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                rf_exit(icdev);
            }
            return returnvalue;
        }


        /// <summary>
        /// Tries port numbers 0 through 8 at 115200 baud and returns the first positive handle,
        /// adding a message naming the port to sbError. Each failed handle is passed to rf_exit
        /// before the next port is tried. If all nine fail, the last non-positive result is
        /// returned with a connection failure message, and callers turn any value at or below 0
        /// into code 1.
        /// </summary>
        public static int init(StringBuilder sbError)
        {
            int icdev = 0;
            for (short i = 0; i <= 8; i++)
            {
                icdev = rf_init(i, 115200);
                if (icdev > 0)
                {
                    sbError.Append("端口加载成功，COM：" + i.ToString() + ";波特率：115200");
                    return icdev;
                }

                rf_exit(icdev);
            }

            if (icdev <= 0)
                sbError.Append("Com连接失败!");

            return icdev;
        }

        /// <summary>
        /// Selects a card with rf_card in mode 1, which fills snr. Returns false and adds a message
        /// on a nonzero status.
        /// </summary>
        public static bool LoadCard(int icdev, StringBuilder sbError, byte[] snr)
        {

            int status = rf_card(icdev, 1, snr);
            if (status != 0)
            {
                sbError.Append("寻卡失败!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the same key into sectors 0 to 15 in mode 0, the mode that CheckKey authenticates
        /// with. A failed sector adds its number to sbError but does not stop the loop. The method
        /// returns true in every case.
        /// </summary>
        public static bool LoadKey(int icdev, StringBuilder sbError, byte[] key)
        {
            int mode = 0;
            int secnr = 0;
            int status = 0;
            for (int i = 0; i < 16; i++)
            {
                status = rf_load_key(icdev, mode, secnr, key);
                if (status != 0)
                {
                    sbError.Append(secnr.ToString() + "扇区加载key失败!");
                }
                secnr += 1;
            }
            return true;
        }

        /// <summary>
        /// Authenticates the given sector with key mode 0. Returns false on a nonzero status.
        /// </summary>
        public static bool CheckKey(int icdev, StringBuilder sbError, int sector)
        {
            int mode = 0;
            int status = rf_authentication(icdev, mode, sector);
            if (status != 0)
            {
                sbError.Append("密码验证失败!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores code in up to three 16-byte blocks starting at the given block number, with 16
        /// characters per block. The first short chunk is padded with '\0' to 16 characters and
        /// ends the loop. Example: a 20-character code fills block 52 with characters 0 to 15, and
        /// block 53 with characters 16 to 19 plus 12 NULs. A 16-character code still writes block
        /// 53 as 16 NULs, because the empty remainder takes the else branch. Characters past the
        /// 48th are not written.
        /// </summary>
        public static bool Write(int icdev, StringBuilder sbError, int sector, string code)
        {
            string strCode = string.Empty;
            byte[] _desDatabuff = new byte[16];

            int status = 0;

            try
            {
                for (int i = 0; i < 3; i++)
                {
                    if (16 * (i + 1) <= code.Length)
                    {
                        strCode = code.Substring(i * 16, 16);
                        _desDatabuff = System.Text.Encoding.Default.GetBytes(strCode);
                        status += rf_write(icdev, sector + i, _desDatabuff);
                    }
                    else
                    {
                        strCode = code.Substring(i * 16, code.Length - i * 16).PadRight(16, '\0');
                        _desDatabuff = System.Text.Encoding.Default.GetBytes(strCode);
                        status += rf_write(icdev, sector + i, _desDatabuff);
                        break;
                    }
                }

                // Statuses from all written blocks are summed, so one failing block makes the
                // whole write return false.
                if (status != 0)
                {
                    sbError.Append("写卡失败!");
                    sbError.Append("失败原因" + status.ToString() + "!");
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads three 16-byte blocks from the given block number, decodes each with the default
        /// encoding and appends it to cardcode. It then keeps only the text before the first '\0',
        /// which drops the padding that Write adds. For example, a 20-character code written by
        /// Write comes back as those same 20 characters. If the summed status is nonzero, cardcode
        /// is cleared and the method returns false.
        /// </summary>
        public static bool Read(int icdev, StringBuilder sbError, int sector, ref string cardcode)
        {
            int status = 0;
            try
            {
                for (int i = sector; i < sector + 3; i++)
                {
                    byte[] datebuff = new byte[16];
                    status += rf_read(icdev, i, datebuff);

                    cardcode += System.Text.Encoding.Default.GetString(datebuff);
                }

                cardcode = cardcode.Split('\0')[0];

                if (status != 0)
                {
                    sbError.Append("读卡失败!");
                    sbError.Append("失败原因" + status.ToString() + "!");

                    cardcode = string.Empty;
                    throw new Exception();
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the block as key, then pre, then key again, using byteAdd, and writes it with one
        /// rf_write call. The written length is twice the key length plus 4, so a 6-byte password
        /// gives 6 + 4 + 6 = 16 bytes.
        /// </summary>
        public static bool Wtrite_hex(int icdev, int sector, string strkey, StringBuilder sbError)
        {
            byte[] key = System.Text.Encoding.Default.GetBytes(strkey);
            byte[] pre = new byte[4] { 0xff, 0x7, 0x80, 0x69 };
            byte[] desDatabuff = new byte[32];

            desDatabuff = byteAdd(key, pre);
            desDatabuff = byteAdd(desDatabuff, key);
            int status = rf_write(icdev, sector, desDatabuff);

            if (status != 0)
            {
                sbError.Append("写密码失败!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a new array holding pre followed by data, and neither input is changed. For
        /// example, 6 and 4 input bytes give a 10-byte result with data starting at index 6.
        /// </summary>
        public static byte[] byteAdd(byte[] pre, byte[] data)
        {
            byte[] fullArray = new byte[pre.Length + data.Length];

            Array.Copy(pre, 0, fullArray, 0, pre.Length);
            Array.Copy(data, 0, fullArray, pre.Length, data.Length);

            return fullArray;
        }

        /// <summary>
        /// Logs the URL and reads the request body to its end. No reader call is made for POST.
        /// </summary>
        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            try
            {
                Console.WriteLine("POST request: {0}", p.http_url);
                String data = inputData.ReadToEnd();
            }
            catch (Exception e)
            {
            }
        }
    }
}
