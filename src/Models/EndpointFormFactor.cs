/*
 * Endpoint form factors with implicit values from 0 (RemoteNetworkDevice) to 10
 * (UnknownFormFactor).
 */
namespace ElraBex.Models;

public enum EndpointFormFactor
{
    RemoteNetworkDevice,
    Speakers,
    LineLevel,
    Headphones,
    Microphone,
    Headset,
    Handset,
    UnknownDigitalPassthrough,
    SPDIF,
    DigitalAudioDisplayDevice,
    UnknownFormFactor
}
