// Stand-in for the Windows Runtime's Windows.Devices.Enumeration, which these machines lack: it finds the
// present simulated audio devices (Windows.Media.Devices.SimulatedAudioDevice).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Media.Devices;

namespace Windows.Devices.Enumeration;

public sealed class DeviceInformation
{
    private DeviceInformation(string id)
    {
        Id = id;
    }

    public string Id { get; }

    /// <summary>
    /// The present devices whose interface class the filter names. As on Windows, the search ends on
    /// another thread.
    /// </summary>
    public static Task<DeviceInformationCollection> FindAllAsync(string aqsFilter)
    {
        var devices = SimulatedAudioDevice.PresentDevices
            .Where(device => aqsFilter.Contains(device.InterfaceClassGuid, System.StringComparison.OrdinalIgnoreCase))
            .Select(device => new DeviceInformation(device.Id));
        return Task.Run(() => new DeviceInformationCollection(devices.ToList()));
    }
}

public sealed class DeviceInformationCollection(IList<DeviceInformation> list)
    : System.Collections.ObjectModel.ReadOnlyCollection<DeviceInformation>(list);
