namespace customizerDriversLib.Protocol.Responses.Errors
{
    /// <summary>
    /// Errors represented in the JSON.
    /// </summary>
    public enum ResponseError
    {
        NoError = 0,

        // Command level errors. No onward communications to device:
        CommandNotSupported = 2010,
        InvalidCborFromDevice = 3001,
        UnknownCborFromDevice = 3003, // Previously InvalidCborTreeFromDevice.
        DeviceDoesNotExist = 4004,
        DeviceNotPresent = 5001,
        DeviceNotReady = 6001,
        NotAuthenticated = 6002,
        ReadDatabaseFormat = 2105,
        ElevateAccessRequestFormat = 208,
        ElevateAccessChallengeFormat = 209,


        // Device level errors. Onward communications to device:
        GeneralDevice               = -1,
        BusyDevice                  = -2,
        TrucatedDevice              = -3,
        SyntaxDevice                = -4,
        OutOfRangeDevice            = -5,
        AccessDeniedDevice          = -6,
        CommandNotImplementedDevice = -7,
        UnknownDeviceError          = -9999,


        // Timeouts:
        Timeout = 7004,
        NoComms = 7003,


        // Debug-build exceptions:
        DebugUnexpectedResponse = 9999,
        DebugCrashProccessingCborTree = 9998,


        // Misc:
        UnknownDriverError = 10000,
    }
}
