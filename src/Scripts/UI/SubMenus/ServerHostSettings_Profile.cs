/// <summary>
/// Serializable host settings: server name, password, port, connection limit and three message
/// strings.
/// </summary>
[System.Serializable]
public class ServerHostSettings_Profile
{
	public string _serverName;

	public string _serverPassword;

	public int _serverPort;

	public int _maxAllowedConnections;

	public string _motd_1;

	public string _motd_2;

	public string _motd_3;
}
