using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// Every overload catches parse errors and returns null or default instead of throwing.
    /// </summary>
    public class Json
    {
        /// <summary>
        /// Converts a JSON encoded string to a .NET object.
        /// </summary>
        /// <param name="jsonString">The JSON string.</param>
        /// <param name="t">The Type of the object returned.</param>
        /// <returns>An object of Type t.</returns>
        public static object FromJson(string jsonString, Type t)
        {
            object obj = null;
            try
            {
                // Unlike the other overloads, this one hands the serializer UTF-16 bytes rather
                // than UTF-8.
                using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(jsonString)))
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(t);
                    obj = ser.ReadObject(ms);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }

            return obj;
        }

        /// <summary>
        /// Converts a UTF-8 JSON string to a .NET object; a string that does not parse is written
        /// with the error to the log file at logPath, and null is returned.
        /// </summary>
        public static object FromJson(string logPath, string jsonString, Type t)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    return new DataContractJsonSerializer(t).ReadObject(ms);
                }
            }
            catch (Exception e)
            {
                // Only parsing errors are caught; if this append itself fails, that exception
                // reaches the caller. A null jsonString is logged as an empty string.
                File.AppendAllText(logPath, DateTime.Now + "\t" + t + ": " + e.Message + " " + jsonString + "\n");
                return null;
            }
        }

        /// <summary>
        /// Converts a JSON encoded string to a .NET object.
        /// </summary>
        /// <typeparam name="T">The type of the object returned.</typeparam>
        /// <param name="jsonString">The JSON string.</param>
        /// <returns>An object of Type T.</returns>
        public static T FromJson<T>(string jsonString)
        {
			// For value types a failed parse returns the default value, such as 0, which looks the
			// same as a parsed zero.
			T obj = default(T);
            try
            {
				// A null string skips parsing and returns default(T).
				if (jsonString != null)
				{
	                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
	                {
	                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
	                    obj = (T)ser.ReadObject(ms);
	                }
				}
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }

            return obj;
        }
        /// <summary>
        /// Converts a .NET object to a JSON encoded string.
        /// </summary>
        /// <param name="jsonObject">The object to convert to a JSON string.</param>
        /// <returns>The JSON representation.</returns>
        public static string ToJson(object jsonObject)
        {
            string jsonString = null;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // A null object throws here and is caught, so null comes back.
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(jsonObject.GetType());
                    ser.WriteObject(ms, jsonObject);
                    jsonString = Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }
            return jsonString;
        }
    }
}
