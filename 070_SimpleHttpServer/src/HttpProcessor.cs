/*
 * Serves one accepted TCP connection. process wraps the socket in buffered streams, and
 * parseRequest reads the request line byte by byte. A GET is then handed to the owning HttpServer,
 * which answers through writeSuccess or writeFailure on the same outputStream. Any exception while
 * parsing or handling becomes a writeerror response. Every response is a 200 status with a JSONP
 * body wrapped in jsonpcallback(...), so success and failure differ only in the status field
 * inside the body; the connection is flushed and closed after one request.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SimpleHttpServer
{
    public class HttpProcessor
    {
        public TcpClient socket;
        public HttpServer srv;

        private Stream inputStream;
        public StreamWriter outputStream;

        /// <summary>
        /// Set by parseRequest. http_method is upper-cased, while http_url keeps the raw path and
        /// query, e.g. /?optype=read&amp;..., for the handler to split.
        /// </summary>
        public String http_method;
        public String http_url;
        public String http_protocol_versionstring;
        public Hashtable httpHeaders = new Hashtable();


        private static int MAX_POST_SIZE = 10 * 1024 * 1024;
        private const int BUF_SIZE = 4096;

        public HttpProcessor(TcpClient s, HttpServer srv)
        {
            this.socket = s;
            this.srv = srv;
        }


        /// <summary>
        /// Reads up to the next LF, dropping every CR wherever it appears, and returns the line
        /// without its terminator. Each byte becomes one char, so multi-byte characters are not
        /// decoded. Reaching end of stream before an LF throws IOException.
        /// </summary>
        private string streamReadLine(Stream inputStream)
        {
            int next_char;
            string data = "";
            while (true)
            {
                next_char = inputStream.ReadByte();
                if (next_char == '\n') { break; }
                if (next_char == '\r') { continue; }
                if (next_char == -1) { throw new IOException("connection closed before end of line"); };
                data += Convert.ToChar(next_char);
            }
            return data;
        }
        public void process()
        {
            // we can't use a StreamReader for input, because it buffers up extra data on us inside it's
            // "processed" view of the world, and we want the data raw after the headers
            inputStream = new BufferedStream(socket.GetStream());

            // we probably shouldn't be using a streamwriter for all output from handlers either
            outputStream = new StreamWriter(new BufferedStream(socket.GetStream()));
            // Only GET is dispatched. Any other method writes nothing, so the client sees the
            // connection close with an empty response.
            try
            {
                parseRequest();
                if (http_method.Equals("GET"))
                {
                    handleGETRequest();
                }
            }
            catch (Exception e)
            {
                writeerror(e.ToString());
            }
            // The flush has to come before socket.Close, otherwise the response still held in the
            // writer and its BufferedStream is never sent.
            outputStream.Flush();
            inputStream = null;
            outputStream = null;
            socket.Close();
        }

        /// <summary>
        /// Expects exactly three space-separated tokens, e.g. "GET /?optype=read HTTP/1.1". An
        /// empty line or a URL containing a raw space gives another count and throws, which process
        /// turns into a writeerror response.
        /// </summary>
        public void parseRequest()
        {
            String request = streamReadLine(inputStream);
            string[] tokens = request.Split(' ');
            if (tokens.Length != 3)
            {
                throw new Exception("invalid http request line");
            }
            http_method = tokens[0].ToUpper();
            http_url = tokens[1];
            http_protocol_versionstring = tokens[2];
        }


        public void handleGETRequest()
        {
            srv.handleGETRequest(this);
        }

        /// <summary>
        /// WriteLine(Environment.NewLine) emits two line breaks: the first ends the header block,
        /// the second is an extra blank line at the top of the body. For cardcode A1 the body is
        /// jsonpcallback({status:200,responseText:0,reponseCardCode:"A1"}).
        /// </summary>
        public void writeSuccess(string cardcode)
        {
            outputStream.WriteLine("HTTP/1.1 200 OK");
            outputStream.WriteLine("Content-Type: application/json");

            string result_json = string.Format("status:200,responseText:0,reponseCardCode:\"" + cardcode + "\"");

            result_json = "{" + result_json + "}";
            result_json = string.Format("{0}({1})", "jsonpcallback", result_json);
            outputStream.WriteLine(Environment.NewLine);
            outputStream.WriteLine(result_json);
            outputStream.WriteLine("");
        }

        /// <summary>
        /// returnValue becomes responseText, so step code 4 gives
        /// jsonpcallback({status:999,responseText:4}).
        /// </summary>
        public void writeFailure(int returnValue)
        {
            outputStream.WriteLine("HTTP/1.1 200 OK");
            outputStream.WriteLine("Content-Type: application/json");

            string result_json = string.Format("status:999,responseText:" + returnValue);

            result_json = "{" + result_json + "}";
            result_json = string.Format("{0}({1})", "jsonpcallback", result_json);
            outputStream.WriteLine(Environment.NewLine);
            outputStream.WriteLine(result_json);
            outputStream.WriteLine("");
        }

        /// <summary>
        /// err is inserted unquoted. Since process passes e.ToString(), the body carries the
        /// exception type, message and stack trace across several lines.
        /// </summary>
        public void writeerror(string err)
        {
            outputStream.WriteLine("HTTP/1.1 200 OK");
            outputStream.WriteLine("Content-Type: application/json");
            string result_json = string.Format("status:999,responseText:{0}", err);
            result_json = "{" + result_json + "}";
            result_json = string.Format("{0}({1})", "jsonpcallback", result_json);
            outputStream.WriteLine(Environment.NewLine);
            outputStream.WriteLine(result_json);
            outputStream.WriteLine("");
        }
    }
}
