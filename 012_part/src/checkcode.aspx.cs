/*
 * Serves a login helper resource. With loginqrcode=1 it returns the URL of a QR code image;
 * otherwise it returns a GIF of a random check code. For the check code, GenerateCheckCode saves
 * the code in Session["CheckCode"] before CreateCheckCodeImage draws it. For the QR code, the
 * encoded link is built from the _ui cookie, the referrer host and the page directory. The image
 * is generated once per distinct link and then reused through a file on disk and the page cache.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;
public partial class CheckCode : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // Only the exact value "1" selects the QR path; a missing or different value falls through
        // to the check-code image.
        if (Request.QueryString["loginqrcode"] == "1")
        {
            CreateQRCode(sender, e);
            return;
        }
        else
        {
            CreateCheckCodeImage(GenerateCheckCode());
        }
    }

    private string GenerateCheckCode()
    {
        int iNumber;
        char chCode;
        string strCheckCode = String.Empty;

        using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[4];

            for (int i = 0; i < 5; i++)
            {
                random.GetBytes(buffer);
                // Masking with int.MaxValue clears the sign bit, so the remainders below are never
                // negative.
                iNumber = BitConverter.ToInt32(buffer, 0) & int.MaxValue;

                // Parity chooses digit or letter: 1234 is even and gives '4'; 1235 is odd and
                // gives 1235 % 26 = 13, which is 'N'.
                if (iNumber % 2 == 0)
                {
                    chCode = (char)('0' + (char)(iNumber % 10));
                }
                else
                {
                    chCode = (char)('A' + (char)(iNumber % 26));
                }

                strCheckCode += chCode.ToString();
            }
        }

        // The code is saved before drawing so a later request can compare it against user input;
        // each call replaces the previous code.
        Session["CheckCode"] = strCheckCode;
        return strCheckCode;
    }

    private void CreateCheckCodeImage(string checkCode)
    {
        // A null or whitespace-only code returns without writing any response body.
        if (checkCode == null || checkCode.Trim() == String.Empty)
            return;
            
        // Width allows 12.5 pixels per character, rounded up: five characters give 62.5, so 63 by
        // 22 pixels.
        Bitmap image = new Bitmap((int)Math.Ceiling((checkCode.Length * 12.5)), 22);
        Graphics g = Graphics.FromImage(image);
        
        try
        {
            //生成随机生成器
            Random random = new Random();

            //清空图片背景色
            g.Clear(Color.White);

            //画图片的背景噪音线
            for (int i = 0; i < 25; i++)
            {
                int x1 = random.Next(image.Width);
                int x2 = random.Next(image.Width);
                int y1 = random.Next(image.Height);
                int y2 = random.Next(image.Height);

                // Noise lines are drawn before the text, so the characters appear on top of them.
                g.DrawLine(new Pen(Color.GreenYellow), x1, y1, x2, y2);
            }

            Font font = new Font("Verdana", 12, (FontStyle.Bold | FontStyle.Italic));
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height), Color.Blue, Color.DarkRed, 1.2f, true);
            g.DrawString(checkCode, font, brush, 2, 2);

            // Random pixels are set after the text, so they also fall across the characters.
            for (int i = 0; i < 80; i++)
            {
                int x = random.Next(image.Width);
                int y = random.Next(image.Height);
                image.SetPixel(x, y, Color.FromArgb(random.Next()));
            }

            //画图片的边框线
            g.DrawRectangle(new Pen(Color.Red), 0, 0, image.Width - 1, image.Height - 1);

            MemoryStream stream = new System.IO.MemoryStream();
            // The image is encoded into memory first, and only then is the response cleared and
            // the bytes written.
            image.Save(stream, ImageFormat.Gif);

            Response.ClearContent();
            Response.ContentType = "image/Gif";
            Response.BinaryWrite(stream.ToArray());
        }
        finally
        {
            // The finally block disposes the graphics and bitmap even if drawing or saving throws.
            g.Dispose();

            image.Dispose();
        }
    }

    protected void CreateQRCode(object sender, EventArgs e)
    {
        string sender_ui = "";
        string sender_last_ac = "";

        string sender_host = "";
        string sender_path = "";

        string ui = "";
        if (Request.Cookies["_ui"] != null)
        {
            ui = Server.UrlDecode(Request.Cookies["_ui"].Value);

            // The cookie value is split on '|': field 2 supplies the user value, and field 1 is
            // cut to the text between its first character and the first ']', so "[42]x" gives
            // "42".
            sender_ui = ui.Split('|')[2];

            sender_last_ac = ui.Split('|')[1];

            sender_last_ac = sender_last_ac.Substring(1, sender_last_ac.IndexOf("]") - 1);
        }

        sender_host = Request.UrlReferrer != null ? Request.UrlReferrer.Host : string.Empty;
        sender_path = this.Page.TemplateSourceDirectory;
        // A leading slash is dropped, so "/app" becomes "app".
        if (sender_path.StartsWith("/"))
        {
            sender_path = sender_path.Substring(1);
        }

        string content = "http://mobile.lanmeria.example/tp1160.htm#u={0}&a={1}&an={2}&d={3}&vd={4}";
        content = string.Format(content, sender_ui, "", "", sender_host, sender_path);
        // Concatenating with "" turns a missing cache entry into an empty string, which forces the
        // rebuild branch.
        string rtn = "" + this.Page.Cache[content];
        if (string.IsNullOrEmpty(rtn) || !System.IO.File.Exists(rtn))
        {
            // An MD5 hex of the link names the file, so the same link always maps to the same PNG,
            // and that PNG is created only when absent.
            string file = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(content, "md5");
            file = "~/UserFiles/" + file + ".png";
            rtn = Server.MapPath(file);
            if (!System.IO.File.Exists(rtn))
            {
                QRCodeHelper.CreateQRCodeFile(content, rtn);
            }
            file = this.Page.ResolveUrl(file);
            rtn = file;
            // The cache stores the client-resolved URL, not the physical path.
            this.Page.Cache[content] = file;
        }

        string callback = Request.QueryString["callback"] ?? "";
        string contentType;
        if (string.IsNullOrEmpty(callback))
        {
            callback = "" + rtn;
            contentType = "text/plain";
        }
        else
        {
            // With callback=cb the body is cb("/UserFiles/x.png"); and any quotes in the URL are
            // doubled; without a callback the plain URL is sent.
            callback = callback + "(\"" + rtn.Replace("\"", "\"\"") + "\");";
            contentType = "application/javascript";
        }
        Response.Clear();
        Response.ContentType = contentType;
        Response.AddHeader("X-Content-Type-Options", "nosniff");
        Response.Write(callback);
        Response.End();
    }
}
