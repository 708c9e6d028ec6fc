/*
 * Records once, in Init, whether the device has a local network link with an IPv4 address, and
 * reports the result as a State.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

public class IVNetworkManager
{
    public enum State
    {
        None = 0,
        Connecting,
        Offline,
        Online,
    }

    /// <summary>
    /// Stays Connecting until Init runs, and only Init updates it.
    /// </summary>
    private State _networkState = State.Connecting;

	public void Init()
    {
        _networkState = State.Connecting;
        PromptForNetworkPermission();
        UpdateNetworkConnectionStatus();
    }

	/// <summary>
	/// False before Init and whenever the last check found no link.
	/// </summary>
	public bool IsConnected()
	{
		return _networkState == State.Online;
	}
    
    public State GetNetworkState()
    {
        return _networkState;
    }

	/// <summary>
	/// True as soon as any Ethernet, Wi-Fi or PPP interface that is up has an IPv4 unicast address;
	/// only local interfaces are checked, not whether any server can be reached.
	/// </summary>
	private bool CheckForNetworkConnection()
	{
		foreach (System.Net.NetworkInformation.NetworkInterface n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
		{
			if (n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet ||
				n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 ||
				n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ppp)
			{
				if (n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
				{
					foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in n.GetIPProperties().UnicastAddresses)
					{
						if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
							return true;
					}
				}
			}
		}
		return false;
	}

    private void PromptForNetworkPermission()
    {
    }

	private void UpdateNetworkConnectionStatus()
	{
		if (CheckForNetworkConnection())
		{
			_networkState = State.Online;
		}
		else
        {
			_networkState = State.Offline;
		}
	}
}
