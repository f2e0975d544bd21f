/*
 * Frames string messages on a TCP stream with a 4-byte length prefix, and defines event arguments
 * that pair a received datagram with its client state. SimpleProtocolFilter.input appends incoming
 * bytes to a buffer and moves every complete frame into a list. swap_msgs hands that list out and
 * replaces it, and pack builds a frame for sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace TcpServer
{
	public class TcpDatagramReceivedEventArgs<T> : EventArgs
	{
		public TcpDatagramReceivedEventArgs(TcpClientState tcpClientState, T datagram)
		{
			this.Client = tcpClientState;
			this.TcpClient = tcpClientState.TcpClient;
			this.Datagram = datagram;
		}
		public TcpClientState Client { get; private set; }
		public TcpClient TcpClient { get; private set; }
		public T Datagram { get; private set; }
	}

	public class SimpleProtocolFilter : ProtoFilter
	{
		private byte[] buf = new byte[0];

		private int HEADER_SIZE = 4;
		private List<string> msgs = new List<string>();


		public void input(byte[] data)
		{
			buf = Combine(buf, data);
			// Exactly four buffered bytes are not parsed, so a zero-length frame stays buffered
			// until more bytes arrive.
			while (buf.Length > HEADER_SIZE)
			{
				// Read in machine byte order, whereas pack writes the prefix little-endian.
				int length = BitConverter.ToInt32(buf, 0);
				if (length < 0)
				{
					buf = new byte[0];
					throw new InvalidDataException("Invalid message length: " + length);
				}
				// A partial frame is kept whole. For example, a header of 10 with 6 body bytes
				// buffered returns here and waits for more data.
				if (buf.Length - HEADER_SIZE < length) return;
				// For example, with [3]["abc"][next frame] buffered, bytes 4 to 7 decode to "abc"
				// and the buffer restarts at byte 7.
				byte[] msg_buf = Slice(buf, HEADER_SIZE, length + HEADER_SIZE);
				string msg = Encoding.Default.GetString(msg_buf);
				msgs.Add(msg);
				buf = Slice(buf, length + HEADER_SIZE, buf.Length);
			}
		}

		public List<string> swap_msgs()
		{
			// The caller takes ownership of the old list, and new messages go into a fresh one.
			List<string> c_msgs = msgs;
			msgs = new List<string>();

			return c_msgs;
		}

		public byte[] pack(string content)
		{
			int length = Encoding.Default.GetByteCount(content);
			byte[] b_length = BitConverter.GetBytes(length);
			if (!BitConverter.IsLittleEndian) Array.Reverse(b_length);
			byte[] b_content = Encoding.Default.GetBytes(content);
			byte[] buffer = Combine(b_length, b_content);
			return buffer;
		}

		static byte[] Combine(byte[] first, byte[] second)
		{
			byte[] ret = new byte[first.Length + second.Length];
			Buffer.BlockCopy(first, 0, ret, 0, first.Length);
			Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);
			return ret;
		}

		public byte[] Slice(byte[] source, int start, int end)
		{
			int len = end - start;

			byte[] res = new byte[len];

			Array.Copy(source, start, res, 0, len);

			return res;
		}
	}
}
