namespace Brarovo.Front.Localization.Resources
{
    /// <summary>
    /// Texts the device drivers report to the user; {0} and {1} are filled by string.Format.
    /// </summary>
    public static class DevicesLocalResources
    {
        public const string IncorrectReponse = "Incorrect response from the device";
        public const string WrongCrc = "Wrong checksum in the response from the device";
        public const string PortOpenError = "Cannot open port {0}: {1}";
        public const string NeedToOpenPortError = "The port must be opened first";
        public const string DeviceOfflineError = "The device does not respond";
        public const string PortWriteError = "Cannot write to the port: {0}";
        public const string PortReadError = "Cannot read from the port: {0}";
    }
}
