/*
 * xUnit tests that fix the behaviour the library's helpers must keep, from string, number,
 * dictionary, INI and JSON handling to file storage, collection notifications and the UI helpers.
 * Each test builds its own objects and shares no state with another test. The file test works in a
 * fresh folder under the temp directory and deletes it at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using ElraBex.Helper;
using ElraBex.Models;
using IniParser.Parser;
using Newtonsoft.Json;
using Xunit;

namespace ElraBex.Tests;

public class HelperTests
{
    [Fact]
    public void StringHelper_SplitsListsAndJoins()
    {
        // Parsing ignores case and keeps the order of the entries.
        Assert.Equal([EndpointFormFactor.Speakers, EndpointFormFactor.Headset], "speakers,HEADSET".ToEnumList<EndpointFormFactor>());
        // A null string gives an empty list rather than an exception.
        Assert.Empty(((string)null).ToEnumList<EndpointFormFactor>());
        // An empty entry after a trailing comma throws, and so does a type argument that is not an
        // enum.
        Assert.Throws<ArgumentException>(() => "Speakers,".ToEnumList<EndpointFormFactor>());
        Assert.Throws<ArgumentException>(() => "1".ToEnumList<int>());
        Assert.Equal(["a", "bc"], "A,bC".ToLowerStringList());
        Assert.Equal("a-b", new[] { "a", "b" }.Join("-"));
    }

    [Fact]
    public void MathHelper_ComparesWithinPrecisionAndFindsMinMax()
    {
        // The three cases fit a tolerance of ten to the minus precision: 0.009 is under 0.01, 0.5
        // is over 0.1, and with precision -1 a gap of 9 is under 10.
        Assert.True(MathHelper.AreEquivalent(1.0, 1.009, 2));
        Assert.False(MathHelper.AreEquivalent(1.0, 1.5, 1));
        Assert.True(MathHelper.AreEquivalent(100, 109, -1));
        // The count limits the search to the first elements: with 3, only 5, 9 and 1 count, giving
        // (1, 9); a count of 10 is past the end and covers the whole array.
        Assert.Equal((1, 9), MathHelper.GetMinMax([5, 9, 1, -3], 3));
        Assert.Equal((-3, 9), MathHelper.GetMinMax([5, 9, 1, -3], 10));
        // An empty array throws instead of returning a default pair.
        Assert.Throws<InvalidOperationException>(() => MathHelper.GetMinMax(Array.Empty<int>()));
    }

    [Fact]
    public void DictionariesEqual_IgnoresOrderButNotValues()
    {
        var d1 = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };
        // Equality ignores insertion order, but a differing value or a missing key makes the
        // dictionaries unequal.
        Assert.True(DictionaryHelper.DictionariesEqual(d1, new Dictionary<string, int> { ["b"] = 2, ["a"] = 1 }));
        Assert.False(DictionaryHelper.DictionariesEqual(d1, new Dictionary<string, int> { ["a"] = 1, ["b"] = 3 }));
        Assert.False(DictionaryHelper.DictionariesEqual(d1, new Dictionary<string, int> { ["a"] = 1 }));
    }

    [Fact]
    public void IniHelper_GetsTheValueOfAKeyOrNull()
    {
        // The section holds two keys that differ only by case, and each lookup finds its own, so
        // the lookup is case-sensitive; a missing key gives null.
        var section = new IniDataParser().Parse("[Device]\nName=Speaker\nname=lower\n").Sections.GetSectionData("Device");
        Assert.Equal("Speaker", section.GetValueOfFirstKey("Name"));
        Assert.Equal("lower", section.GetValueOfFirstKey("name"));
        Assert.Null(section.GetValueOfFirstKey("Missing"));
    }

    [Fact]
    public async Task JsonHelper_RoundTripsAndRejectsMalformedJson()
    {
        var json = await JsonHelper.StringifyAsync(new Dictionary<string, int> { ["a"] = 1 });
        Assert.Equal(1, (await JsonHelper.ToObjectAsync<Dictionary<string, int>>(json))["a"]);
        // ThrowsAny passes for any exception derived from JsonException, which is thrown for the
        // truncated text.
        Assert.ThrowsAny<JsonException>(() => JsonHelper.ToObject<Dictionary<string, int>>("{\"a\":"));
    }

    [Fact]
    public void FileService_SavesReadsAndDeletes()
    {
        // The nested folder does not exist yet, so reading gives null and saving must create the
        // folders.
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "nested");
        var service = new FileService();
        Assert.Null(service.Read<List<string>>(folder, "f.json"));

        service.Save(folder, "f.json", new List<string> { "x" });
        Assert.Equal(["x"], service.Read<List<string>>(folder, "f.json"));

        service.Delete(folder, "f.json");
        Assert.False(File.Exists(Path.Combine(folder, "f.json")));
        // Deleting the Guid folder also removes the nested one.
        Directory.Delete(Path.GetDirectoryName(folder)!, true);
    }

    [Fact]
    public void BatchObservableCollection_RaisesOneResetPerBatch()
    {
        var collection = new BatchObservableCollection<int>([1]);
        var actions = new List<NotifyCollectionChangedAction>();
        collection.CollectionChanged += (_, e) => actions.Add(e.Action);

        collection.AddRange([2, 3]);
        collection.ReplaceAll([4]);
        collection.Add(5);

        Assert.Equal([4, 5], collection);
        // AddRange and ReplaceAll each raise a single Reset, while a plain Add still raises Add;
        // the contents show ReplaceAll dropped 1, 2 and 3.
        Assert.Equal([NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add], actions);
    }

    [Fact]
    public void InteractionSuppressor_SuppressesDuringTheActionAndRestoresAfterAThrow()
    {
        var suppressor = new InteractionSuppressor();
        var seen = new List<bool>();
        suppressor.SuppressInteraction(() =>
        {
            suppressor.SuppressInteraction(() => seen.Add(suppressor.Suppressed));
            seen.Add(suppressor.Suppressed);
        });
        Assert.Throws<InvalidOperationException>(() => suppressor.SuppressInteraction(() => throw new InvalidOperationException()));

        // The inner call and the outer action after it both see Suppressed set, so a nested call
        // does not clear it early; after the throw it is cleared again.
        Assert.Equal([true, true], seen);
        Assert.False(suppressor.Suppressed);
    }

    [Fact]
    public void ActionDebouncer_RunsOnceAfterTheLastQueue()
    {
        var runs = 0;
        var debouncer = new ActionDebouncer(100, () => runs++);
        debouncer.Queue();
        debouncer.Queue();
        debouncer.Queue();
        debouncer.WaitUntilActionRuns();
        // Three quick Queue calls lead to one run; WaitUntilActionRuns blocks until it has run, so
        // the count can be checked right after.
        Assert.Equal(1, runs);
    }

    [Fact]
    public void SimpleCommand_CanBeBoundAndRunsItsAction()
    {
        var runs = 0;
        var command = new SimpleCommand(() => runs++);
        command.CanExecuteChanged += (_, _) => { };
        command.CanExecuteChanged -= (_, _) => { };
        command.Execute(null);
        Assert.True(command.CanExecute(null));
        Assert.Equal(1, runs);
    }

    [Fact]
    public void NavigablePageData_BuildsAndReportsRenames()
    {
        var parent = new NavigablePageData.Builder("home", "Home", typeof(string)).Build();
        var page = new NavigablePageData.Builder("device", "Device", typeof(int)).WithPayload("id").WithParent(parent).Build();
        var updates = new List<string>();
        page.PageDataUpdated += (_, e) => updates.Add(e.PropertyName);

        page.PageName = "Device";
        page.PageName = "Speaker";

        Assert.Equal(("device", typeof(int), "id", parent), (page.PageTag, page.Type, page.Payload, page.Parent));
        Assert.Null(parent.Parent);
        Assert.Equal("Speaker", page.PageName);
        // Setting PageName to its current value raises nothing, so only the change to "Speaker" is
        // reported; a page built without WithParent has a null Parent.
        Assert.Equal(["PageName"], updates);
    }
}
