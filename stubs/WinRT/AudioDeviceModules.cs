// Stand-in for the Windows Runtime's audio device modules (Windows.Media.Devices), which these machines
// lack: the modules of the present simulated audio devices (SimulatedAudioDevice).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Media.Devices
{
    public enum SendCommandStatus
    {
        Success,
        DeviceNotAvailable
    }

    public sealed class ModuleCommandResult(SendCommandStatus status, IBuffer? result)
    {
        public SendCommandStatus Status { get; } = status;
        public IBuffer? Result { get; } = result;
    }

    public sealed class AudioDeviceModuleNotificationEventArgs(AudioDeviceModule module, IBuffer notificationData)
    {
        public AudioDeviceModule Module { get; } = module;
        public IBuffer NotificationData { get; } = notificationData;
    }

    /// <summary>
    /// A module that a device's driver exposes, which answers commands.
    /// </summary>
    public sealed class AudioDeviceModule
    {
        private readonly SimulatedAudioDevice _device;

        internal AudioDeviceModule(SimulatedAudioDevice device, string classId, string displayName, uint instanceId)
        {
            _device = device;
            ClassId = classId;
            DisplayName = displayName;
            InstanceId = instanceId;
        }

        public string ClassId { get; }
        public string DisplayName { get; }
        public uint InstanceId { get; }

        public Task<ModuleCommandResult> SendCommandAsync(IBuffer command)
        {
            // This stub accepts only a buffer made by its own DataWriter, since any other IBuffer
            // fails the cast with an InvalidCastException, where Windows takes any IBuffer; the
            // simulated device answers at once, so the task is already complete when returned.
            return Task.FromResult(_device.Answer(((ByteBuffer)command).Bytes));
        }
    }

    /// <summary>
    /// The modules of one present device, and its module notifications.
    /// </summary>
    public sealed class AudioDeviceModulesManager
    {
        private readonly SimulatedAudioDevice _device;

        public AudioDeviceModulesManager(string deviceId)
        {
            _device = SimulatedAudioDevice.PresentDevices.SingleOrDefault(device => device.Id == deviceId)
                      ?? throw new ArgumentException($"No device {deviceId} is present.", nameof(deviceId));
            _device.Notified += args => ModuleNotificationReceived?.Invoke(this, args);
        }

        public event TypedEventHandler<AudioDeviceModulesManager, AudioDeviceModuleNotificationEventArgs>? ModuleNotificationReceived;

        public IReadOnlyList<AudioDeviceModule> FindAllById(string moduleId)
        {
            return _device.Modules.Where(module => module.ClassId.Equals(moduleId, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
