namespace IxdaVo.ED3_SiliconLabsUsb
{
    /// <summary>
    /// The dongle command last sent, or the monitor phase awaited. The names are written to the logs.
    /// </summary>
    public enum SiLabsMessageType
    {
        None, Establish_Ed3_Presence, ResetKcDevice, ShowSettings, CmdMode, BypassMode, DisableAutoConnect,
        EnableAutoConnect, VerboseOn, VerboseOff, DiscoverDevices, MonitorForConnectionSuccess, MonitorForDiscoverySuccess
    }

    /// <summary>
    /// What the dongle forms' sequencer is doing.
    /// </summary>
    public enum RunState
    {
        Off, Single, SingleTimeout, SequenceEstablishConnection, TimeoutEstablishConnection,
        SequenceEstablishPairing, TimeoutEstablishPairing
    }
}
