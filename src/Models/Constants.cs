/*
 * Shared string constants: a settings key name, icon glyph strings for device types, pages and
 * audio controls, and settings-page URIs.
 */
namespace ElraBex.Models;

public static class Constants
{
    public const string AUTO_SHOW_SETTING = "autoShow";
    
    // https://learn.microsoft.com/en-us/windows/uwp/style/segoe-ui-symbol
    public const string ICON_SPEAKERS = "\xE7F5";
    public const string ICON_HEADPHONES = "\xE7F6";
    /// <summary>
    /// ICON_MIC_UNMUTED holds this same character, so both constants render the same glyph.
    /// </summary>
    public const string ICON_MICROPHONE = "\xE720";
    public const string ICON_HEADSET = "\xE95B";
    public const string ICON_HANDSET = "\xE717";
    public const string ICON_LINE_LEVEL = "\xF4C3";
    public const string ICON_REMOTE_NETWORK_DEVICE = "\xE957";
    /// <summary>
    /// ICON_WIRE below reuses this same character.
    /// </summary>
    public const string ICON_SPDIF = "\xE95F";
    public const string ICON_DIGITAL_AUDIO_DISPLAY = "\xE7F3";
    public const string ICON_UNKNOWN = "\xE11B";
    
    public const string ICON_ABOUT = "\xE946";
    public const string ICON_SETTINGS = "\xE713";
    public const string ICON_LICENSES = "\xF000";
    
    public const string ICON_SPEAKER_MUTED = "\xE74F";
    public const string ICON_SPEAKER_UNMUTED = "\xE767";
    public const string ICON_MIC_MUTED = "\xF781";
    public const string ICON_MIC_UNMUTED = "\xE720";
    public const string ICON_VOLUME_LOW = "\xE993";
    public const string ICON_VOLUME_MID = "\xE994";
    public const string ICON_VOLUME_HIGH = "\xE995";
    public const string ICON_RIGHT_CHEVRON = "\xE974";

    public const string ICON_OPEN_IN_NEW_WINDOW = "\xE8A7";
    public const string ICON_MORE = "\xE712";
    public const string ICON_WIRE = "\xE95F";
    
    public const string COMPANY_NAME = "Example Audio Co";
    
    /// <summary>
    /// SOUND_DEVICES_URI is this prefix followed by "sound-devices".
    /// </summary>
    public const string MS_SETTINGS_URI_PREFIX = "ms-settings:";
    public const string SOUND_DEVICES_URI = "ms-settings:sound-devices";
}
