/*
 * Tests the static Manager event registry through Handler, whose methods log each call as its id
 * or as id:value. Manager keeps its registrations across tests, so each test fires event names of
 * its own. For the same reason, the assembly attribute below turns off parallel tests, and any
 * test that turns debug mode on turns it off before it ends. Events are registered by method name
 * or by delegate, then fired with optional values, type filters, exclusions, priorities, blocking
 * and debug hooks.
 */
using System;
using System.Collections.Generic;
using Obvobex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvobex.Tests
{
    /// <summary>
    /// A game script's component: each method is the event of one test, and each call is written to the log.
    /// </summary>
    internal class Handler
    {
        private readonly string id;
        private readonly List<string> log;

        public Handler(string id, List<string> log)
        {
            this.id = id;
            this.log = log;
        }

        private void Note(object value)
        {
            // Arrays are joined with commas, so the values 4 and y log as b:4,y, and null logs the
            // id alone.
            object[] values = value as object[];
            log.Add(value == null ? id : id + ":" + (values != null ? string.Join(",", values) : value));
        }

        /// <summary>
        /// Private methods are reached by name too, and each test fires only its own methods.
        /// </summary>
        private void NamesNoParam() { Note(null); }
        private void NamesValue(object value) { Note(value); }
        public void ByCustom(object value) { Note(value); }
        public void ByNull() { Note(null); }
        public void ByPlain(string value) { Note(value); }
        public void ByPlainNone() { Note(null); }
        private void Over() { Note("none"); }
        private void Over(object value) { Note(value); }
        private void OverObj(object value) { Note("object"); }
        private void OverObj(string value) { Note("string"); }
        private void Known() { Note(null); }
        private void Fire() { Note(null); }
        public void Typed() { Note(null); }
        private void Excluded() { Note(null); }
        private void Message(object value) { Note(value); }
        public void TypedMessage(object value) { Note(value); }
        private void Custom(object value) { Note(value); }
        private void ExcludedMessage(object value) { Note(value); }
        private void ExcludedCustom(object value) { Note(value); }
        private void Reprioritised() { Note(null); }
        private void Unregistered() { Note(null); }
        private void Dropped() { Note(null); }
        private void Blocked() { Note(null); }
        private void Listed() { Note(null); }
        private void Debugged() { Note(null); }
        private void Entered() { Note(null); }
        private void Left() { Note(null); }
        public void Skipped(object value) { Note(value); }
    }

    /// <summary>
    /// Lets the type filter tests tell an exact type apart from inheritance.
    /// </summary>
    internal class SubHandler : Handler
    {
        public SubHandler(string id, List<string> log) : base(id, log) { }
    }

    public class ManagerTests
    {
        private readonly List<string> log = new List<string>();

        [Fact]
        public void RegistersByNameOncePerComponent()
        {
            Handler a = new Handler("a", log);
            Manager.RegisterComponent(a, 0, "NamesNoParam", "NamesValue");
            // Registering NamesNoParam again for the same component adds no second call.
            Manager.RegisterComponent(a, 0, "NamesNoParam");
            Manager.Event("NamesNoParam");
            Manager.EventMessage("NamesValue", 5);
            Assert.Equal(new[] { "a", "a:5" }, log);
        }

        [Fact]
        public void RegistersByDelegates()
        {
            Handler a = new Handler("a", log);
            Manager.RegisterComponent(a, 0, new DelegateCustom(a.ByCustom));
            Manager.RegisterComponent(a, 0, new ObvobexDelegateNull(a.ByNull));
            // Plain delegates: the parameterless Action ignores the message value.
            Manager.RegisterComponent(a, 0, new Action<string>(a.ByPlain), new Action(a.ByPlainNone));
            Manager.EventMessage("ByCustom", 1);
            Manager.Event("ByNull");
            Manager.EventMessage("ByPlain", "x");
            // The value is dropped because ByPlainNone takes no parameter.
            Manager.EventMessage("ByPlainNone", "ignored");
            Assert.Equal(new[] { "a:1", "a", "a:x", "a" }, log);
        }

        [Fact]
        public void OverloadChoicePrefersNoParameterThenObject()
        {
            Handler a = new Handler("a", log);
            // Over has overloads without a parameter and with object; OverObj has overloads with
            // object and with string.
            Manager.RegisterComponent(a, 0, "Over", "OverObj");
            Manager.EventMessage("Over", 1);
            Manager.EventMessage("OverObj", 1);
            // The parameterless Over and the object overload of OverObj win.
            Assert.Equal(new[] { "a:none", "a:object" }, log);
        }

        [Fact]
        public void UnknownNameIsSkipped()
        {
            Handler a = new Handler("a", log);
            // The unknown name is skipped, and the name after it still registers.
            Manager.RegisterComponent(a, 0, "NoSuchMethod", "Known");
            Manager.Event("Known");
            Assert.Equal(new[] { "a" }, log);
            Assert.DoesNotContain("NoSuchMethod", Manager.ShowAllEventsList(false));
        }

        [Fact]
        public void FiresByPriority()
        {
            Manager.RegisterComponent(new Handler("low", log), 1, "Fire");
            Manager.RegisterComponent(new Handler("high", log), 5, "Fire");
            Manager.RegisterComponent(new Handler("mid", log), 3, "Fire");
            Manager.Event("Fire");
            // Higher priority fires first, whatever the registration order.
            Assert.Equal(new[] { "high", "mid", "low" }, log);
        }

        [Fact]
        public void TypeFilterMatchesExactType()
        {
            Manager.RegisterComponent(new Handler("base", log), 0, "Typed", "TypedMessage");
            Manager.RegisterComponent(new SubHandler("sub", log), 0, "Typed", "TypedMessage");
            Manager.Event("Typed", typeof(SubHandler));
            Manager.EventMessage("TypedMessage", 2, typeof(Handler));
            // The filter matches the exact runtime type. typeof(SubHandler) skips base, and
            // typeof(Handler) skips sub although SubHandler derives from Handler.
            Assert.Equal(new[] { "sub", "base:2" }, log);
        }

        [Fact]
        public void ExcludesComponents()
        {
            Handler a = new Handler("a", log);
            Handler b = new Handler("b", log);
            Manager.RegisterComponent(a, 2, "Excluded", "ExcludedMessage", "ExcludedCustom");
            Manager.RegisterComponent(b, 1, "Excluded", "ExcludedMessage", "ExcludedCustom");
            Manager.EventExclude("Excluded", a);
            Manager.EventMessageExclude("ExcludedMessage", 3, b);
            Manager.EventMessageExcludeCustom("ExcludedCustom", a, 4, "y");
            // Each call excludes one component, first a, then b, then a again, and the other one
            // logs.
            Assert.Equal(new[] { "b", "a:3", "b:4,y" }, log);
        }

        [Fact]
        public void EntryWithNullTargetHidesNoHandler()
        {
            Handler a = new Handler("a", log);
            Manager.RegisterComponent(a, 0, "Skipped");
            // Every way of firing Skipped. Excluding log excludes no handler, since log is never
            // registered.
            Action[] firings =
            {
                () => Manager.Event("Skipped"),
                () => Manager.EventExclude("Skipped", log),
                () => Manager.Event("Skipped", typeof(Handler)),
                () => Manager.EventMessage("Skipped", 1),
                () => Manager.EventMessage("Skipped", 1, typeof(Handler)),
                () => Manager.EventMessageCustom("Skipped", 1),
                () => Manager.EventMessageExclude("Skipped", 1, log),
                () => Manager.EventMessageExcludeCustom("Skipped", log, 1),
            };
            // Runs every firing with debug mode off, then again with it on and null hooks.
            foreach (bool debug in new[] { false, true })
            {
                if (debug)
                    Manager.SetDebugModeOn(null, null);
                foreach (Action fire in firings)
                {
                    // Registers a fresh entry with a null owner for Skipped at priority 1, ahead
                    // of a at 0, so such entries pile up across iterations.
                    Manager.RegisterComponent(null, 1, new DelegateCustom(a.Skipped));
                    log.Clear();
                    fire();
                    // However many null-owner entries exist, each firing logs exactly one call.
                    Assert.Single(log);
                }
            }
            // Leaves debug mode off for later tests.
            Manager.SetDebugModeOff();
        }

        [Fact]
        public void SendsValues()
        {
            Manager.RegisterComponent(new Handler("a", log), 0, "Message", "Custom");
            Manager.EventMessage("Message", "v");
            // The custom values arrive as one array and are logged as 1,two.
            Manager.EventMessageCustom("Custom", 1, "two");
            Assert.Equal(new[] { "a:v", "a:1,two" }, log);
        }

        [Fact]
        public void ResetPriorityReorders()
        {
            Handler low = new Handler("low", log);
            Manager.RegisterComponent(low, 1, "Reprioritised");
            Manager.RegisterComponent(new Handler("high", log), 5, "Reprioritised");
            // Raising low to 10 puts it ahead of high at 5.
            Manager.ResetPriority(low, 10, "Reprioritised");
            Manager.Event("Reprioritised");
            Assert.Equal(new[] { "low", "high" }, log);
        }

        [Fact]
        public void UnregistersComponentsAndEvents()
        {
            Handler a = new Handler("a", log);
            Manager.RegisterComponent(a, 0, "Unregistered", "Dropped");
            Manager.RegisterComponent(new Handler("b", log), 0, "Unregistered");
            // Removes a from Unregistered, so only b logs there.
            Manager.UnregisterComponent(a, "Unregistered");
            Manager.Event("Unregistered");
            // Read after all registrations, so dropping the event below must lower the count by
            // exactly one.
            int count = Manager.totalEventsCount;
            Manager.UnregisterEvent("Dropped");
            // A dropped event fires nothing and is no longer listed.
            Manager.Event("Dropped");
            Assert.Equal(new[] { "b" }, log);
            Assert.Equal(count - 1, Manager.totalEventsCount);
            Assert.DoesNotContain("Dropped", Manager.ShowAllEventsList(false));
        }

        [Fact]
        public void BlockedEventFiresNothingUntilUnblocked()
        {
            Manager.RegisterComponent(new Handler("a", log), 0, "Blocked");
            // Blocking keeps the registration, so after UnBlockEvents the same handler fires.
            Manager.BlockEvents("Blocked");
            Manager.Event("Blocked");
            Assert.Empty(log);
            Manager.UnBlockEvents("Blocked");
            Manager.Event("Blocked");
            Assert.Equal(new[] { "a" }, log);
        }

        [Fact]
        public void ListsEvents()
        {
            Manager.RegisterComponent(new Handler("a", log), 0, "Listed");
            string[] list = Manager.ShowAllEventsList(true);
            Assert.Contains("Listed", list);
            // The list holds one entry for each counted event.
            Assert.Equal(list.Length, Manager.totalEventsCount);
        }

        [Fact]
        public void DebugHooksGetEachComponent()
        {
            Handler a = new Handler("a", log);
            Manager.RegisterComponent(a, 0, "Debugged");
            // Each hook gets the component being called, before and after its handler runs.
            Manager.SetDebugModeOn(target => log.Add("before " + (target == a)), target => log.Add("after " + (target == a)));
            Manager.Event("Debugged");
            Manager.SetDebugModeOff();
            // After SetDebugModeOff the hooks no longer run.
            Manager.Event("Debugged");
            Assert.Equal(new[] { "before True", "a", "after True", "a" }, log);
        }
    }
}
