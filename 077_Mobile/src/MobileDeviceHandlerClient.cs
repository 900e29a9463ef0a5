/*
 * Client proxy of the handler service's contract (IMobileDeviceHandler, hosted by
 * Mobile.HandlerService.exe over 018's Exchange2007Handler): each operation goes through the
 * channel of the binding and address it is built with.
 */
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class MobileDeviceHandlerClient : System.ServiceModel.ClientBase<IMobileDeviceHandler>, IMobileDeviceHandler
{
    public MobileDeviceHandlerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
    {
    }

    public void Initialize()
    {
        base.Channel.Initialize();
    }

    public void Uninitialize()
    {
        base.Channel.Uninitialize();
    }

    public Mobile.Public.Device[] QueryForDevices(Mobile.Public.GetDevicesCommandData data)
    {
        return base.Channel.QueryForDevices(data);
    }

    public Mobile.Public.Device WipeDevice(Mobile.Public.WipeDeviceCommandData data)
    {
        return base.Channel.WipeDevice(data);
    }

    public Mobile.Public.Device CancelWipeDevice(Mobile.Public.WipeDeviceCommandData data)
    {
        return base.Channel.CancelWipeDevice(data);
    }

    public Mobile.Public.Device RemovePartnership(Mobile.Public.RemovePartnershipCommandData data)
    {
        return base.Channel.RemovePartnership(data);
    }

    public bool GetMailboxActiveSyncPermission(Mobile.Public.MailboxData data)
    {
        return base.Channel.GetMailboxActiveSyncPermission(data);
    }

    public void SetMailboxActiveSyncPermission(Mobile.Public.MailboxData data, bool allow)
    {
        base.Channel.SetMailboxActiveSyncPermission(data, allow);
    }

    public string[] GetMailboxActiveSyncDeviceWhiteList(Mobile.Public.MailboxData data)
    {
        return base.Channel.GetMailboxActiveSyncDeviceWhiteList(data);
    }

    public void SetMailboxActiveSyncDeviceWhiteList(Mobile.Public.MailboxData data, Mobile.Public.DeviceListData allowedDeviceIDs)
    {
        base.Channel.SetMailboxActiveSyncDeviceWhiteList(data, allowedDeviceIDs);
    }

    public void AddActiveSyncDevicesToWhiteList(Mobile.Public.AddToWhiteListData data)
    {
        base.Channel.AddActiveSyncDevicesToWhiteList(data);
    }

    public void AllowAllActiveSyncDevices(Mobile.Public.Credentials creds)
    {
        base.Channel.AllowAllActiveSyncDevices(creds);
    }

    public Mobile.Public.User[] QueryForUsers(Mobile.Public.GetUsersCommandData data)
    {
        return base.Channel.QueryForUsers(data);
    }

    public Mobile.Public.ADEntry[] QueryForGroups(Mobile.Public.GetGroupsCommandData data)
    {
        return base.Channel.QueryForGroups(data);
    }
}
