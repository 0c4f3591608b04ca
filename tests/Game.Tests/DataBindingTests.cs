/*
 * The tests record every CollectionChanged event from an ObservableList and an
 * ObservableDictionary and check each event's action and items. They also check that a
 * RelayCommand runs its action only when its predicate allows it.
 */
using System.Collections.Generic;
using Gravity.DataBinding;
using Xunit;

public class DataBindingTests
{
    [Fact]
    public void ObservableListRaisesTheActionWithItsItems()
    {
        var list = new ObservableList<int>();
        var raised = new List<NotifyCollectionChangedEventArgs>();
        list.CollectionChanged += (sender, args) => raised.Add(args);
        // Traced, the list goes from [3] to [3, 1, 2] (one Add event for both items), to [3, 2],
        // to [5, 2] (Replace, old 3, new 5). Sort and Clear each raise Reset.
        list.Add(3);
        list.AddRange(new[] { 1, 2 });
        list.Remove(1);
        list[0] = 5;
        list.Sort();
        list.Clear();

        Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove,
            NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset },
            raised.ConvertAll(args => args.Action));
        Assert.Equal(new object[] { 1, 2 }, raised[1].NewItems);
        Assert.Equal(new object[] { 1 }, raised[2].OldItems);
        Assert.Equal(new object[] { 5 }, raised[3].NewItems);
        Assert.Equal(new object[] { 3 }, raised[3].OldItems);
    }

    [Fact]
    public void ObservableDictionaryRaisesTheActionWithItsEntries()
    {
        var dictionary = new ObservableDictionary<string, int>();
        var raised = new List<NotifyCollectionChangedEventArgs>();
        dictionary.CollectionChanged += (sender, args) => raised.Add(args);
        dictionary["gold"] = 1;
        dictionary["gold"] = 2;
        dictionary.Remove("gold");
        // The second Remove finds no key and raises nothing, which is why three events are
        // expected rather than four.
        dictionary.Remove("gold");

        Assert.Equal(3, raised.Count);
        Assert.Equal(NotifyCollectionChangedAction.Add, raised[0].Action);
        Assert.Equal(new KeyValuePair<string, int>("gold", 1), raised[0].NewItems[0]);
        Assert.Equal(NotifyCollectionChangedAction.Replace, raised[1].Action);
        Assert.Equal(new KeyValuePair<string, int>("gold", 2), raised[1].NewItems[0]);
        // The Replace carries the old pair as well as the new one.
        Assert.Equal(new KeyValuePair<string, int>("gold", 1), raised[1].OldItems[0]);
        Assert.Equal(NotifyCollectionChangedAction.Remove, raised[2].Action);
        Assert.Equal(new KeyValuePair<string, int>("gold", 2), raised[2].OldItems[0]);
    }

    [Fact]
    public void RelayCommandRunsOnlyWhenItCanExecute()
    {
        int runs = 0;
        bool allowed = false;
        ICommand command = new RelayCommand(() => runs++, () => allowed);
        // Execute asks the predicate first; while allowed is false, the action does not run.
        command.Execute();
        allowed = true;
        command.Execute();

        Assert.Equal(1, runs);
        // A null predicate counts as always able to execute.
        Assert.True(new RelayCommand(() => { }, null).CanExecute());
    }
}
