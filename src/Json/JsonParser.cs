/*
 * Typed lookup helpers read one key from a JSON token and turn a missing or malformed value into
 * ParseError with a readable message. Each takes an optional errInfo label, which defaults to the
 * key and is used as the message prefix. Object, array and date lookups use a required flag and
 * return null when the key is optional and absent. Scalar lookups instead treat a null fallback as
 * meaning the key is required, and otherwise return the fallback.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http.Headers;

namespace Vitesse.Json
{
	///============================================================================
	class JsonParser
	{
		///========================================================================
		public class ParseError : Exception
		{
			///--------------------------------------------------------------------
			public ParseError(string message)
				: base(message)
			{ }

		}

		///------------------------------------------------------------------------
		public static JObject GetObject(
				JToken json,
				string key,
				string errInfo=null,
				bool required=true)
		{
			if (errInfo == null)
			{ errInfo = key; }
			// For a JObject the indexer yields null for an absent key, which is what separates
			// "not present" from "not valid" here.
			if (json[key] != null)
			{
				// A present key holding a string, a number or an array is rejected rather than
				// returned as null, so a caller gets null only for an optional key that is absent.
				if ((json[key] as JObject) == null)
				{
					throw new ParseError(errInfo + " not valid");
				}
				return (JObject)json[key];
			}
			if (required)
			{ throw new ParseError(errInfo + " not present"); }
			return null;
		}
		///------------------------------------------------------------------------
		public static JArray GetArray(
				JToken json,
				string key,
				string errInfo = null,
				bool required=true)
		{
			if (errInfo == null)
			{ errInfo = key; }
			if (json[key] != null)
			{
				if ((json[key] as JArray) == null)
				{
					throw new ParseError(errInfo + " not valid");
				}
				return (JArray)json[key];
			}

			if (required)
			{ throw new ParseError(errInfo + " not present"); }
			return null;
		}
		///------------------------------------------------------------------------
		public static string GetString(
				JToken json,
				string key,
				string errInfo = null,
				string fallback = null)
		{
			if (errInfo == null)
			{ errInfo = key; }
			string s;
			if (json[key] != null)
			{
				// Only a present value is converted. A missing key with a null fallback throws, so
				// passing fallback "" is how callers make a string optional; for example,
				// GetString(o, "time", fallback: "") on {} returns "".
				s = (string)json[key];
			}
			else if (fallback == null)
			{ throw new ParseError(errInfo + " not present"); }
			else
			{ s = fallback; }

			return s;
		}
		///------------------------------------------------------------------------
		public static ushort GetUShort(
				JToken json,
				string key,
				string errInfo = null,
				ushort? fallback = null)
		{
			if (errInfo == null)
			{ errInfo = key; }
			ushort u;
			if (json[key] != null)
			{
				// The cast is not wrapped, so a value that cannot convert to ushort fails with the
				// library's own exception rather than ParseError.
				u = (ushort)json[key];
			}
			else if (fallback == null)
			{ throw new ParseError(errInfo + " not present"); }
			else
			{ u = (ushort)fallback; }
			return u;
		}
		///------------------------------------------------------------------------
		public static uint GetUInt(
				JToken json,
				string key,
				string errInfo = null,
				uint? fallback = null)
		{
			if (errInfo == null)
			{ errInfo = key; }
			uint u;
			if (json[key] != null)
			{
				u = (uint)json[key];
			}
			else if (fallback == null)
			{ throw new ParseError(errInfo + " not present"); }
			else
			{ u = (uint)fallback; }
			return u;
		}
		///------------------------------------------------------------------------
		public static int GetInt(
				JToken json,
				string key,
				string errInfo = null,
				int? fallback = null)
		{
			if (errInfo == null)
			{ errInfo = key; }
			int i;
			if (json[key] != null)
			{
				i = (int)json[key];
			}
			else if (fallback == null)
			{ throw new ParseError(errInfo + " not present"); }
			else
			{ i = (int)fallback; }
			return i;
		}
		///------------------------------------------------------------------------
		public static bool GetBool(
				JToken json,
				string key,
				string errInfo = null,
				bool? fallback = null)
		{
			if (errInfo == null)
			{ errInfo = key; }
			bool b;
			if (json[key] != null)
			{
				b = (bool)json[key];
			}
			else if (fallback == null)
			{ throw new ParseError(errInfo + " not present"); }
			else
			{ b = (bool)fallback; }
			return b;
		}
		///------------------------------------------------------------------------
		public static DateTime? GetDate(
				JToken json,
				string key,
				string errInfo = null,
				bool required = true)
		{
			if (errInfo == null)
			{ errInfo = key; }

			if (json[key] != null)
			{
				// DateTime.Parse reads the value using the current culture, and any parse failure
				// is turned into ParseError "... not valid".
				try
				{ return DateTime.Parse((string)json[key]); }
				catch
				{ throw new ParseError(errInfo + " not valid"); }
			}

			if (required)
			{ throw new ParseError(errInfo + " not present"); }

			return null;
		}
	}
}
