// Stand-in for a LAN instrument (a detector or a modular unit with slot devices behind an XPort
// network module), for the discovery code of part 003 (Torretia.LanBrowseWindow). It answers, from
// its own settings (key=value arguments, see m_settings):
//   UDP xport (30718): the XPort query 00 00 00 F6 with the 30-byte reply 00 00 00 F7, image, info, MAC;
//   UDP port (10001):  IDENTIFY?, SIDENTIFY?:<slot>, ICONFIG?, ECONFIG?, CONFIG?;
//   TCP port (10001):  the detector commands STX <4-char id> ETX: 1215/1216 (open/close: ACK),
//                      1184 (detector type), 1180, 114E, 1177 (firmware) in the 20-byte frame
//                      STX, sensor id, command type, 2-char id, 10-char value, 4-char units, ETX,
//                      and 117A with the serial number in bytes 22..29.
// Slot devices: slot<N>=<category code>,<model>,<serial>,<version>,<bugfix>,<par1>,<par2>,<par3>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LanDevice
{
    /// <summary>
    /// Every answer comes from the settings fixed at start (defaults overridden by key=value
    /// arguments), not from hardware: identity, slot contents, detector type, cells, range and
    /// firmware never change while it runs. The open and close commands 1215 and 1216 only answer
    /// ACK and change no state, and readings such as 1180 and 114E repeat the same configured value
    /// on every request.
    /// </summary>
    public static class Program
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte ACK = 0x06;
        private const byte NACK = 0x15;

        private static Dictionary<string, string> m_settings = new Dictionary<string, string>
        {
            { "bind", "0.0.0.0" },
            { "port", "10001" },
            { "xport", "30718" },
            { "category", "2" },
            { "manufacturer", "Cymetra" },
            { "model", "DECADE" },
            { "serial", "10001234" },
            { "firmware", "441.01" },
            { "mac", "00-20-4A-10-20-30" },
            { "dettype", "5" },      // 1184: 5 ELITE, 6 LITE
            { "cells", "2" },        // 1180
            { "range", "4" },        // 114E
            { "config", "" },        // CONFIG? text
            { "extra", "" },         // fields appended to the IDENTIFY answer (pump mode, valve ports, ...)
        };

        public static int Main(string[] args)
        {
            foreach (string arg in args)
            {
                int pos = arg.IndexOf('=');
                if (pos <= 0)
                {
                    Console.Error.WriteLine("usage: LanDevice [key=value ...]; keys: " + string.Join(", ", m_settings.Keys) + ", slot1..slot6");
                    return 2;
                }
                m_settings[arg.Substring(0, pos)] = arg.Substring(pos + 1);
            }
            IPAddress bind = IPAddress.Parse(m_settings["bind"]);
            int port = int.Parse(m_settings["port"]);

            UdpClient identify = new UdpClient(new IPEndPoint(bind, port));
            UdpClient xport = new UdpClient(new IPEndPoint(bind, int.Parse(m_settings["xport"])));
            TcpListener tcp = new TcpListener(bind, port);
            tcp.Start();
            new Thread(() => ServeUdp(identify, AnswerQuery)) { IsBackground = true }.Start();
            new Thread(() => ServeUdp(xport, AnswerXPort)) { IsBackground = true }.Start();
            Console.WriteLine("LanDevice {0} {1} listening on {2}:{3}", m_settings["model"], m_settings["serial"], bind, port);
            while (true)
            {
                TcpClient client = tcp.AcceptTcpClient();
                new Thread(() => ServeTcp(client)) { IsBackground = true }.Start();
            }
        }

        private static void ServeUdp(UdpClient udp, Func<byte[], byte[]> answer)
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] query = udp.Receive(ref remote);
                byte[] reply = answer(query);
                Console.WriteLine("UDP {0} '{1}' -> {2} bytes", remote, Printable(query), reply == null ? 0 : reply.Length);
                if (reply != null)
                {
                    udp.Send(reply, reply.Length, remote);
                }
            }
        }

        private static byte[] AnswerXPort(byte[] query)
        {
            if (query.Length != 4 || query[0] != 0 || query[1] != 0 || query[2] != 0 || query[3] != 0xF6)
            {
                return null;
            }
            byte[] reply = new byte[30];
            reply[3] = 0xF7;
            byte[] image = Encoding.ASCII.GetBytes(m_settings["model"]);
            Array.Copy(image, 0, reply, 4, Math.Min(16, image.Length));
            byte[] mac = m_settings["mac"].Split('-', ':').Select(s => Convert.ToByte(s, 16)).ToArray();
            Array.Copy(mac, 0, reply, 24, 6);
            return reply;
        }

        private static byte[] AnswerQuery(byte[] query)
        {
            string text = Encoding.ASCII.GetString(query).Trim();
            string answer = null;
            if (text == "IDENTIFY?")
            {
                answer = "IDENTIFY:" + Identify() + "\r\n";
            }
            else if (text.StartsWith("SIDENTIFY?:"))
            {
                string[] slot = Slot(int.Parse(text.Substring(11)));
                if (slot != null)
                {
                    // code,manufacturer,model,serial,version,bugfix,part number,par1,par2,par3,
                    // then positions (par2) and ports (par1) as a valve's fields 10 and 11
                    answer = string.Format("SIDENTIFY:{0},{1},{2},{3},{4},{5},0,{6},{7},{8},{7},{6}\r\n",
                        slot[0], m_settings["manufacturer"], slot[1], slot[2], slot[3], slot[4], slot[5], slot[6], slot[7]);
                }
            }
            else if (text == "ICONFIG?" || text == "ECONFIG?")
            {
                // three slots with four fields each: ICONFIG category,par1,par2,par3; ECONFIG slot,serial,version,bugfix
                List<string> fields = new List<string>();
                for (int n = 1; n <= 3; n++)
                {
                    string[] slot = Slot(n) ?? new string[] { "0", "", "", "", "0", "0", "0", "0", "0" };
                    fields.AddRange(text == "ICONFIG?" ? new[] { slot[0], slot[5], slot[6], slot[7] } : new[] { n.ToString(), slot[2], slot[3], slot[4] });
                }
                answer = text.Substring(0, 7) + ":" + string.Join(",", fields);
            }
            else if (text == "CONFIG?")
            {
                answer = "CONFIG:" + m_settings["config"] + "\r\n";
            }
            return answer == null ? null : Encoding.ASCII.GetBytes(answer);
        }

        // category,manufacturer,model,serial, then the firmware: "441.01" as version,modification,
        // a dotted four-part version as one field; a modular ASM2.2L adds its six slot codes.
        private static string Identify()
        {
            string firmware = m_settings["firmware"];
            string[] parts = firmware.Split('.');
            string version = parts.Length >= 4 ? firmware : parts[0] + "," + (parts.Length > 1 ? parts[1] : "0");
            string identify = string.Join(",", m_settings["category"], m_settings["manufacturer"], m_settings["model"], m_settings["serial"], version);
            if (m_settings["model"] == "ASM2.2L")
            {
                for (int n = 1; n <= 6; n++)
                {
                    string[] slot = Slot(n);
                    identify += "," + (slot == null ? "0" : slot[0]);
                }
            }
            if (m_settings["extra"] != "")
            {
                identify += "," + m_settings["extra"];
            }
            return identify;
        }

        private static string[] Slot(int n)
        {
            string value;
            if (!m_settings.TryGetValue("slot" + n, out value))
            {
                return null;
            }
            string[] slot = value.Split(',');
            return slot.Length == 8 ? slot : null;
        }

        private static void ServeTcp(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                List<byte> frame = new List<byte>();
                try
                {
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b == STX)
                        {
                            frame.Clear();
                        }
                        else if (b == ETX)
                        {
                            string id = Encoding.ASCII.GetString(frame.ToArray());
                            byte[] reply = AnswerCommand(id);
                            Console.WriteLine("TCP {0} -> {1} bytes", id, reply.Length);
                            stream.Write(reply, 0, reply.Length);
                        }
                        else
                        {
                            frame.Add((byte)b);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] AnswerCommand(string id)
        {
            switch (id)
            {
                case "1215":
                case "1216":
                    return new byte[] { ACK };
                case "1184":
                    return Frame(id, m_settings["dettype"]);
                case "1180":
                    return Frame(id, m_settings["cells"]);
                case "114E":
                    return Frame(id, m_settings["range"]);
                case "1177":
                    return Frame(id, m_settings["firmware"]);
                case "117A":
                    // the 20-byte layout without its ETX, three spaces, the 8-char serial at bytes 22..29, ETX
                    byte[] head = Frame(id, "");
                    string serial = m_settings["serial"].PadLeft(8).Substring(0, 8);
                    return head.Take(19).Concat(Encoding.ASCII.GetBytes("   " + serial)).Concat(new[] { ETX }).ToArray();
                default:
                    return new byte[] { NACK };
            }
        }

        // STX, sensor id, command type, 2-char command id (the four chars of the command), value, units, ETX
        private static byte[] Frame(string id, string value)
        {
            string body = id.PadRight(4).Substring(0, 4) + value.PadRight(10).Substring(0, 10) + "    ";
            return new[] { STX }.Concat(Encoding.ASCII.GetBytes(body)).Concat(new[] { ETX }).ToArray();
        }

        private static string Printable(byte[] data)
        {
            return new string(data.Select(b => b >= 32 && b < 127 ? (char)b : '.').ToArray());
        }
    }
}
