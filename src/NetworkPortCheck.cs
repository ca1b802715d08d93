/*
 * Picks a local port that no active TCP listener, UDP listener or TCP connection is using. The
 * search starts at a random port from 11111 to 17776 and scans upward.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
namespace Solvenex
{
	public class NetworkPortCheck {
		
		public static int GetFirstAvailablePort() {
			int maxPort = 65535; // Ports range is (0 to 65535)
			int atPort = Random.Range(11111, 17777);
			// On macOS the random port is returned without any check.
			if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
				return atPort;
			}
			// Each candidate takes a fresh snapshot of all system sockets. The scan stops below
			// 65535 and returns -1 when nothing is free.
			for (int port = atPort; port < maxPort; port++) {
				if(PortIsAvailable(port))
					return port;
			}
			return -1;
		}
		
		private static IList PortIsUsed() {
			IPGlobalProperties ipGP = IPGlobalProperties.GetIPGlobalProperties();
			
			IPEndPoint[] Tcp = ipGP.GetActiveTcpListeners();
			IPEndPoint[] Udp = ipGP.GetActiveUdpListeners();
			TcpConnectionInformation[] TcpInfo = ipGP.GetActiveTcpConnections();
			
			IList UsedPorts = new ArrayList();
			
			foreach (IPEndPoint endPoint in Tcp) {
				UsedPorts.Add(endPoint.Port);
			}
			
			foreach(IPEndPoint endPoint in Udp) {
				UsedPorts.Add(endPoint.Port);
			}
			
			foreach(TcpConnectionInformation endPoint in TcpInfo) {
				UsedPorts.Add(endPoint.LocalEndPoint.Port);
			}
			
			return UsedPorts;
		}
		
		private static bool PortIsAvailable(int port) {
			
			bool isAvailable = true; // ini
			IList UsedPorts = PortIsUsed();
			
			foreach(int usedPort in UsedPorts) {
				if(usedPort == port)
				{
					isAvailable = false;
					break;
				}
			}
			return isAvailable;
		}
	}
}
