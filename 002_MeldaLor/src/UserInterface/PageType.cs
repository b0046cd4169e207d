namespace MeldaLor.UserInterface
{
  /// <summary>
  /// A list of all pages that should be displayed on the left hand menu.
  /// </summary>
  public enum PageType
  {
    /// <summary>
    /// Values are explicit because each page is picked by its number in the left-hand menu. Order
    /// matters, and values should not be reused.
    /// </summary>
    CONNECT_GALRERA = 0x0,
    GENERAL_SETTINGS = 0x1,
    GSM_SETTINGS = 0x2,
    NETWORK_SETTINGS = 0x3,
    FACTORY_SETTINGS = 0x4,
    DIAGNOSTIC_INFO = 0x5,
    DIAGNOSTIC_INFO_VEBUS_BMV = 0x6,
    DIAGNOSTIC_INFO_GPRS = 0x7,
    DIAGNOSTIC_INFO_SMS = 0x8,
    EXPORT_FLASH_LOG = 0x9,
    UPDATE_FIRMWARE = 0xA,
    STORED_TRACES = 0xB,
    LIVE_SMS_TRACE = 0xC,
  }
}
