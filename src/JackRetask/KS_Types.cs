using System;

namespace ElraBex.JackRetask;

public enum KsPropertyTypeEnum
{
    /// <summary>
    /// Combined by OR with Get or Set in the property request flags.
    /// </summary>
    KsPropertyTypeTopology = 0x10000000,    // Indicates a topology node property
    KsPropertyTypeGet = 0x00000001,
    KsPropertyTypeSet = 0x00000002
}

[Flags]
public enum SUPPORTED_AUDIO_JACK_TYPES
{
    Unplug = 0x1,
    Unknown = 0x2,
    Undefined = 0x4,
    Headphone = 0x8,
    Lineout = 0x10,
    Headset = 0x20,
    Micin = 0x40,
    Linein = 0x80
}

/// <summary>
/// Single jack type value; the order must match the bit positions in SUPPORTED_AUDIO_JACK_TYPES.
/// </summary>
public enum eAudioJackType
{
    eACX_Unplug = 0,            // No jack connected
    eACX_Unknown = 1,           // Type of the pluggable I/O device connected is unknown
    eACX_Undefined = 2, // Pluggable I/O device has an undefined connection type
    eACX_Headphone = 3, // A connection type for headphone jacks
    eACX_Lineout = 4,   // A connection type for Line-out jacks
    eACX_Headset = 5,   // A composite connection type of headphone and Microphone-in jacks
    eACX_Micin = 6, // A connection type for Microphone-in jacks
    eACX_Linein = 7 // A connection type for Line-in jacks
}

public enum KSPROPERTY_SDCAEXT_UNIVERSALAUDIOJACK
{
    /// <summary>
    /// Returns a SUPPORTED_AUDIO_JACK_TYPES mask; index 1 gets or sets one eAudioJackType.
    /// </summary>
    KSPROPERTY_SDCAEXT_SUPPORTED_AUDIO_JACK_TYPES = 0,
    KSPROPERTY_SDCAEXT_AUDIO_JACK_TYPE = 1
}
