// Stand-in, not a Windows API: a simulated audio device, since these machines have none. Its driver exposes
// the SDCA jack-retasking module, which answers the universal audio jack property commands.
using System;
using System.Collections.Generic;
using Windows.Storage.Streams;

namespace Windows.Media.Devices;

/// <summary>
/// An audio device with a supported-jack-types bitmap and a current jack type. It is found only while
/// present, from <see cref="Connect"/> to <see cref="Remove"/>.
/// </summary>
public sealed class SimulatedAudioDevice
{
    private const string JACK_RETASKING_MODULE_CLASS_ID = "{CF38F1CC-9147-4237-AFB3-F1DD00C26BBC}";
    private const uint JACK_RETASKING_MODULE_INSTANCE_ID = 0x42430600;
    private const int PROPERTY_GET = 1;
    private const int PROPERTY_SET = 2;
    private static readonly Guid UniversalAudioJackPropertySet = Guid.Parse("F215121A-95AA-4E50-9504-697E55E583AB");
    private static readonly List<SimulatedAudioDevice> Present = [];

    /// <param name="id">The device's id.</param>
    /// <param name="interfaceClassGuid">The interface class, in braces, under which the device is found.</param>
    /// <param name="supportedJackTypes">Bit n set: jack type n is supported.</param>
    /// <param name="jackType">The current jack type.</param>
    /// <param name="hasJackRetaskingModule">False for a device whose driver lacks the module.</param>
    /// <param name="logicalId">The module's logical id, bits 4 to 7 of its instance id.</param>
    public SimulatedAudioDevice(string id, string interfaceClassGuid, uint supportedJackTypes, int jackType,
        bool hasJackRetaskingModule = true, uint logicalId = 0)
    {
        Id = id;
        InterfaceClassGuid = interfaceClassGuid;
        SupportedJackTypes = supportedJackTypes;
        JackType = jackType;
        if (hasJackRetaskingModule)
        {
            Modules.Add(new AudioDeviceModule(this, JACK_RETASKING_MODULE_CLASS_ID, "SDCA jack retasking",
                JACK_RETASKING_MODULE_INSTANCE_ID | (logicalId & 0xF) << 4));
        }
    }

    public string Id { get; }
    public string InterfaceClassGuid { get; }
    public uint SupportedJackTypes { get; }
    public int JackType { get; private set; }

    internal static IReadOnlyList<SimulatedAudioDevice> PresentDevices => Present;
    internal List<AudioDeviceModule> Modules { get; } = [];
    internal event Action<AudioDeviceModuleNotificationEventArgs>? Notified;

    /// <summary>
    /// Makes the device present.
    /// </summary>
    public void Connect()
    {
        Present.Add(this);
    }

    public void Remove()
    {
        Present.Remove(this);
    }

    /// <summary>
    /// A cable plugged into the jack: the jack type changes and the module notifies it.
    /// </summary>
    public void PlugJack(int jackType)
    {
        JackType = jackType;
        foreach (var module in Modules)
        {
            Notified?.Invoke(new AudioDeviceModuleNotificationEventArgs(module, new ByteBuffer(BitConverter.GetBytes(jackType))));
        }
    }

    /// <summary>
    /// Answers a 32-byte command: the property set, the property id, the flags and 8 parameter bytes. A get
    /// of id 0 gives the bitmap, a get of id 1 the jack type, and a set of id 1 stores a supported jack type.
    /// </summary>
    internal ModuleCommandResult Answer(byte[] command)
    {
        if (Present.Contains(this) && command.Length == 32 && new Guid(command.AsSpan(0, 16)) == UniversalAudioJackPropertySet)
        {
            var id = BitConverter.ToInt32(command, 16);
            var flags = BitConverter.ToInt32(command, 20);
            var parameter = BitConverter.ToInt32(command, 24);
            switch (id, flags)
            {
                case (0, PROPERTY_GET):
                    return Success(BitConverter.GetBytes(SupportedJackTypes));
                case (1, PROPERTY_GET):
                    return Success(BitConverter.GetBytes(JackType));
                case (1, PROPERTY_SET) when parameter is >= 0 and < 32 && (SupportedJackTypes & 1u << parameter) != 0:
                    JackType = parameter;
                    return Success([]);
            }
        }

        return new ModuleCommandResult(SendCommandStatus.DeviceNotAvailable, null);
    }

    private static ModuleCommandResult Success(byte[] result)
    {
        return new ModuleCommandResult(SendCommandStatus.Success, new ByteBuffer(result));
    }
}
