using System.Net;

/// <summary>
/// Plain data holder with public fields and no validation; callers fill every field.
/// </summary>
public class ServerEntry{
    //Ip address and domain entry
    public string DomainAddress;
    //Ip addresses associated with domain
    public IPAddress[] IPAddress;
    //Port that server is located at
    public int Port;
    /// <summary>
    /// Holds the measured ping time; nothing here sets its unit.
    /// </summary>
    public int Ping;
}
