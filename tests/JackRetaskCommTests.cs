/*
 * Drives JackRetaskComm against SimulatedAudioDevice instances that share one audio interface
 * class: one with the jack retasking module and one without. Each test connects only the devices
 * it needs, and Dispose removes both after every test so that no device carries over. The tests
 * cover reading the supported bitmap and jack type, setting a type, construction on a thread whose
 * context never runs posted work, the JackChanged event, and searches that find no device, two
 * devices, or a device without the module.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElraBex.JackRetask;
using Windows.Media.Devices;
using Xunit;

namespace ElraBex.Tests;

public sealed class JackRetaskCommTests : IDisposable
{
    private const string AUDIO_INTERFACE_CLASS = "{37619B5B-7F6A-40F3-873A-A7776D7217AA}";

    /// <summary>
    /// Supports headphones, line-out and headsets, with headphones plugged in; its module has logical id 2.
    /// </summary>
    private readonly SimulatedAudioDevice _device = new("device", AUDIO_INTERFACE_CLASS, 0b0011_1000, (int)eAudioJackType.eACX_Headphone, logicalId: 2);
    /// <summary>
    /// Same class but no module. Tests use it to make the search see two devices, or to check that
    /// it is refused.
    /// </summary>
    private readonly SimulatedAudioDevice _otherDevice = new("other", AUDIO_INTERFACE_CLASS, 0, 0, hasJackRetaskingModule: false);

    public void Dispose()
    {
        _device.Remove();
        _otherDevice.Remove();
    }

    [Fact]
    public async Task ThePresentDevice_IsFoundAndItsJackTypeReadAndSet()
    {
        _device.Connect();
        // The parameterless constructor searches for the device itself, and with one device
        // connected it finds it.
        var jack = new JackRetaskComm();

        Assert.True(jack.IsAvailable);
        Assert.Equal(SUPPORTED_AUDIO_JACK_TYPES.Headphone | SUPPORTED_AUDIO_JACK_TYPES.Lineout | SUPPORTED_AUDIO_JACK_TYPES.Headset,
            await jack.GetSupportedJackTypesBitmapAsync());
        Assert.Equal(eAudioJackType.eACX_Headphone, await jack.GetJackTypeAsync());
        // Headset is in the bitmap, so the new type is read back.
        await jack.SetJackTypeAsync(eAudioJackType.eACX_Headset);
        Assert.Equal(eAudioJackType.eACX_Headset, await jack.GetJackTypeAsync());
        // The device refuses a type that its bitmap does not list.
        await jack.SetJackTypeAsync(eAudioJackType.eACX_Micin);
        Assert.Equal(eAudioJackType.eACX_Headset, await jack.GetJackTypeAsync());
    }

    [Fact]
    public void TheDeviceSearch_DoesNotHangAThreadWithASynchronizationContext()
    {
        _device.Connect();
        JackRetaskComm jack = null;
        // The constructor runs on a thread whose context drops every Post. If the search waited
        // for work posted there, the constructor would never return.
        var uiThread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new UiThreadContext());
            jack = new JackRetaskComm();
        }) { IsBackground = true };

        uiThread.Start();

        // False here means the thread is still blocked after 10 seconds.
        Assert.True(uiThread.Join(TimeSpan.FromSeconds(10)));
        Assert.True(jack.IsAvailable);
    }

    /// <summary>
    /// A UI thread's context: work posted to it waits for that thread, which is blocked in the test, so it never runs.
    /// </summary>
    private sealed class UiThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
        }
    }

    [Fact]
    public void PluggingAJack_RaisesJackChanged()
    {
        _device.Connect();
        // The name matches the first constructor argument of the simulated device.
        var jack = new JackRetaskComm("device");
        eAudioJackType? changedTo = null;
        jack.JackChanged += (_, args) => changedTo = args.AudioJackType;

        _device.PlugJack((int)eAudioJackType.eACX_Lineout);

        // Asserted right after PlugJack, with no wait, so the test expects the event to have been
        // raised before PlugJack returns.
        Assert.Equal(eAudioJackType.eACX_Lineout, changedTo);
    }

    [Fact]
    public async Task WithoutExactlyOneDevice_NothingIsAvailableAndTheCallsDoNothing()
    {
        var jack = new JackRetaskComm();
        Assert.False(jack.IsAvailable);
        // With no device, the set completes without error, the bitmap reads 0 and the type reads
        // Unplug.
        await jack.SetJackTypeAsync(eAudioJackType.eACX_Headset);
        Assert.Equal(0, (int)await jack.GetSupportedJackTypesBitmapAsync());
        Assert.Equal(eAudioJackType.eACX_Unplug, await jack.GetJackTypeAsync());

        _device.Connect();
        _otherDevice.Connect();
        // Two matching devices also leave nothing available.
        Assert.False(new JackRetaskComm().IsAvailable);
    }

    [Fact]
    public void ADeviceWithoutTheModule_IsRefused()
    {
        _otherDevice.Connect();
        // Naming a device that lacks the module makes the constructor throw.
        Assert.Throws<ArgumentException>(() => new JackRetaskComm("other"));
    }
}
