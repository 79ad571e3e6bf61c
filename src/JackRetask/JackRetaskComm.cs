/*
 * Talks to the jack-retasking module of an audio device. It finds the device, picks the matching
 * module, sends KS property requests as byte buffers, and raises JackChanged when the module sends
 * a notification. The getters and the setter all go through SendUniversalAudioJackPropertyCommand,
 * which writes a 32-byte payload and, for get requests, reads a four-byte reply back into the
 * payload. When no device id is known, IsAvailable is false and commands return without sending,
 * so the getters yield the default value of the union.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElraBex.Helper;
using Microsoft.Extensions.Logging;
using Windows.Devices.Enumeration;
using Windows.Media.Devices;
using Windows.Storage.Streams;

namespace ElraBex.JackRetask
{
    public class JackRetaskComm
    {
        private const string SDCAXU_ACCESSORY_JACK_RETASKING_MODULE_STR = "{CF38F1CC-9147-4237-AFB3-F1DD00C26BBC}";
        private const string DEVICE_AQS_FILTER = "System.Devices.InterfaceClassGuid:=\"{37619B5B-7F6A-40F3-873A-A7776D7217AA}\" AND System.Devices.InterfaceEnabled:=System.StructuredQueryType.Boolean#True";

        public event EventHandler<JackRetaskEventArgs> JackChanged;
        private readonly Guid KSPROP_SDCAEXT_UNIVERSALAUDIOJACK = Guid.Parse("F215121A-95AA-4E50-9504-697E55E583AB");


        private readonly AudioDeviceModulesManager _mgr;
        private readonly AudioDeviceModule _module;

        // Masks for bit operations
        private const int SDCAXU_ACCESSORY_JACK_RETASKING_LID_MASK = 0xF0;
        private const int COHEN_JACK_RETASKING_MODULE_ID = 0x42430600;
        
        
        /// <summary>
        /// A null or empty id leaves the manager and module unset instead of failing, while an id
        /// whose device has no matching module throws ArgumentException. The notification handler
        /// is attached before the module search runs.
        /// </summary>
        public JackRetaskComm(string id)
        {
            IsAvailable = !string.IsNullOrEmpty(id);
            if (!IsAvailable) return;
            
            _mgr = new AudioDeviceModulesManager(id);
            _mgr.ModuleNotificationReceived += Mgr_ModuleNotificationReceived;
            var modules = _mgr.FindAllById(SDCAXU_ACCESSORY_JACK_RETASKING_MODULE_STR);
            foreach (var m in modules)
            {
                // Bits 4 to 7 of InstanceId are masked out before comparing, so 0x42430650 and
                // 0x42430600 both match; the first match wins.
                if ((m.InstanceId & ~(ulong)SDCAXU_ACCESSORY_JACK_RETASKING_LID_MASK) == COHEN_JACK_RETASKING_MODULE_ID)
                {
                    LogHelper.Logger.LogInformation("Module: {Module} clsid={ClassId}", m.DisplayName, m.ClassId);
                    _module = m;
                    return;
                }
            }
            throw new ArgumentException("Device " + id + " does not support SDCA Jack Retasking");
        }

        /// <summary>
        /// GetFirstDeviceId returns null unless exactly one device is found, so this constructor
        /// then yields an unavailable instance rather than throwing.
        /// </summary>
        public JackRetaskComm() : this(GetFirstDeviceId())
        {
        }

        public bool IsAvailable { get; }

        private static string GetFirstDeviceId()
        {
            try
            {
                LogHelper.Logger.LogInformation("Locating Zentrix device...");
                // Single() throws unless exactly one device matches, and the catch turns that into
                // null. .Result blocks until the search ends; it runs on the thread pool, so it does
                // not wait for the blocked caller's synchronization context.
                var ret = Task.Run(GetDevices).Result.Single().Id;
                LogHelper.Logger.LogInformation("Found Zentrix device... {id}", ret);
                return ret;
            }
            catch (Exception)
            {
                LogHelper.Logger.LogError("No Zentrix Audio device found");
                return null;
            }
        }

        /// <summary>
        /// Reads the whole notification buffer and takes its first four bytes as the new jack type.
        /// A shorter buffer makes BitConverter throw, and the catch logs that so it does not
        /// propagate out of the manager's event.
        /// </summary>
        private void Mgr_ModuleNotificationReceived(AudioDeviceModulesManager sender, AudioDeviceModuleNotificationEventArgs args)
        {
            try
            {
                // A plain string comparison of class ids, so it is case-sensitive; any other
                // module is only logged.
                if (args.Module.ClassId.Equals(SDCAXU_ACCESSORY_JACK_RETASKING_MODULE_STR))
                {
                    LogHelper.Logger.LogInformation("Received message from SDCAXU jack retasking");
                    var dataReader = DataReader.FromBuffer(args.NotificationData);
                    var data = new byte[dataReader.UnconsumedBufferLength];
                    dataReader.ReadBytes(data);
                    var jackType = (eAudioJackType)BitConverter.ToInt32(data, 0);
                    LogHelper.Logger.LogInformation("Invoking JackChanged event for {JackType}", jackType);
                    JackChanged?.Invoke(this, new JackRetaskEventArgs(jackType));
                }
                else
                {
                    LogHelper.Logger.LogInformation("Ignored device event from {Module}", args.Module.ClassId);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.LogError("Exception during JackRetaskComm module notification: {Exception}", ex.ToString());
            }
        }

        /// <summary>
        /// Serializes as the 24 bytes of KsProperty followed by the 8 bytes of Data, 32 bytes in
        /// all.
        /// </summary>
        private class CommandPayload
        {
            internal KSPROPERTY KsProperty;
            internal ParamsUnion Data;

            public byte[] ToByteArray()
            {
                var property = KsProperty.ToByteArray();
                var data = Data.ToByteArray();
                var ret = new byte[property.Length + data.Length];
                property.CopyTo(ret, 0);
                data.CopyTo(ret, property.Length);
                return ret;
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, and a non-success status leaves Data untouched, so a
        /// failed get returns whatever Data already held, which is the default for the getters.
        /// </summary>
        private async Task SendUniversalAudioJackPropertyCommand(CommandPayload payload)
        {
            if (_module == null) return;

            try
            {
                var writer = new DataWriter();
                writer.WriteBytes(payload.ToByteArray());
                var result = await _module.SendCommandAsync(writer.DetachBuffer());
                // Only the getters use the Get flag, so only they read a reply back into Data.
                if (result.Status == SendCommandStatus.Success && payload.KsProperty.Flags == (int)KsPropertyTypeEnum.KsPropertyTypeGet)
                {
                    var reader = DataReader.FromBuffer(result.Result);
                    byte[] data = new byte[4];
                    // Only the first four bytes of the reply are read; a shorter reply throws
                    // inside ReadBytes and lands in the catch.
                    reader.ReadBytes(data);
                    payload.Data = new ParamsUnion((eAudioJackType)BitConverter.ToInt32(data, 0));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.LogError("Exception during sending audio jack command: {Exception}", ex.ToString());
            }
        }

        /// <summary>
        /// Lists the enabled device interfaces of the single interface class named in
        /// DEVICE_AQS_FILTER.
        /// </summary>
        public static async Task<DeviceInformationCollection> GetDevices()
        {
            return await DeviceInformation.FindAllAsync(DEVICE_AQS_FILTER);
        }

        public async Task<SUPPORTED_AUDIO_JACK_TYPES> GetSupportedJackTypesBitmapAsync()
        {
            CommandPayload payload = new CommandPayload();
            // Gets the supported-types bitmap.
            payload.KsProperty = new KSPROPERTY(KSPROP_SDCAEXT_UNIVERSALAUDIOJACK,
                (int)KSPROPERTY_SDCAEXT_UNIVERSALAUDIOJACK.KSPROPERTY_SDCAEXT_SUPPORTED_AUDIO_JACK_TYPES, (int)KsPropertyTypeEnum.KsPropertyTypeGet);
            await SendUniversalAudioJackPropertyCommand(payload);
            // The bitmap and the jack type share offset 0 of ParamsUnion, so this reads the same
            // four reply bytes through the bitmap field.
            return payload.Data.AudioJackRetaskSupportBitMap;
        }

        public async Task<eAudioJackType> GetJackTypeAsync()
        {
            CommandPayload payload = new CommandPayload();
            // Gets the current jack type.
            payload.KsProperty = new KSPROPERTY(KSPROP_SDCAEXT_UNIVERSALAUDIOJACK,
                (int)KSPROPERTY_SDCAEXT_UNIVERSALAUDIOJACK.KSPROPERTY_SDCAEXT_AUDIO_JACK_TYPE, (int)KsPropertyTypeEnum.KsPropertyTypeGet);
            await SendUniversalAudioJackPropertyCommand(payload);
            return payload.Data.AudioJackType;
        }

        /// <summary>
        /// A set request reads no reply, so this completes normally whether or not the driver
        /// accepted the value; failures show only in the log.
        /// </summary>
        public async Task SetJackTypeAsync(eAudioJackType jackType)
        {
            LogHelper.Logger.LogInformation("Setting driver jack type to {JackType}", jackType);
            CommandPayload payload = new CommandPayload();
            payload.Data = new ParamsUnion(jackType);
            // Sets the jack type carried in Data.
            payload.KsProperty = new KSPROPERTY(KSPROP_SDCAEXT_UNIVERSALAUDIOJACK,
                (int)KSPROPERTY_SDCAEXT_UNIVERSALAUDIOJACK.KSPROPERTY_SDCAEXT_AUDIO_JACK_TYPE, (int)KsPropertyTypeEnum.KsPropertyTypeSet);
            await SendUniversalAudioJackPropertyCommand(payload);
        }
    }
}
