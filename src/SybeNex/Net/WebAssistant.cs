using UnityEngine;
using System.Collections.Generic;
using System;

namespace SybeNex.Net
{
	public struct HTTPStatusCodes
	{ 
		public static uint SUCCESS_OK = 200;
		public static uint ERROR_BADREQUEST = 400;
		public static uint ERROR_NOTACCEPTABLE = 406; //incorrect doesn't JSON or form-encoded.
	}
	
	public static class WebAssistant
	{
		static string HTTP_HEADER_STATUS = "STATUS";
		
		/// <summary>
		/// For a status value like "HTTP/1.1 200 OK", the second space-separated token gives 200. A
		/// missing header returns 0, which matches no code in HTTPStatusCodes.
		/// </summary>
		public static uint GetHTTPReturnCode(Dictionary<string,string> headers)
		{
			//sometimes the www object fails to parse out the http codes
			if(!headers.ContainsKey(HTTP_HEADER_STATUS))
				return 0;
			
			string rawHeaderResponse = headers[HTTP_HEADER_STATUS];
			string[] seperatedResponse = rawHeaderResponse.Split(' ');
			// A value with no space throws IndexOutOfRangeException, and a non-numeric token
			// throws FormatException.
			return Convert.ToUInt32( seperatedResponse[1] );
		}
	}
}
