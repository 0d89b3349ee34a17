/*
 * Checks whether a TCP connection can be opened to a given endpoint and reports the outcome as
 * text plus a success flag. On success the test connection is closed straight away, and nothing is
 * sent over it.
 */
using Cylerio.CommonLibrary.Logging;
using System;
using System.Net;
using System.Net.Sockets;

namespace Cylerio.ASE.CommunicationLibrary
{
	public class TcpConnectionHelper
	{
		/// <summary>
		/// Wraps the outcome text in a &lt;status&gt; element. With a null endpoint the text is
		/// null, so the result is '&lt;status&gt;&lt;/status&gt;'.
		/// </summary>
		public static string TestConnection(IPEndPoint ipEndPoint)
		{
            string testConnectionResult;
            TestConnection(ipEndPoint, out testConnectionResult);
            return "<status>" + testConnectionResult + "</status>";
		}

        /// <summary>
        /// Connect blocks until it succeeds or fails, and its exception message becomes part of the
        /// result text. A null endpoint returns false with result null. Exceptions outside Connect
        /// are logged, not thrown.
        /// </summary>
        public static bool TestConnection(IPEndPoint ipEndPoint, out string result)
        {
            bool returnValue = false;
            result = null;

            try
            {
                var testConnection = new TcpClient();
                if (ipEndPoint != null)
                {
                    string resultError = null;
                    try
                    {
                        testConnection.Connect(ipEndPoint);
                    }
                    catch (Exception e)
                    {
                        resultError = e.Message;
                    }
                    if (testConnection.Connected)
                    {
                        Logger.LogInformation("Connection With ASE Server " + testConnection.Client.RemoteEndPoint);
                        result = "Connected to the service";
                        returnValue = true;
                        Logger.LogInformation("Connection With ASE Server " + testConnection.Client.RemoteEndPoint + " Closed");
                        testConnection.Close();
                    }
                    else if (string.IsNullOrEmpty(resultError))
                    {
                        result = "Could not connect to the service: " + ipEndPoint + ": Timeout occurred";
                    }
                    else
                    {
                        result = "Could not connect to the service: " + ipEndPoint + ": " + resultError;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            return returnValue;
        }
	}
}
