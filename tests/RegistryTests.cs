/*
 * Writes toggles through FeatureToggles.SetRegistryValue and checks how FeatureToggles.Instance
 * loads, caches and rereads them. It also checks how SetPropertyFromFeatureToggle applies an enum
 * toggle once per written value and moves past unparsable text. RegistryDataStore is tested
 * creating, opening, reading and deleting keys under HKEY_CURRENT_USER, and ParseKey splitting a
 * root from its subkey.
 */
using System;
using ElraBex.Helper;
using ElraBex.Models;
using Microsoft.Win32;
using Xunit;
using Feature = ElraBex.Helper.FeatureToggles.Feature;

namespace ElraBex.Tests;

public class RegistryTests
{
    /// <summary>
    /// Read under HKEY_CURRENT_USER to see the acknowledgement value that the library writes beside
    /// a toggle.
    /// </summary>
    private const string FEATURE_TOGGLES_KEY = @"SOFTWARE\MitaRix\PELLAVIA\FeatureToggles";

    [Fact]
    public void FeatureToggles_LoadsTheTogglesWrittenUnderItsKey()
    {
        FeatureToggles.SetRegistryValue(nameof(Feature.ExitOnWindowClose), "TRUE");
        FeatureToggles.SetRegistryValue(nameof(Feature.LogLevel), "Debug");
        FeatureToggles.SetRegistryValue(nameof(Feature.FakeCohen), 1);
        // Disposing makes the next Instance a fresh one that reads the values just written.
        FeatureToggles.Instance.Dispose();
        var toggles = FeatureToggles.Instance;

        // "TRUE" counts as enabled. A non-boolean text such as "Debug" does not, and a toggle
        // never written is disabled.
        Assert.True(toggles.IsFeatureEnabled(Feature.ExitOnWindowClose));
        Assert.False(toggles.IsFeatureEnabled(Feature.LogLevel));
        Assert.False(toggles.IsFeatureEnabled(Feature.FakeMicBoost));
        // A toggle written as the integer 1 has a null entry in EnabledFeatures.
        Assert.Null(toggles.EnabledFeatures[Feature.FakeCohen]);

        FeatureToggles.SetRegistryValue(nameof(Feature.LogLevel), "Trace");
        // The plain call returns the cached value. The forced read returns the new value and also
        // updates the cache, so the next plain call returns "Trace" too.
        Assert.Equal("Debug", toggles.GetFeatureValue(Feature.LogLevel));
        Assert.Equal("Trace", toggles.GetFeatureValue(Feature.LogLevel, forceRegRead: true));
        Assert.Equal("Trace", toggles.GetFeatureValue(Feature.LogLevel));
        Assert.Null(toggles.GetFeatureValue(Feature.FakeMicBoost, forceRegRead: true));
    }

    [Fact]
    public void SetPropertyFromFeatureToggle_SetsAValidValueAndStepsPastAnInvalidOne()
    {
        var formFactor = EndpointFormFactor.Speakers;
        // Wraps a setter and a getter over a local, so the test sees what the library sets.
        var property = new PropertyAccessor<EndpointFormFactor>(value => formFactor = value, () => formFactor);

        FeatureToggles.SetRegistryValue(nameof(Feature.FakeSpeakerConfig), "headset");
        // "headset" parses to Headset despite its case. Applying it writes "True" to
        // FakeSpeakerConfigAcknowledged, so a second call with the same value returns false.
        Assert.True(FeatureToggles.SetPropertyFromFeatureToggle(property, Feature.FakeSpeakerConfig));
        Assert.Equal(EndpointFormFactor.Headset, formFactor);
        Assert.Equal("True", Registry.CurrentUser.OpenSubKey(FEATURE_TOGGLES_KEY)!.GetValue("FakeSpeakerConfigAcknowledged"));
        Assert.False(FeatureToggles.SetPropertyFromFeatureToggle(property, Feature.FakeSpeakerConfig));

        FeatureToggles.SetRegistryValue(nameof(Feature.FakeSpeakerConfig), "no such form factor");
        // A newly written value is applied again, even though it cannot be parsed. The property
        // then moves on from its current value: Headset goes to Handset, and UnknownFormFactor
        // goes to RemoteNetworkDevice.
        Assert.True(FeatureToggles.SetPropertyFromFeatureToggle(property, Feature.FakeSpeakerConfig));
        Assert.Equal(EndpointFormFactor.Handset, formFactor);
        formFactor = EndpointFormFactor.UnknownFormFactor;
        FeatureToggles.SetPropertyFromFeatureToggle(property, Feature.FakeSpeakerConfig);
        Assert.Equal(EndpointFormFactor.RemoteNetworkDevice, formFactor);
    }

    [Fact]
    public void RegistryDataStore_CreatesOpensAndDeletesKeys()
    {
        var store = new RegistryDataStore();
        // Root and subkey are passed separately. write: true allows the SetValue calls.
        using (var created = store.CreateKey("HKEY_CURRENT_USER", @"Software\ElraBexTests\Device", write: true))
        {
            created.SetValue("Volume", 7);
            created.SetValue("Name", "Speaker");
        }
        // The single-string form takes the root as a prefix. The child key makes the later
        // non-recursive DeleteKey fail.
        store.CreateKey(@"HKEY_CURRENT_USER\Software\ElraBexTests\Device\Child").Dispose();

        // Differently cased paths and value names still match. The key is opened read-only, so
        // SetValue throws.
        using var read = store.OpenKey(@"HKEY_CURRENT_USER\SOFTWARE\ElraBexTests\device");
        Assert.Equal(7, read.GetValue("volume"));
        Assert.Equal("none", read.GetValue("Missing", "none"));
        // Value names come back in the order they were created.
        Assert.Equal(["Volume", "Name"], read.GetValueNames());
        Assert.Throws<UnauthorizedAccessException>(() => read.SetValue("Volume", 8));
        // A missing key gives null, not an exception.
        Assert.Null(store.OpenKey(@"HKEY_CURRENT_USER\Software\ElraBexTests\Missing"));

        using var write = store.OpenKey(@"HKEY_CURRENT_USER\Software\ElraBexTests\Device", write: true);
        write.DeleteValue("Name");
        // Deleting a missing value throws unless throwOnMissingValue is false.
        Assert.Throws<ArgumentException>(() => write.DeleteValue("Name"));
        write.DeleteValue("Name", throwOnMissingValue: false);
        Assert.Equal(["Volume"], write.GetValueNames());
        // The Child key blocks a non-recursive delete. After the recursive delete, the handle is
        // disposed, so later calls throw ObjectDisposedException.
        Assert.Throws<InvalidOperationException>(() => write.DeleteKey());
        write.DeleteKey(recursive: true);
        Assert.Null(store.OpenKey(@"HKEY_CURRENT_USER\Software\ElraBexTests\Device"));
        Assert.Throws<ObjectDisposedException>(() => write.GetValueNames());
    }

    [Fact]
    public void ParseKey_SplitsTheRootFromTheSubKey()
    {
        // Returns (subKey, root). Without a root prefix, the root is LocalMachine. Only the first
        // segment is taken as the root, so a later segment that starts with a root name stays in
        // the subkey.
        Assert.Equal((@"SOFTWARE\X", Registry.Users), RegistryDataStore.ParseKey(@"HKEY_USERS\SOFTWARE\X"));
        Assert.Equal((@"SOFTWARE\X", Registry.LocalMachine), RegistryDataStore.ParseKey(@"SOFTWARE\X"));
        Assert.Equal((@"SOFTWARE\HKEY_LOCAL_MACHINE_Backup", Registry.LocalMachine),
            RegistryDataStore.ParseKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\HKEY_LOCAL_MACHINE_Backup"));
    }
}
