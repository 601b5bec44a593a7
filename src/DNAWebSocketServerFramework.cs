/*
 * Runs a minimal single-client WebSocket server directly on a TCP socket. It listens on the
 * loopback address, accepts one connection and then polls that stream forever. A read that starts
 * with GET is treated as the opening handshake and is answered with a 101 upgrade carrying the
 * computed accept key. Any other read is parsed as one client frame, which is unmasked and decoded
 * as UTF-8 text.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr
{
    class DNAWebSocketServerFramework
    {
        public static void Main2()
        {
            string ip = "127.0.0.1";
            int port = 80;
            var server = new TcpListener(IPAddress.Parse(ip), port);
            server.Start();
            Console.WriteLine("Server has started on {0}:{1}, Waiting for a connection...", ip, port);
            // Blocks until a client connects; the listener is never asked to accept again, so only
            // this one client is served.
            TcpClient client = server.AcceptTcpClient();
            Console.WriteLine("A client connected.");

            NetworkStream stream = client.GetStream();

            while (true)
            {
                if (!stream.DataAvailable)
                    continue;

                // Spins until at least three bytes are buffered, so both frame header bytes exist
                // before they are indexed.
                while (client.Available < 3)
                {
                }

                // The buffer is sized to what is buffered right now, so each read is handled as
                // one whole handshake or one whole frame.
                byte[] bytes = new byte[client.Available];

                stream.Read(bytes, 0, bytes.Length);

                // translate bytes of request to string
                string l_data = Encoding.UTF8.GetString(bytes);

                // The opening request is plain HTTP starting with GET, while a frame starts with
                // binary header bits, so this prefix test separates the two.
                if (Regex.IsMatch(l_data, "^GET", RegexOptions.IgnoreCase))
                {
                    const string eol = "\r\n"; // HTTP/1.1 defines the sequence CR LF as the end-of-line marker

                    // The capture runs to the end of the line, and `.` also matches the CR before
                    // LF, so Trim strips that trailing CR from the key.
                    string swk = Regex.Match(l_data, "Sec-WebSocket-Key: (.*)").Groups[1].Value.Trim();
                    string swka = swk + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
                    byte[] swkaSha1 = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(swka));
                    string swkaSha1Base64 = Convert.ToBase64String(swkaSha1);

                    // HTTP/1.1 defines the sequence CR LF as the end-of-line marker
                    var l_response = Encoding.UTF8.GetBytes("HTTP/1.1 101 Switching Protocols" + eol
                        + "Connection: Upgrade" + eol
                        + "Upgrade: websocket" + eol
                        + "Sec-WebSocket-Accept: " + swkaSha1Base64 + eol
                        + eol);

                    stream.Write(l_response, 0, l_response.Length);
                }
                else
                {
                    bool fin = (bytes[0] & 0b10000000) != 0,
                        mask = (bytes[1] & 0b10000000) != 0; // must be true, "All messages from the client to the server have this bit set"

                    // Subtracting 128 removes the mask bit that client frames carry; for example,
                    // byte 0x85 (133) gives length 5. A value of 126 means a 16-bit length
                    // follows, and 127 means a 64-bit length follows.
                    int opcode = bytes[0] & 0b00001111, // expecting 1 - text message
                        msgLen = bytes[1] - 128, // & 0111 1111
                        offset = 2;

                    if (msgLen == 126)
                    {
                        if (bytes.Length < 4)
                        {
                            Console.WriteLine("frame shorter than its extended length header");
                            continue;
                        }
                        // The two bytes are swapped so that BitConverter on a little-endian
                        // machine reads them in network order; for example, bytes[2]=0x01 and
                        // bytes[3]=0x00 give 256.
                        msgLen = BitConverter.ToUInt16(new byte[] { bytes[3], bytes[2] }, 0);
                        offset = 4;
                    }
                    else if (msgLen == 127)
                    {
                        Console.WriteLine(" msglen == 127, needs qword for msglen.");
                    }

                    if (msgLen == 0)
                        Console.WriteLine("msglen is 0");
                    else if (mask && (long)offset + 4 + msgLen > bytes.Length)
                        Console.WriteLine("frame shorter than msglen");
                    else if (mask)
                    {
                        byte[] decoded = new byte[msgLen];
                        // The four masking-key bytes follow the length field; payload byte i is
                        // XORed with key byte i % 4.
                        byte[] masks = new byte[4] { bytes[offset], bytes[offset + 1], bytes[offset + 2], bytes[offset + 3] };
                        offset += 4;

                        for (int i = 0; i < msgLen; ++i)
                            decoded[i] = (byte)(bytes[offset + i] ^ masks[i % 4]);

                        string text = Encoding.UTF8.GetString(decoded);
                    }
                    else
                        Console.WriteLine("problem... mask bit not set");
                }
            }
        }
    }
}
