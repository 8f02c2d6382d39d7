/*
 * Converts primitives and fixed-width UTF-8 strings to byte arrays with BitConverter, and reads
 * them back by consuming bytes from the front of a List<byte>. Every reader goes through
 * TakeBytes, which copies and removes the leading bytes, so successive calls on one list read
 * consecutive fields. Fields must therefore be read in the same order and with the same sizes as
 * they were written. Byte order is whatever BitConverter uses on the running platform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Text;

namespace U3DTools.Assets
{
	public static class CustomConvert
	{
		public static byte[] GetBytes(uint v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(this int v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(ushort v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(short v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(this long v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(ulong v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(float v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(double v)
		{
			return BitConverter.GetBytes(v);
		}

		public static byte[] GetBytes(this bool v)
		{
			return BitConverter.GetBytes(v);
		}

		/// <summary>
		/// The result is always exactly len bytes, zero-padded, so "ab" with len 4 gives 61 62 00
		/// 00. Multi-byte characters count for more than one byte toward len.
		/// </summary>
		public static byte[] GetBytes(string v, int len)
		{
			byte[] bufferTmp = new byte[len];
			byte[] buffer = Encoding.UTF8.GetBytes(v);
			Debug.Assert(buffer.Length <= len, "byte is too much");
			Array.Copy(buffer, bufferTmp, buffer.Length);

			return bufferTmp;
		}

		/// <summary>
		/// When fewer than len bytes remain, the assert reports it and RemoveRange then throws.
		/// RemoveRange shifts the remaining elements forward, so each read costs time in proportion
		/// to what is left.
		/// </summary>
		static byte[] TakeBytes(List<byte> list, int len)
		{
			Debug.Assert(list.Count >= len, "don t have enough bytes");

			byte[] buffer = list.Take(len).ToArray();
			list.RemoveRange(0, len);
			return buffer;
		}

		public static byte GetByte(this List<byte> list)
		{
			return TakeBytes(list, sizeof(byte))[0];
		}

		public static uint GetUInt32(List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(uint));
			return BitConverter.ToUInt32(buffer, 0);
		}

		public static int GetInt32(this List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(int));
			return BitConverter.ToInt32(buffer, 0);
		}

		public static ushort GetUInt16(List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(ushort));
			return BitConverter.ToUInt16(buffer, 0);
		}

		public static short GetInt16(List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(short));
			return BitConverter.ToInt16(buffer, 0);
		}

		public static ulong GetUInt64(List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(ulong));
			return BitConverter.ToUInt64(buffer, 0);
		}

		public static long GetInt64(this List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(long));
			return BitConverter.ToInt64(buffer, 0);
		}

		public static float GetSingle(List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(float));
			return BitConverter.ToSingle(buffer, 0);
		}

		public static double GetDouble(List<byte> list)
		{
			byte[] buffer = TakeBytes(list, sizeof(double));
			return BitConverter.ToDouble(buffer, 0);
		}

		public static bool GetBoolean(this List<byte> list)
		{
			// sizeof(bool) is 1, so one byte is consumed, and any nonzero value reads as true.
			byte[] buffer = TakeBytes(list, sizeof(bool));
			return BitConverter.ToBoolean(buffer, 0);
		}

		public static string GetString(List<byte> list, int len)
		{
			// TrimEnd removes the zero padding added by GetBytes(string, len), so "ab" stored in 4
			// bytes reads back as "ab". A string that really ended in nulls loses them too.
			return Encoding.UTF8.GetString(TakeBytes(list, len)).TrimEnd('\0');
		}
	}
}
